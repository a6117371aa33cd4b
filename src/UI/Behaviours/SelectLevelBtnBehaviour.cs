/*
 * Level-select button: its creator assigns Level, and a click stores it as the current level in
 * GameDataController before showing the level-selected panel.
 */
using FS.Behaviours;
using FS.Controllers;
using MatchThree.Controllers;
using UnityEngine;

namespace MatchThree.UI.Behaviours {
  public class SelectLevelBtnBehaviour : AbstractMonoBehaviour {

    private int level;
    public int Level {
      get {
        return level;
      }
      set {
        level = value;
      }
    }

    public void OnClick() {
      GameDataController.Instance.SetCurrentLevel(level);
      LevelSelectedPanelController.Instance.ShowPanel();
    }
  }
}

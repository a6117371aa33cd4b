/*
 * Button handler that sets the current level from the inspector value, then loads the main scene.
 */
using UnityEngine;
using MatchThree.Controllers;
using FS.Controllers;

public class SANYOKSCRIPTDELETE : MonoBehaviour 
{
    public int level;

    public void OnClick()
    {
        AbstractController<GameDataController>.Instance.SetCurrentLevel(level);
        AbstractController<SceneController>.Instance.LoadMainScene();

    }
}

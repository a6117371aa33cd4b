/*
 * Writes the current level, counted from one, into this object's TextMeshPro text once at Start.
 */
using FS.Controllers;
using MatchThree.Controllers;
using TMPro;
using UnityEngine;

namespace MatchThree.Behaviours
{
    public class LevelTextBehaviour : MonoBehaviour
    {
        private TextMeshProUGUI levelNumber;

        private void Start()
        {
            levelNumber = GetComponent<TextMeshProUGUI>();
            // Adds one, so a Level of 0 shows as "1".
            levelNumber.text = (AbstractController<LevelController>.Instance.Level + 1).ToString();
        }
    }
}

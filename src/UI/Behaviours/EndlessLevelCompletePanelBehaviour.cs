/*
 * When enabled, stops game audio, mutes the main theme and pauses the level, then fills the
 * leaderboard rows with ladder entries for the player.
 */
using MatchThree.Controllers;
using MatchThree.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static MatchThree.Util.LadderGenerator;

namespace MatchThree.UI.Behaviours
{
    public class EndlessLevelCompletePanelBehaviour : MonoBehaviour
    {
        [SerializeField]
        private RankRecordUI[] allRankEntries;

        [SerializeField]
        private float logicDelay = 1.5f;

        private void OnEnable()
        {
            AudioController.Instance.StopGameAudio();
            AudioController.Instance.MuteMainTheme(true);

            LevelController.Instance.IsPaused = true;

            StartCoroutine(ShowPanel());
        }

        private IEnumerator ShowPanel()
        {
            List<LadderEntry> entries = LadderGenerator.Instance.GetEntriesForPlayer(4);

            foreach (LadderEntry entry in entries)
            {
                foreach (RankRecordUI rankUI in allRankEntries)
                {
                    // Each entry is written into the first row reporting IsInitialized as false.
                    // When no row reports false, the entry is skipped.
                    if (rankUI.IsInitialized) continue;

                    rankUI.SetUserRecord(entry.ID, entry.Username, entry.Highscore);
                    break;
                }
            }

            yield return null;
        }
    }
}

/*
 * Checks startup, the level map's stars, paging and locking, level selection and a basic swipe
 * through the Player's scenes. Progress set through GameDataController shows only after
 * ReloadMenu, which passes through the Transition scene.
 */
using System.Linq;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using Xunit;

namespace MatchThree.Tests
{
    /// <summary>Issue 8's jobs, played through the Player's scenes: start, map paging, level selection, a level.</summary>
    public class PlayerTests : PlayerTestBase
    {
        [Fact]
        public void Start_PreloadsThePool_AndTheMenuShowsTheLevelMapWithStarsAndGold()
        {
            // The pool has finished loading and holds objects for "red" cells.
            Assert.False(ObjectPool.Instance.IsLoading);
            Assert.True(ObjectPool.Instance.HasObjectForType("red"));
            Assert.StartsWith("== UI ==\n", Screen);
            Assert.Contains("Level_btn: [stars_0] 1\n", Screen);
            // Levels past the max show a lock.
            Assert.Contains("Level_btn: [stars_0] [lock]\n", Screen);
            Assert.Contains("Shop: Gold 0\n", Screen);

            // Level index 0 gets 2 stars and a score of 700, and max index 1 unlocks level 2.
            GameDataController.Instance.UpdateLevelData(0, 2, 700);
            GameDataController.Instance.SetMaxLevel(1);
            GameDataController.Instance.AquireGold(40);
            ReloadMenu();
            Assert.Contains("== Transition ==\n", Screen);
            Assert.Contains("Level_btn: [stars_2] 1\n", Screen);
            Assert.Contains("Level_btn: [stars_0] 2\n", Screen);
            Assert.Contains("Shop: Gold 40\n", Screen);
        }

        [Fact]
        public void DraggingTheMap_PagesThroughTheUnlockedLevels()
        {
            GameDataController.Instance.SetMaxLevel(7);
            ReloadMenu();

            // A drag of -400 pages forward to the page with levels 7 and 8. A second drag stays
            // there, since index 7 unlocks level 8 and nothing after it. A 50 drag is too small to
            // page, and +400 goes back to the first page.
            Run("drag -400");
            Assert.Contains("Level_btn: [stars_0] 7\n", Screen);
            Assert.Contains("Level_btn: [stars_0] 8\n", Screen);
            Assert.DoesNotContain("Level_btn: [stars_0] 1\n", Screen);

            Run("drag -400");
            Assert.Contains("Level_btn: [stars_0] 7\n", Screen);
            Run("drag 50");
            Assert.Contains("Level_btn: [stars_0] 7\n", Screen);
            Run("drag 400");
            Assert.Contains("Level_btn: [stars_0] 1\n", Screen);
            Assert.DoesNotContain("Level_btn: [stars_0] 7\n", Screen);
        }

        [Fact]
        public void TheLevelMap_ShowsNoNumberOnALockedButton()
        {
            // Index 9 unlocks level 10. The next button is locked, and the regex checks that no
            // digit follows a lock.
            GameDataController.Instance.SetMaxLevel(9);
            GameDataController.Instance.SetCurrentLevel(9);
            ReloadMenu();
            Assert.Contains("Level_btn: [stars_0] 10\n", Screen);
            Assert.Contains("Level_btn: [stars_0] [lock]\n", Screen);
            Assert.DoesNotMatch(@"\[lock\] \d", Screen);
        }

        [Fact]
        public void SelectingALevel_ShowsItsNumberBestScoreStarsAndQuests_AndPlayLoadsIt()
        {
            // Level index 1 gets one star and a best score of 650. Its quest is to reach a score
            // of 1000.
            GameDataController.Instance.UpdateLevelData(1, 1, 650);
            GameDataController.Instance.SetMaxLevel(2);
            ReloadMenu();

            Run("click 2");
            Assert.Contains("Title: Level 2\n", Screen);
            Assert.Contains("BestScore: Best score 650\n", Screen);
            Assert.Contains("Stars: [star_open] [star_closed] [star_closed]\n", Screen);
            Assert.Contains("ScoreQuest: Score 1000\n", Screen);

            Run("click 1");
            Assert.Contains("Title: Level 1\n", Screen);
            // Level 1 has no stored score, so no best-score line is shown.
            Assert.DoesNotContain("BestScore", Screen);
            Assert.Contains("Quest: [red] 10\n", Screen);
            Assert.Contains("Quest: [blue] 10\n", Screen);

            Run("click Play");
            Assert.Contains("== Transition ==\n", Screen);
            Assert.Contains("== EndlessScene ==\n", Screen);
            // Level 1 is index 0, and its grid is 7 cells wide.
            Assert.Equal(0, LevelController.Instance.Level);
            Assert.Equal(7, MatchGridController.Instance.Grid.CellModelsGrid.Size().X);
            Assert.Contains("Level: Level 1\n", Screen);
            Assert.Contains("Moves: Moves 20\n", Screen);
            Assert.Contains("Quest: [red] 10\n", Screen);
        }

        [Fact]
        public void PlayingALevel_AMatchClearsScoresAndRefills_ANonMatchSwapsBack()
        {
            Run("click 1", "click Play");
            var before = Board().Cast<string>().ToArray();

            // FindSwipe(false) picks a swap that makes no match. It is swapped back, spends no
            // move and scores no points.
            Run(FindSwipe(false));
            Assert.Equal(before, Board().Cast<string>());
            Assert.Equal(0, ScoreController.Instance.Score);
            Assert.Contains("Moves: Moves 20\n", Screen);
            Assert.DoesNotContain("points:", Screen);

            Run(FindSwipe(true));
            int score = ScoreController.Instance.Score;
            Assert.True(score >= 30);
            // The points line lists each match's points separated by spaces. Substring(8) strips
            // "points: ", and the sum must equal the score.
            Assert.Equal(score, Screen.Split('\n').Single(l => l.StartsWith("points: ")).Substring(8).Split(' ').Sum(int.Parse));
            Assert.Contains($"Score: Score {score}\n", Screen);
            Assert.Contains("Moves: Moves 19\n", Screen);
            Assert.NotEqual(before, Board().Cast<string>());
            Assert.DoesNotContain(null, Board().Cast<string>());

            // After six seconds without input an asterisk must appear on the screen.
            Run("wait 6");
            Assert.Contains("*", Screen);
        }
    }
}

/*
 * Plays whole levels through the Player's scenes and checks the rendered screen text and the
 * controller singletons. The helpers skip most of the play. NearlyFinishQuests grants all but a
 * few items so that a real swipe finishes the quests. FinishThreeQuestSets fires the completion
 * event directly, so the boss laser fires three times without hunting for matches. LoadLevel
 * writes zero-based indices into the saved data, and the map only shows them after ReloadMenu
 * rebuilds it. The tests cover running out of moves or time, completion rewards, the last level,
 * replays, endless mode with its ladder, and boss fights.
 */
using System.Collections.Generic;
using System.Linq;
using FS.Events;
using MatchThree.Behaviours;
using MatchThree.Controllers;
using MatchThree.Events;
using MatchThree.Models;
using UnityEngine;
using Xunit;

namespace MatchThree.Tests
{
    /// <summary>Issue 9's level jobs (9-12), issue 6's scene tests, issue 13's slips in them, issue 17's last level and issue 23's end panels and ladder, played through the Player's scenes.</summary>
    public class LevelJobTests : PlayerTestBase
    {
        /// <summary>Leaves one item on each open quest, so the next matches of those types finish the set.</summary>
        private static void NearlyFinishQuests(int left = 1)
        {
            // Acquiring ItemsLeft - left items leaves exactly `left` on each quest. With 0, every
            // quest is done at once; with the default 1, one more match of each quest's kind
            // finishes the set. The foreach casts every entry to QuantityQuest, so it throws on
            // any other kind of quest.
            foreach (QuantityQuest q in QuestsController.Instance.Quests) q.Aquire(q.ItemsLeft - left);
        }

        /// <summary>
        /// GetComponentInChildren without its includeInactive flag finds only active bosses, and
        /// First throws when no root holds one. Call this only once the boss scene is up.
        /// </summary>
        private static BossBehaviour Boss() => EngineHost.Roots().Select(r => r.GetComponentInChildren<BossBehaviour>()).First(b => b != null);

        /// <summary>Finishes the quest set three times, as matches would, each time letting the laser fire.</summary>
        private void FinishThreeQuestSets()
        {
            // Three hits kill the boss, which the callers assert right after this loop.
            for (int hit = 0; hit < 3; hit++)
            {
                NearlyFinishQuests(0);
                // Firing the event directly means the board needs no matching cells. The
                // one-second wait lets the laser land before the next set is finished.
                EventManager.FireEvent(new QuestsCompletedEvent(QuestsController.Instance.Quests));
                Run("wait 1");
            }
        }

        /// <summary>
        /// Saved levels are zero-based. LoadLevel(10) stores 9 as both the max and the current
        /// level, which unlocks the button labelled 10 once ReloadMenu redraws the map.
        /// </summary>
        private static void LoadLevel(int number)
        {
            GameDataController.Instance.SetMaxLevel(number - 1);
            GameDataController.Instance.SetCurrentLevel(number - 1);
        }

        [Fact]
        public void OutOfMoves_OffersMovesForGold_ThenFails_AndRetryRestarts()
        {
            // 120 gold covers one purchase of moves. Level 1 starts with 20 moves, so
            // AddProgress(19) leaves one move and the next swipe spends it.
            GameDataController.Instance.AquireGold(120);
            Run("click 1", "click Play");
            ProgressController.Instance.AddProgress(19);

            Run(FindSwipe(true));
            Assert.Contains("Moves: Moves 0\n", Screen);
            Assert.Contains("ContinuePanel: Out of moves!\n", Screen);
            Assert.DoesNotContain("RewardPanel", Screen);
            // Buying costs 100 gold (120 - 100 = 20) and adds 5 moves.
            Run("click BuyMoves");
            Assert.Equal(20, GameDataController.Instance.Gold);
            Assert.Contains("Moves: Moves 5\n", Screen);
            Assert.DoesNotContain("ContinuePanel", Screen);

            // Four of the five bought moves are used here, and the swipe spends the fifth. Running
            // out a second time brings no offer, only the fail panel, and the max level stays at
            // 0.
            ProgressController.Instance.AddProgress(4);
            Run(FindSwipe(true));
            Assert.DoesNotContain("ContinuePanel", Screen);
            Assert.Contains("LevelFailedPanel: Level failed\n", Screen);
            Assert.Equal(0, GameDataController.Instance.GetMaxLevel());

            // Retry restarts the level with the full 20 moves.
            Run("click Retry");
            Assert.Contains("Moves: Moves 20\n", Screen);
            Assert.DoesNotContain("LevelFailedPanel", Screen);
        }

        [Fact]
        public void OutOfMoves_AFilledVideoOnTheContinueOffer_RefundsMoves_AndPlayGoesOn()
        {
            // TestFill is static, so the finally block resets it and later tests get no filled
            // ads.
            AudienceNetwork.AdSettings.TestFill = true;
            try
            {
                Run("click 1", "click Play");
                ProgressController.Instance.AddProgress(19);
                Run(FindSwipe(true));
                Assert.Contains("ContinuePanel: Out of moves!\n", Screen);
                // The first tap finds no video yet and asks the networks for one; the second plays it.
                Run("click WatchVideo", "click WatchVideo");
                Assert.Contains("Moves: Moves 5\n", Screen);
                Assert.DoesNotContain("ContinuePanel", Screen);
                Assert.DoesNotContain("LevelFailedPanel", Screen);
                Run(FindSwipe(true));
                Assert.Contains("Moves: Moves 4\n", Screen);
            }
            finally
            {
                AudienceNetwork.AdSettings.TestFill = false;
            }
        }

        /// <summary>A matching swipe changes neither the board nor the score.</summary>
        private void SwipeChangesNothing()
        {
            // ToArray takes a copy of the cells now, so the comparison after the swipe is made
            // against the state before it.
            var board = Board().Cast<string>().ToArray();
            int score = ScoreController.Instance.Score;
            Run(FindSwipe(true));
            Assert.Equal(board, Board().Cast<string>());
            Assert.Equal(score, ScoreController.Instance.Score);
        }

        [Fact]
        public void AFailedLevel_TakesNoMoreSwipes_InTheStandardAndTheBossLevel()
        {
            Run("click 1", "click Play");
            ProgressController.Instance.AddProgress(19);
            // Declining the continue offer fails the level at once.
            Run(FindSwipe(true), "click Decline");
            Assert.Contains("LevelFailedPanel: Level failed\n", Screen);
            SwipeChangesNothing();
            // A complete panel set up as a failed level's (its flag off) saves nothing either.
            ScoreController.Instance.Score = 1000;
            // Looks among inactive objects too (the true argument) and sets the private flag to
            // false before the panel is shown.
            SetField(EngineHost.Roots().Select(r => r.GetComponentInChildren<UI.Panels.LevelCompletePanel>(true)).First(p => p != null), "levelCompletedPanel", false);
            LevelController.Instance.SetLevelCompletedPanelActive(true);
            Run("wait 1");
            // A tuple checks the max level, level 1's stars and the gold in one assert; none of
            // them may change despite the score of 1000.
            Assert.Equal((0, 0, 0), (GameDataController.Instance.GetMaxLevel(), GameDataController.Instance.GetStars(0), GameDataController.Instance.Gold));

            // The boss level's clock runs out within the 200 seconds waited, and a swipe after
            // that still changes nothing.
            Run("click Menu", "click Boss", "wait 200");
            Assert.Contains("BossFailedPanel: Time's up!\n", Screen);
            SwipeChangesNothing();
        }

        [Fact]
        public void OutOfTime_TheTimerTicks_ThenFails_AndMenuLeaves()
        {
            // Level 7 is a timed level, so it shows a time bar where other levels show moves.
            LoadLevel(7);
            ReloadMenu();
            Run("click 7", "click Play");
            Assert.Contains("Time: Time [time_bar]\n", Screen);

            Run("wait 30");
            // After 30 seconds between 30 and 32 units remain, which allows for frame steps. The
            // bar then carries a partial fill after its tag.
            Assert.InRange(ProgressController.Instance.RemainingProgress, 30, 32);
            Assert.Contains("Time: Time [time_bar 5", Screen);
            // The next 35 seconds use up what is left. Out of time, the level fails with no
            // continue offer, unlike running out of moves.
            Run("wait 35");
            Assert.Contains("LevelFailedPanel: Level failed\n", Screen);
            Assert.DoesNotContain("ContinuePanel", Screen);

            Run("click Menu");
            // Screen holds one section per loaded scene, each headed "== ". The last section must
            // be the menu's UI scene.
            Assert.StartsWith("== UI ==\n", Screen.Substring(Screen.LastIndexOf("== ")));
        }

        [Fact]
        public void LevelComplete_LeftoverMovesExplode_ThePanelShowsAndSavesStarsScoreAndGold_TheTipShows_AndNextLoads()
        {
            LoadLevel(10);
            ReloadMenu();
            Run("click 10", "click Play");
            int bonusMatches = 0;
            // Counts only the matches made after IsComplete turns true. These are the leftover
            // moves exploding as bonus matches.
            System.Action<CellsMatchedEvent> count = _ => { if (LevelController.Instance.IsComplete) bonusMatches++; };
            EventManager.Subscribe(count);
            // The frozen and blocked quests done, one green cell to go, two stars' worth of score.
            NearlyFinishQuests();
            // Gives the last item to every quest that is not a CellTypeQuest, so only the colour
            // quest is one short.
            foreach (QuantityQuest q in QuestsController.Instance.Quests.Where(q => !(q is CellTypeQuest))) q.Aquire(1);
            ScoreController.Instance.Score = 1500;

            SwipeUntil(() => Screen.Contains("LevelCompletePanel"));
            // Unsubscribes before waiting, so later tests' matches are not counted.
            EventManager.Unsubscribe(count);
            Run("wait 2");
            int score = ScoreController.Instance.Score, stars = ScoreController.Instance.EarnedStarsCount;
            // Gold per star is 10, 20 and 30, summed up to the stars earned. Two stars pay 10 + 20
            // = 30, three pay 60.
            int gold = new[] { 10, 20, 30 }.Take(stars).Sum();
            Assert.True(bonusMatches > 0);
            Assert.Contains("Moves: Moves 0\n", Screen);
            Assert.Contains("LevelCompletePanel: Level complete!\n", Screen);
            // Counts the lines with an open star; there must be as many as stars were earned.
            Assert.Equal(stars, Screen.Split('\n').Count(l => l.StartsWith("Star: [star_open]")));
            Assert.Contains($"Score: Score {score}\nGold: Gold {gold}\n", Screen);
            Assert.Contains("EndlessTip: Endless mode unlocked!\n", Screen);
            Assert.Equal(stars, GameDataController.Instance.GetStars(9));
            Assert.Equal(score, GameDataController.Instance.GetMaxScore(9));
            Assert.Equal(gold, GameDataController.Instance.Gold);
            // A max of 10 means level 11 (index 10) is now unlocked.
            Assert.Equal(10, GameDataController.Instance.GetMaxLevel());
            // Opened again, the panel pays no more gold.
            LevelController.Instance.SetLevelCompletedPanelActive(false);
            LevelController.Instance.SetLevelCompletedPanelActive(true);
            Run("wait 2");
            // The gold stays as it was after the first opening.
            Assert.Equal(gold, GameDataController.Instance.Gold);

            // Next loads level 11, which is timed and shows the time bar.
            Run("click Next");
            Assert.Contains("Level: Level 11\n", Screen);
            Assert.Contains("Time: Time [time_bar]\n", Screen);
        }

        [Fact]
        public void TheLastLevelComplete_UnlocksNoLevelPastTheTable_AndNextPlaysItAgain()
        {
            // Level 15 is the last one in the table.
            LoadLevel(15);
            ReloadMenu();
            Run("click 15", "click Play");
            NearlyFinishQuests();
            // Every quest but the red one gets its last item, so a single red match finishes the
            // level. Both the filter and the foreach cast each quest to TypeQuest.
            foreach (TypeQuest q in QuestsController.Instance.Quests.Where(q => ((TypeQuest)q).Type != "red")) q.Aquire(1);

            SwipeUntil(() => Screen.Contains("LevelCompletePanel"));
            Run("wait 2", "click Next");
            Assert.Contains("Level: Level 15\n", Screen);
            // A non-null cell shows that the replayed level's board was filled.
            Assert.NotNull(Board()[0, 1]);
            // Both indices stay at 14; finishing the last level stores no index 15.
            Assert.Equal(14, GameDataController.Instance.GetMaxLevel());
            Assert.Equal(14, GameDataController.Instance.GetCurrentLevel());
        }

        [Fact]
        public void ReplayingALevel_SavesABetterScoreAtEqualStars_AndPaysGoldOnlyForNewStars()
        {
            // Level index 0 already holds 3 stars and a best score of 100, and level 2 is
            // unlocked.
            GameDataController.Instance.UpdateLevelData(0, 3, 100);
            GameDataController.Instance.SetMaxLevel(1);
            ReloadMenu();
            Run("click 1", "click Play");
            NearlyFinishQuests();
            ScoreController.Instance.Score = 1000;

            SwipeUntil(() => Screen.Contains("LevelCompletePanel"));
            int score = ScoreController.Instance.Score;
            // The stored 3 stars leave no new star to pay for, so the Gold line is empty and the
            // gold stays 0.
            Assert.Contains("Gold: Gold\n", Screen);
            Assert.Equal(0, GameDataController.Instance.Gold);
            Assert.Equal(1, GameDataController.Instance.GetMaxLevel());
            Run("click Menu", "click 1");
            // The new score beats the stored 100 and is shown as the best score.
            Assert.Contains($"BestScore: Best score {score}\n", Screen);
        }

        [Fact]
        public void Endless_LockedBelowLevel10_QuestSetsRefundTime_DifficultyRises_TimeOutPaysGold_AndTheLadderShows()
        {
            // With a max level below 10, endless mode shows its locked panel.
            Run("click Endless");
            Assert.Contains("EndlessLockedPanel: Complete level 10 to unlock endless mode\n", Screen);
            GameDataController.Instance.SetMaxLevel(10);
            ReloadMenu();
            Run("click Endless");
            Assert.Contains("Time: Time [time_bar]\n", Screen);
            // The start time bounds the time check after the first quest set.
            float start = Time.time;
            var first = QuestsController.Instance.Quests;

            NearlyFinishQuests();
            // Quests is compared by reference. A new list means the set was finished and a fresh
            // one dealt.
            SwipeUntil(() => QuestsController.Instance.Quests != first);
            foreach (QuantityQuest q in QuestsController.Instance.Quests)
                Assert.Contains(q is TypeQuest t ? $"Quest: [{t.Type}] {q.ItemsLeft}\n" : "ScoreQuest: Goals ", Screen);
            // The time left must be at least 99 minus the seconds elapsed since the start.
            Assert.True(ProgressController.Instance.RemainingProgress >= 99 - (Time.time - start));

            // Ten more sets at EASY raise the difficulty.
            for (int i = 0; i < 10; i++)
            {
                // Ten completion events are fired without waiting between them.
                NearlyFinishQuests(0);
                EventManager.FireEvent(new QuestsCompletedEvent(QuestsController.Instance.Quests));
            }
            Run("wait 0.1");
            // The difficulty is now MEDIUM, which shows as two lit icons.
            Assert.Equal(Quest.Difficulty.MEDIUM, DifficultyController.Instance.Difficulty);
            Assert.Contains("Alerts: Difficulty increased", Screen);
            Assert.Contains("Difficulty: [difficulty_on] [difficulty_on]\n", Screen);

            // The 300-second wait runs the endless clock out. At this score the reward panel pays
            // 500 gold and stores 5000 as the highscore.
            ScoreController.Instance.Score = 5000;
            Run("wait 300");
            Assert.Contains("EndlessRewardPanel: Reward [difficulty_on] [difficulty_on] [difficulty_off]\n", Screen);
            Assert.Contains("Score: Score 5000\nGold: Gold 500\n", Screen);
            Assert.Equal(500, GameDataController.Instance.Gold);
            Assert.Equal(5000, GameDataController.Instance.EndlessLevelHighscore);

            Run("click Ranking");
            // The player's score of 5000 lands at rank 11, between the ladder entries scored 5300
            // and 4650.
            Assert.Contains("Rank: 10 Jonas 5300\nRank: 11 You 5000 [you]\nRank: 12 Kira 4650\n", Screen);
        }

        [Fact]
        public void AScoreQuestDealtAfterColourQuests_CountsFromTheScoreItWasDealtAt_AndALowEndlessScorerIsRankedLast()
        {
            // Level 1's colour quests, then a score quest as endless mode deals one.
            Run("click 1", "click Play");
            // The score is 3000 when the score quest for 1000 is dealt, so its goal is 3000 + 1000
            // = 4000.
            ScoreController.Instance.Score = 3000;
            var quest = new ScoreQuest(1000);
            QuestsController.Instance.AddQuests(new List<Quest> { quest });
            Run(FindSwipe(true));
            Assert.Contains("ScoreQuest: Goals 4000\n", Screen);
            // The swipe scored less than 1000, so the quest is still open; reaching 4000 completes
            // it.
            Assert.False(quest.IsComplete());
            ScoreController.Instance.Score = 4000;
            Assert.True(quest.IsComplete());

            GameDataController.Instance.SetMaxLevel(10);
            // Setting the max level to 10 unlocks endless mode for the menu tap that follows.
            Run("click Pause", "click Menu", "click Endless");
            ScoreController.Instance.Score = 30;
            Run("wait 300", "click Ranking");
            // A score below every ladder entry is ranked last, at 19. The substring ends at the
            // last "Menu:" to drop the menu's text that follows the ladder.
            Assert.EndsWith("Rank: 18 Rosa 400\nRank: 19 You 30 [you]\n", Screen.Substring(0, Screen.LastIndexOf("Menu:")));

            // A short ladder ending in a newline, topped by the player.
            Run("click Menu", "click Endless");
            // Replaces the ladder's private text source. The trailing newline must not add an
            // empty entry, and a score above both entries ranks first.
            SetField(MatchThree.Util.LadderGenerator.Instance, "source", new TextAsset("Ann,900\nBob,700\n"));
            ScoreController.Instance.Score = 5000;
            Run("wait 300", "click Ranking");
            Assert.EndsWith("Rank: 1 You 5000 [you]\nRank: 2 Ann 900\nRank: 3 Bob 700\n", Screen.Substring(0, Screen.LastIndexOf("Menu:")));
        }

        [Fact]
        public void Boss_SpellsAimAtAnOpenQuest_AndAKillOnAnEarlierDateOfTheSameDayOfTheYearPays()
        {
            // Day N of year 1: earlier than today, on today's day of the year.
            GameDataController.Instance.BossKillDay = System.DateTime.Today.DayOfYear;
            // The reward pays because the stored kill day falls on an earlier date, even though it
            // matches today's day of the year.
            Run("click Boss");
            var quests = QuestsController.Instance.Quests.Cast<TypeQuest>().ToArray();
            // With the first quest done, the spell's target type must come from the second,
            // still-open quest.
            quests[0].Aquire(quests[0].ItemsLeft);
            Assert.Equal(quests[1].Type, QuestsController.Instance.GetTypeToCollect());

            // Three hits defeat the boss, and the first kill pays 200 gold.
            FinishThreeQuestSets();
            Assert.Contains("BossRewardPanel: Boss defeated! +200 gold\n", Screen);
            Assert.Equal(200, GameDataController.Instance.Gold);
        }

        [Fact]
        public void WithTheBatterySaver_TheInAppShopCloses_AndTheLaserHurtsTheBoss()
        {
            // The battery saver is switched on in settings before the shop is opened.
            Run("click Settings", "click BatterySaver", "click Close", "click Shop");
            Assert.Contains("starter_pack: 0.99 Starter pack\n", Screen);
            Run("click Close");
            Assert.DoesNotContain("pack", Screen);
            Run("click Shop", "click starter_pack");
            // Tapping a pack closes the shop without buying it.
            Assert.DoesNotContain("pack", Screen);

            Run("click Boss");
            // The boss is captured once so that IsAlive can be read after the fight.
            var boss = Boss();
            FinishThreeQuestSets();
            Assert.False(boss.IsAlive);
            Assert.Contains("BossRewardPanel: Boss defeated! +200 gold\n", Screen);
        }

        [Fact]
        public void Boss_CastsEveryFourSwaps_FinishedQuestsFireTheLaser_ItDiesAndPaysOnceADay_AndTimeOutFails()
        {
            Run("click Boss");
            var boss = Boss();
            int casts = 0;
            // Counts every finished "spell" animation, meaning each cast.
            boss.AnimationBehaviour.AddAnimationCompleteListener("spell", () => casts++);
            // Three swaps bring no cast; the fourth brings the first one.
            for (int i = 0; i < 3; i++) Run(FindSwipe(true));
            Assert.Equal(0, casts);
            Run(FindSwipe(true));
            Assert.Equal(1, casts);

            for (int hit = 0; hit < 3; hit++)
            {
                Assert.True(boss.IsAlive);
                var quests = QuestsController.Instance.Quests;
                NearlyFinishQuests();
                // Stops when the set is replaced or the boss dies, because the killing hit may
                // deal no new set.
                SwipeUntil(() => QuestsController.Instance.Quests != quests || !boss.IsAlive);
            }
            Assert.False(boss.IsAlive);
            Assert.Contains("BossRewardPanel: Boss defeated! +200 gold\n", Screen);
            Assert.Equal(200, GameDataController.Instance.Gold);

            // A second kill on the same day: the complete panel, no gold.
            Run("click Menu", "click Boss");
            // A second kill on the same day shows the panel that pays nothing.
            FinishThreeQuestSets();
            Assert.Contains("BossCompletePanel: Boss defeated!\n", Screen);
            Assert.Equal(200, GameDataController.Instance.Gold);

            // A third fight left to run out its clock ends in the time's-up panel.
            Run("click Menu", "click Boss", "wait 200");
            Assert.Contains("BossFailedPanel: Time's up!\n", Screen);
        }
    }
}

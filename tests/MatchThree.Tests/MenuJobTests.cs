/*
 * Checks the menus, shops, ads, login, pause and settings, localised texts, tips and alerts,
 * sound, saved progress and the FPS overlay through the Player's scenes. To see what a run saved,
 * NextRun copies the data folder and boots a second Player on the copy; Dispose shuts that run
 * down and then deletes the folder. Reflection reaches into private state: it sets inspector
 * fields and clears the delegate fields of the video SDK's singleton, so ad handlers from earlier
 * tests don't fire.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using FS.Events;
using GoogleMobileAds.Api;
using MatchThree.Ads.Controllers;
using MatchThree.Controllers;
using MatchThree.Controllers.Grid;
using MatchThree.Events;
using MatchThree.LocalizedTMProText.Controllers;
using MatchThree.Models;
using MatchThree.Player;
using MatchThree.UI.Events;
using UnityEngine;
using Xunit;

namespace MatchThree.Tests
{
    /// <summary>
    /// Issue 10's jobs, played through the Player's scenes: the shops, ads, Facebook, pause and
    /// settings, texts, tips and alerts, sound, progress between runs and the FPS overlay.
    /// </summary>
    public class MenuJobTests : PlayerTestBase
    {
        /// <summary>The second run of the Player, if a test starts one, and its data folder.</summary>
        private Game next;
        /// <summary>
        /// The GUID makes the folder unique for each test instance.
        /// </summary>
        private readonly string nextData = Path.Combine(Path.GetTempPath(), "matchthree-next-" + Guid.NewGuid().ToString("N"));

        /// <summary>Brings every quest to one item short, then plays matches until done.</summary>
        private void FinishQuests(Func<bool> done)
        {
            // Uses HowMany, not ItemsLeft. This leaves one item per quest only when nothing has
            // been collected yet, as right after a level starts.
            foreach (QuantityQuest quest in QuestsController.Instance.Quests) quest.Aquire(quest.HowMany - 1);
            SwipeUntil(done, 15);
        }

        /// <summary>Quits this run and starts the Player again on a copy of its data folder, as a
        /// second process would find it.</summary>
        private void NextRun()
        {
            // Stopping first means the copy holds what the first run left on disk.
            Stop();
            Directory.CreateDirectory(nextData);
            // Only the folder's top-level files are copied; subfolders are not.
            foreach (string file in Directory.GetFiles(EngineHost.DataPath)) File.Copy(file, Path.Combine(nextData, Path.GetFileName(file)));
            next = new Game();
            // The second run's first screen replaces Screen, so the asserts that follow read the
            // new run.
            Screen = next.Boot(nextData, 7);
        }

        /// <summary>The video SDK's singleton outlives EngineHost.Reset, unlike a real process: it
        /// forgets the handlers of earlier tests' ad suppliers.</summary>
        private static void ForgetEarlierSuppliers()
        {
            // Nulls every non-public instance field of delegate type on the singleton, which drops
            // all registered handlers.
            foreach (FieldInfo f in typeof(RewardBasedVideoAd).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                f.SetValue(RewardBasedVideoAd.Instance, null);
        }

        public override void Dispose()
        {
            // The second run is shut down before the base cleanup, and its folder is deleted last,
            // once nothing uses it.
            next?.Shutdown();
            base.Dispose();
            if (Directory.Exists(nextData)) Directory.Delete(nextData, true);
        }

        [Fact]
        public void PowerUpShop_SellsForGold_AndAnOwnedPowerUpFiresOnTheBoardAndIsSpent()
        {
            // Entering a level and tapping an unowned ROW power-up opens its shop and pauses the
            // level.
            GameDataController.Instance.AquireGold(120);
            Run("click 1", "click Play", "click ROW");
            Assert.Contains("PowerUpShopPanel: Get 3 power-ups\n", Screen);
            Assert.Contains("Gold: Gold 120\n", Screen);
            Assert.Contains("ROWOffer: ROW 100\n", Screen);
            Assert.True(LevelController.Instance.IsPaused);

            // Three ROW power-ups cost 100 gold: 120 - 100 = 20.
            Run("click Buy");
            Assert.Contains("PowerUpShopPanel: Get 3 power-ups Purchase successful!\n", Screen);
            Assert.Contains("Gold: Gold 20\n", Screen);
            Assert.Contains("ROW: ROW 3\n", Screen);
            Run("click Close");
            Assert.DoesNotContain("PowerUpShopPanel", Screen);
            Assert.False(LevelController.Instance.IsPaused);

            var before = Board().Cast<string>().ToArray();
            // Using an owned ROW spends one (3 → 2), changes the board and scores, but costs no
            // move.
            Run("click ROW");
            Assert.Contains("ROW: ROW 2\n", Screen);
            Assert.Contains("Moves: Moves 20\n", Screen);
            Assert.NotEqual(before, Board().Cast<string>());
            Assert.True(ScoreController.Instance.Score > 0);

            // 20 gold cannot buy COLUMN, so neither the gold nor the COLUMN count changes.
            Run("click COLUMN", "click Buy");
            Assert.Contains("NotEnoughGold: Not enough gold\n", Screen);
            Assert.Equal((20, 0), (GameDataController.Instance.Gold, GameDataController.Instance.GetPowerUpCount(PowerUp.COLUMN)));
        }

        [Fact]
        public void InAppShop_ShowsThePacksWithPrices_AndAnUnpaidPurchaseLeavesEverythingAsItWas()
        {
            GameDataController.Instance.AquireGold(50);
            // The prefs file's text is kept so the test can prove that an unpaid purchase writes
            // nothing.
            string prefs = Path.Combine(EngineHost.DataPath, "playerprefs.json"), saved = File.ReadAllText(prefs);
            Run("click Shop");
            Assert.Contains("starter_pack: 0.99 Starter pack\n", Screen);
            Assert.Contains("booster_pack: 2.99 Booster pack\n", Screen);
            Assert.DoesNotContain("whale_pack", Screen);

            // The purchase is never paid. The shop closes, and the gold shown stays 50.
            Run("click starter_pack");
            Assert.DoesNotContain("starter_pack", Screen);
            Assert.Contains("Shop: Gold 50\n", Screen);
            Assert.Equal(saved, File.ReadAllText(prefs));
            // The pack's button is back for another try.
            Run("click Shop", "click starter_pack");
            // The second tap on the pack must not report a missing button.
            Assert.DoesNotContain("no button", Screen);
            Assert.Equal(saved, File.ReadAllText(prefs));
        }

        [Fact]
        public void Ads_BannerInLevelsOnly_InterstitialsOnRetryNextAndMenu_AndAFilledVideoRefundsMoves()
        {
            var shown = new List<AdsController.AdPlacement>();
            Action<AdToggledEvent> record = e =>
            {
                // Records every ad shown except the main banner, in order.
                if (e.IsShowing && e.Placement != AdsController.AdPlacement.MAIN_BANNER) shown.Add(e.Placement);
            };
            EventManager.Subscribe(record);
            // Clears earlier handlers before the ad fill is switched on.
            ForgetEarlierSuppliers();
            AdRequest.TestFill = true;
            try
            {
                // The inspector's frequency at its top: every interstitial request shows one.
                typeof(AdsController).GetField("adsFrequency", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(AdsController.Instance, 10);
                Run("click 1", "click Play");
                Assert.True(AdsController.Instance.IsShowingAd(AdsController.AdPlacement.MAIN_BANNER));

                // 15 of the 20 moves are used, so the swipe leaves 4 and brings up the video
                // offer.
                ProgressController.Instance.AddProgress(15);
                Run(FindSwipe(true));
                Assert.Contains("Moves: Moves 4\n", Screen);
                Assert.Contains("RewardPanel: Watch a video for 5 moves\n", Screen);
                // The video pays 5 moves (4 + 5 = 9) and unpauses the level.
                Run("click WatchVideo");
                Assert.Contains("Moves: Moves 9\n", Screen);
                Assert.DoesNotContain("RewardPanel", Screen);
                Assert.False(LevelController.Instance.IsPaused);
                Assert.Equal(new[] { AdsController.AdPlacement.REWARD_VIDEO }, shown);

                // Finishing the quests brings up the panel with Retry. Retry, Next and Menu then
                // each show one interstitial, three in all.
                FinishQuests(() => Screen.Contains("Retry: Retry\n"));
                Run("click Retry");
                Assert.Contains("Moves: Moves 20\n", Screen);
                FinishQuests(() => Screen.Contains("Next: Next\n"));
                Run("click Next", "click Pause", "click Menu");
                Assert.Contains("== UI ==\n", Screen);
                Assert.False(AdsController.Instance.IsShowingAd(AdsController.AdPlacement.MAIN_BANNER));
                Assert.Equal(3, shown.Count(p => p == AdsController.AdPlacement.MAIN_INTERSTITIAL));
            }
            finally
            {
                // These statics outlive the test, so they are restored however it ends.
                AdRequest.TestFill = false;
                EventManager.Unsubscribe(record);
                ForgetEarlierSuppliers();
            }
        }

        [Fact]
        public void Facebook_ARefusedLoginAndALogoutEndQuietly_AndQuittingALevelLoggedOutSavesNothing()
        {
            var log = new StringWriter();
            // The engine's log is captured so the test can check what the login and quitting
            // wrote.
            EngineHost.Log = log;
            Run("click Facebook");
            Assert.Contains("Facebook: Log in with Facebook\n", Screen);
            Assert.False(FacebookController.Instance.IsLoggedIn);
            // A refused login leaves a logged message but no signed-in state.
            Assert.Contains("Cannot log in", log.ToString());

            // The logout panel a signed-in player gets (the stand-in never signs anyone in).
            GameDataController.Instance.IsInSync = true;
            FacebookPanelController.Instance.SetLogoutPanelActive(true);
            Run("click Logout");
            Assert.DoesNotContain("FacebookLogoutPanel", Screen);
            Assert.False(GameDataController.Instance.IsInSync);

            Run("click 1", "click Play", "click Pause", "click Menu");
            Assert.Contains("== UI ==\n", Screen);
            // Quitting a level while logged out must log neither PlayFab activity nor any
            // exception.
            Assert.DoesNotContain("PlayFab", log.ToString());
            Assert.DoesNotContain("Exception", log.ToString());
        }

        [Fact]
        public void Pause_HoldsTheBoardUntilResumed_AndTheSoundMusicAndBatteryToggles_AreKeptForTheNextRun()
        {
            Run("click 1", "click Play", "click Pause");
            Assert.Contains("PausePanel: Paused\n", Screen);
            var before = Board().Cast<string>().ToArray();
            // The same swipe string is used again after Resume, so any difference comes from the
            // pause alone.
            string swipe = FindSwipe(true);
            Run(swipe);
            Assert.Equal(before, Board().Cast<string>());
            Assert.Contains("Moves: Moves 20\n", Screen);

            Run("click Sound", "click Music", "click BatterySaver");
            Assert.Contains("Sound: [sound_off] Sound\n", Screen);
            Assert.Contains("Music: [music_off] Music\n", Screen);
            // Turning on the battery saver caps the frame rate at 30.
            Assert.Equal(30, Application.targetFrameRate);
            Run("click Resume", swipe);
            // After Resume, the same swipe goes through: 20 - 1 = 19 moves.
            Assert.Contains("Moves: Moves 19\n", Screen);

            // The second run must find the three toggles as they were left.
            NextRun();
            Screen = next.Run("click Settings");
            Assert.Contains("Sound: [sound_off] Sound\n", Screen);
            Assert.Contains("Music: [music_off] Music\n", Screen);
            Assert.True(GameDataController.Instance.IsInBatterySave);
            Assert.Equal(30, Application.targetFrameRate);
        }

        [Fact]
        public void Texts_AreInTheSystemLanguage_AndInEnglishWhenTheCsvHasNoColumnForIt()
        {
            // The language file has a Spanish column, so the Spanish texts are shown. German has
            // no column, so the texts fall back to English.
            EngineHost.SystemLanguage = SystemLanguage.Spanish;
            ReloadMenu();
            Assert.Contains("Canvas: Cargando...\n", Screen);
            Assert.Contains("TapToPlay: Toca para jugar\n", Screen);
            Run("click 1");
            Assert.Contains("Title: Nivel 1\n", Screen);
            Assert.Contains("Play: Jugar\n", Screen);

            EngineHost.SystemLanguage = SystemLanguage.German;
            ReloadMenu();
            Assert.Contains("TapToPlay: Tap to play\n", Screen);
        }

        [Fact]
        public void TheTransitionShowsOneTip_AndAlertsTellOfAReshuffleACompletedLevelAndANewQuest()
        {
            Run("click 1", "click Play");
            // Assert.Single returns the only line starting with "Tips: ", and Substring(6) strips
            // that prefix. The tip must be one of the localised tip_1 to tip_5.
            string tip = Assert.Single(Screen.Split('\n'), line => line.StartsWith("Tips: "));
            Assert.Contains(tip.Substring(6), Enumerable.Range(1, 5).Select(i => LocalizationDataController.Instance["tip_" + i]));

            // The reshuffle is started directly, and Settle returns the screen once it has
            // finished.
            MatchGridController.Instance.StartCoroutine(MatchGridController.Instance.Grid.Reshuffle());
            Screen = Game.Settle();
            Assert.Contains("alert: No matches! \nReshuffling...\n", Screen);
            // After the reshuffle no cell may be empty.
            Assert.DoesNotContain(null, Board().Cast<string>());

            // The quest panel's event when the last quest is done.
            void CompleteQuests()
            {
                // Aquire(HowMany) finishes each quest in full before the completion event is
                // fired.
                foreach (QuantityQuest quest in QuestsController.Instance.Quests) quest.Aquire(quest.HowMany);
                EventManager.FireEvent(new QuestsCompletedEvent(QuestsController.Instance.Quests));
                Screen = Game.Settle();
            }
            CompleteQuests();
            Assert.Contains("alert: Level Complete!\n", Screen);

            // In endless mode, finishing a set deals new quests and alerts about them instead of
            // completing a level.
            GameDataController.Instance.SetMaxLevel(10);
            Run("click Menu", "click Endless");
            CompleteQuests();
            Assert.Contains("alert: New quest!\n", Screen);
        }

        [Fact]
        public void SoundEffectsAndTheMusicPlay_AndFollowTheMuteFlags()
        {
            // TapToPlay plays the click sound and starts the theme music; a match then plays a
            // note sound.
            Run("click TapToPlay");
            Assert.Contains("sound: click\n", Screen);
            Assert.Contains("music: theme\n", Screen);
            Run("click 1", "click Play");
            Run(FindSwipe(true));
            Assert.Contains("sound: note_", Screen);

            Run("click Pause", "click Sound", "click Music", "click Resume");
            int score = ScoreController.Instance.Score;
            Run(FindSwipe(true));
            // The score rise proves the swipe matched, so the missing sound comes from the mute
            // flag.
            Assert.True(ScoreController.Instance.Score > score);
            Assert.DoesNotContain("sound:", Screen);
            Assert.DoesNotContain("music:", Screen);

            // Turning music back on restarts the theme.
            Run("click Pause", "click Music");
            Assert.Contains("music: theme\n", Screen);
        }

        [Fact]
        public void Progress_StarsBestScoreGoldAndLevels_IsKeptForTheNextRun()
        {
            Run("click 1", "click Play");
            FinishQuests(() => Screen.Contains("Next: Next\n"));
            // The values are read before the run ends, to be compared with the second run's
            // screen.
            int score = ScoreController.Instance.Score, stars = ScoreController.Instance.EarnedStarsCount, gold = GameDataController.Instance.Gold;
            Assert.True(stars > 0 && gold > 0);
            Run("click Next", "click Pause", "click Menu");

            NextRun();
            // The first level's button shows the stars earned, and level 2 is unlocked with none.
            Assert.Contains($"Level_btn: [stars_{stars}] 1\n", Screen);
            Assert.Contains("Level_btn: [stars_0] 2\n", Screen);
            Assert.Contains($"Shop: Gold {gold}\n", Screen);
            // The zero-based indices show level 2 as both current and max.
            Assert.Equal((1, 1), (GameDataController.Instance.GetCurrentLevel(), GameDataController.Instance.GetMaxLevel()));
            Screen = next.Run("click 1");
            Assert.Contains($"BestScore: Best score {score}\n", Screen);
        }

        [Fact]
        public void TheFpsOverlay_ShowsTheFrameTimeAndRateOnEveryScene()
        {
            // 16.7 ms is 1000 ms divided by 60 frames.
            Assert.Contains("gui: 16.7 ms (60 fps)\n", Screen);
            Run("click 1", "click Play");
            Assert.Contains("== Transition ==\n", Screen);
            // Splitting on the overlay line gives one more piece than there are overlay lines, so
            // there are three: one per scene shown.
            Assert.Equal(3, Screen.Split("gui: 16.7 ms (60 fps)\n").Length - 1);
        }
    }
}

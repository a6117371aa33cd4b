/*
 * Checks three things: how localised texts are looked up, the in-app purchase flow through the
 * shop, and the rules for saving and merging cloud data. Each test creates its scene objects
 * inside EngineHost.Build and then reaches the controllers through their static Instance
 * properties. Private serialised fields are filled with SetField from RulesTestBase. A purchase
 * fails unless UnityPurchasing.SucceedNextPurchase is called first, so one button tap can be made
 * to fail and the next to succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MatchThree.Behaviours;
using MatchThree.Controllers;
using MatchThree.LocalizedTMProText.Controllers;
using MatchThree.Managers;
using MatchThree.Models;
using MatchThree.UI.Behaviours;
using MatchThree.UI.Controllers;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace MatchThree.Tests
{
    /// <summary>
    /// Localised texts, the in-app shop over the billing stand-in, and the cloud save rules.
    /// </summary>
    public class StoreAndSocialTests : RulesTestBase
    {
        /// <summary>
        /// The persistent objects every purchase and save needs: the player's data and the
        /// product catalogue.
        /// </summary>
        private void Profile()
        {
            // Purchases, saves and merges all read GameDataController.Instance, so this object
            // must exist before any of them run.
            new GameObject("GameDataController").AddComponent<GameDataController>();
            MatchThreeProductSettings settings = new GameObject("MatchThreeProductSettings").AddComponent<MatchThreeProductSettings>();
            // The starter pack's 500 gold and 2 power-ups are the exact numbers the purchase test
            // expects after a paid tap.
            SetField(settings, "products", new[]
            {
                new MatchThreeProductSettings.ProductContents { productId = "starter_pack", price = 1.99f, gold = 500, powerUps = 2 },
                new MatchThreeProductSettings.ProductContents { productId = "booster_pack", price = 4.99f, gold = 1500, powerUps = 5 }
            });
        }

        /// <summary>
        /// An animated object whose clips end with OnAnimationEnd, as the art's clips do.
        /// </summary>
        private static UnityAnimationBehaviour Animated(string name)
        {
            GameObject go = new GameObject(name);
            Animator animator = go.AddComponent<Animator>();
            foreach (string state in new[] { "show", "hide" })
            {
                // Each clip lasts 0.1 s and fires OnAnimationEnd with its state name. That lets
                // the shop's show and hide animations finish inside the test's short RunFor.
                animator.AddClip(state, 0.1f, new AnimationEvent("OnAnimationEnd", state));
            }
            return go.AddComponent<UnityAnimationBehaviour>();
        }

        [Fact]
        public void TextsFollowTheDeviceLanguageAndFallBackToEnglish()
        {
            EngineHost.Build(() =>
            {
                LocalizationDataController controller = new GameObject("Localization").AddComponent<LocalizationDataController>();
                SetField(controller, "file", Resources.Load<TextAsset>("localization"));
            });
            LocalizationDataController texts = LocalizationDataController.Instance;

            // The language is changed after the controller is built, so the lookups depend on the
            // language at the moment of each call. Spanish has its own text, German falls back to
            // the English "Play", and an unknown code returns the code itself.
            EngineHost.SystemLanguage = SystemLanguage.Spanish;
            Assert.Equal("Jugar", texts["play"]);
            EngineHost.SystemLanguage = SystemLanguage.German;
            Assert.Equal("Play", texts["play"]);
            Assert.Equal("no_such_code", texts["no_such_code"]);
        }

        [Fact]
        public void AnEmptyCellFallsBackToTheDefaultLanguage()
        {
            LocaleFileManager locale = new LocaleFileManager(
                new TextAsset("code,English,French\r\nhello,\"Hello, you\",\r\nbye,Bye,Salut\r\n"), SystemLanguage.English);
            locale.ParseFile();

            Assert.Equal("Hello, you", locale.GetString(SystemLanguage.French, "hello"));
            Assert.Equal("Salut", locale.GetString(SystemLanguage.French, "bye"));
        }

        [Fact]
        public void AnUnpaidPurchaseGrantsNothingAndAPaidOneDisablesAdsAndRecordsTheProduct()
        {
            GameObject mask = null;
            IAPButtonBehaviour buy = null;
            EngineHost.Build(() =>
            {
                Profile();
                new GameObject("UnityIAPController").AddComponent<UnityIAPController>();
                InAppShopController shop = new GameObject("InAppShopController").AddComponent<InAppShopController>();
                mask = new GameObject("Mask");
                mask.SetActive(false);
                SetField(shop, "mask", mask);
                // Each of the shop's animated fields gets its own object, named after the field.
                foreach (string field in new[] { "animatedInAppBtn", "animatedBossLevelBtn", "animatedInAppPanel", "starterPackPanel", "whalePackPanel" })
                {
                    SetField(shop, field, Animated(field));
                }
                GameObject button = new GameObject("starter_pack");
                button.AddComponent<Button>();
                button.AddComponent<TextMeshProUGUI>();
                buy = button.AddComponent<IAPButtonBehaviour>();
                buy.code = "starter_pack";
            });
            // One frame lets the new components start before the shop is opened.
            EngineHost.RunFrames(1);
            InAppShopController.Instance.HandleShopBtnClick();
            // Half a second is well past the 0.1 s show clips, so the panel is fully open when the
            // mask is checked.
            EngineHost.RunFor(0.5f);
            Assert.True(mask.activeSelf);
            GameDataController data = GameDataController.Instance;

            // No success was queued, so this tap fails. Nothing is granted, the button stays
            // enabled and the mask is hidden again.
            buy.Button.onClick.Invoke();

            Assert.False(data.AdsDisabled);
            Assert.False(UnityIAPController.Instance.HasProduct("starter_pack"));
            Assert.Equal(0, data.Gold);
            Assert.Equal(0, data.GetPowerUpCount(PowerUp.BOMB));
            Assert.True(buy.Button.enabled);
            Assert.False(mask.activeSelf);

            // Only the next purchase succeeds, so this second tap is the paid one.
            UnityPurchasing.SucceedNextPurchase();
            buy.Button.onClick.Invoke();

            Assert.True(data.AdsDisabled);
            Assert.True(UnityIAPController.Instance.HasProduct("starter_pack"));
            Assert.False(UnityIAPController.Instance.HasProduct("booster_pack"));
            Assert.Equal(500, data.Gold);
            // The count of every PowerUp value, not only BOMB, rises to the pack's powerUps of 2.
            Assert.All((PowerUp[])Enum.GetValues(typeof(PowerUp)), p => Assert.Equal(2, data.GetPowerUpCount(p)));
            // Once the product is owned, the button is disabled, so it cannot be bought twice.
            Assert.False(buy.Button.enabled);
        }

        [Theory]
        [InlineData(false, true, false)]  // logged out
        [InlineData(true, false, false)]  // logged in, the cloud copy not merged yet
        [InlineData(true, true, true)]    // the save goes to PlayFab (whose stand-in refuses it)
        public void SaveDataReachesPlayFabOnlyForASignedInMergedPlayer(bool loggedIn, bool inSync, bool saves)
        {
            // A save is detected by whether any logged output mentions PlayFab.
            StringWriter log = new StringWriter();
            EngineHost.Log = log;
            EngineHost.Build(() =>
            {
                Profile();
                new GameObject("PlayFabController").AddComponent<PlayFabController>();
            });
            if (loggedIn)
            {
                // A non-empty PlayFab ID is what marks the player as signed in.
                GameDataController.Instance.PlayerPlayFabID = "player-1";
            }
            GameDataController.Instance.IsInSync = inSync;

            PlayFabController.Instance.SaveData();

            // Only the row with loggedIn and inSync both true expects the log to mention PlayFab.
            Assert.Equal(saves, log.ToString().Contains("PlayFab"));
        }

        [Fact]
        public void CloudMergeKeepsTheBestOfEachAndAdsOnlyEverGetSwitchedOff()
        {
            EngineHost.Build(Profile);
            GameDataController data = GameDataController.Instance;
            // The cloud copy, saved by another device.
            data.SetMaxLevel(4);
            data.SetCurrentLevel(4);
            data.UpdateLevelData(0, 3, 900);
            data.UpdateLevelData(1, 1, 200);
            data.AquireGold(700);
            data.AquirePowerUp(PowerUp.ROW, 1);
            data.AdsDisabled = true;
            data.EndlessLevelHighscore = 5000;
            Dictionary<string, string> cloud = new Dictionary<string, string>();
            // Snapshots the first set of values as the cloud dictionary that the merge will read.
            data.SyncToDictionary(ref cloud);
            // This device.
            PlayerPrefs.DeleteAll();
            data.SetMaxLevel(2);
            data.SetCurrentLevel(1);
            data.UpdateLevelData(0, 2, 1000);
            data.UpdateLevelData(1, 2, 100);
            data.AquireGold(500);
            data.AquirePowerUp(PowerUp.ROW, 3);
            data.EndlessLevelHighscore = 3000;

            // The merge keeps the larger value of each field. Level 0 gets score max(900, 1000) =
            // 1000 and stars max(3, 2) = 3. Gold is max(700, 500) = 700, not the sum, and ROW is
            // max(1, 3) = 3.
            data.SyncFromDictionary(ref cloud);

            Assert.Equal((4, 4), (data.GetMaxLevel(), data.GetCurrentLevel()));
            Assert.Equal((1000, 3), (data.GetMaxScore(0), data.GetStars(0)));
            Assert.Equal((200, 2), (data.GetMaxScore(1), data.GetStars(1)));
            Assert.Equal(700, data.Gold);
            Assert.Equal(3, data.GetPowerUpCount(PowerUp.ROW));
            Assert.True(data.AdsDisabled);
            Assert.Equal(5000, data.EndlessLevelHighscore);

            // The cloud now says ads are on, yet the local "disabled" flag stays true, because a
            // merge never turns ads back on.
            cloud["ads_toggled"] = "False";
            data.SyncFromDictionary(ref cloud);
            Assert.True(data.AdsDisabled);
        }
    }
}

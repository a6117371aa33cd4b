/*
 * Keeps the player's progress, settings, power-ups and purchases in PlayerPrefs through private
 * static storage classes, and exposes them through one singleton. Flags are stored as ints, 1 for
 * true and 0 for false, and unset keys read as 0 or a stated default. For syncing,
 * SyncToDictionary has each storage add its keys as strings to one dictionary. SyncFromDictionary
 * lets each storage merge a loaded dictionary back, mostly keeping the larger of the local and
 * loaded values so neither side loses progress. After a merge IsInSync is stored as true.
 */
using FS.Controllers;
using FS.Events;
using MatchThree.Events;
using MatchThree.Models;
using MatchThree.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace MatchThree.Controllers
{
    public class GameDataController : AbstractController<GameDataController>
    {
        /// <summary>
        /// Keeps one purchased flag per product, using the product id itself as the PlayerPrefs
        /// key, and syncs the products listed by MatchThreeProductSettings.
        /// </summary>
        private class ProductsStorage
        {
            public static bool HasPurchasedProduct(string productId)
            {
                return GetBool(productId);
            }

            public static void ProductPurchased(string productId)
            {
                SetBool(productId, true);
            }

            private static void SetBool(string key, bool value)
            {
                PlayerPrefs.SetInt(key, value ? 1 : 0);
            }

            private static bool GetBool(string key)
            {
                return (PlayerPrefs.GetInt(key, 0) == 1);
            }

            public static void WriteData(ref Dictionary<string, string> container)
            {
                MatchThreeProductSettings.ProductContents[] products =
                    MatchThreeProductSettings.Instance.GetAllProducts();
                foreach (MatchThreeProductSettings.ProductContents personalProduct in products)
                {
                    // bool.ToString writes "True" or "False", which bool.Parse in ReadData reads
                    // back.
                    container.Add(personalProduct.productId, GetBool(personalProduct.productId).ToString());
                }
            }

            public static void ReadData(ref Dictionary<string, string> container)
            {
                MatchThreeProductSettings.ProductContents[] products =
                    MatchThreeProductSettings.Instance.GetAllProducts();
                foreach (MatchThreeProductSettings.ProductContents personalProduct in products)
                {
                    if (container.ContainsKey(personalProduct.productId))
                    {
                        // Here the loaded flag replaces the local one whichever way it goes,
                        // rather than keeping the larger; ids absent from the dictionary keep
                        // their local value.
                        SetBool(personalProduct.productId, bool.Parse(container[personalProduct.productId]));
                    }
                }
            }
        }

        private class SettingsStorage
        {
            private const string ADS_ENABLED = "ads_toggled";
            private const string SOUND_MUTED = "sound_toggled";
            private const string LOOP_SOUND_MUTED = "loop_sound_toggled";
            private const string BATTERY_SAVER_ENABLED = "bsaver_toggled";

            /// <summary>
            /// The setter applies the frame rate at once, 30 with the saver on and 60 with it off;
            /// reading the flag does not touch the frame rate.
            /// </summary>
            public static bool BatterySaverEnabled
            {
                get
                {
                    return GetBool(BATTERY_SAVER_ENABLED);
                }
                set {
                    if (value)
                    {
                        Application.targetFrameRate = 30;
                    }
                    else
                    {
                        Application.targetFrameRate = 60;
                    }
                    SetBool(BATTERY_SAVER_ENABLED, value);
                }
            }

            public static bool SoundMuted
            {
                get
                {
                    return GetBool(SOUND_MUTED);
                }
                set
                {
                    SetBool(SOUND_MUTED, value);
                }
            }

            public static bool AdsDisabled
            {
                get
                {
                    return GetBool(ADS_ENABLED);
                }
                set
                {
                    SetBool(ADS_ENABLED, value);
                }
            }

            public static bool LoopSoundMuted
            {
                get
                {
                    return GetBool(LOOP_SOUND_MUTED);
                }
                set
                {
                    SetBool(LOOP_SOUND_MUTED, value);
                }
            }

            private static void SetBool(string key, bool value)
            {
                PlayerPrefs.SetInt(key, value ? 1 : 0);
            }

            /// <summary>
            /// Unset keys read as 0, so every flag starts false.
            /// </summary>
            private static bool GetBool(string key)
            {
                return (PlayerPrefs.GetInt(key, 0) == 1);
            }

            /// <summary>
            /// Only the ads flag is synced; the mute flags and battery saver stay device-local.
            /// </summary>
            public static void WriteData(ref Dictionary<string, string> container)
            {
                container.Add(ADS_ENABLED, AdsDisabled.ToString());
            }

            public static void ReadData(ref Dictionary<string, string> container)
            {
                if (!container.ContainsKey(ADS_ENABLED))
                {
                    return;
                }
                // Acts as a logical or: a local true is kept, otherwise the loaded value is taken,
                // so once the flag is true on either side it is true after the merge.
                AdsDisabled = AdsDisabled ? AdsDisabled : bool.Parse(container[ADS_ENABLED]);
            }
        }

        /// <summary>
        /// Keeps one count per power-up, under a key made by formatting the power-up value into
        /// "power_up_{0}".
        /// </summary>
        private class PowerUpStorage
        {
            private const string POWER_UP_ID = "power_up_{0}";

            public static bool HasPowerUp(PowerUp powerUp)
            {
                return (GetPowerUpCount(powerUp) > 0);
            }

            public static int GetPowerUpCount(PowerUp powerUp)
            {
                return PlayerPrefs.GetInt(string.Format(POWER_UP_ID, powerUp), 0);
            }

            public static void SetPowerUpCount(PowerUp powerUp, int howMany)
            {
                PlayerPrefs.SetInt(string.Format(POWER_UP_ID, powerUp), howMany);
            }

            public static void AquirePowerUp(PowerUp powerUp, int howMany = 1)
            {
                // A missing key counts as 0, so a first acquisition of 1 stores 1.
                int existing = GetPowerUpCount(powerUp);
                existing += howMany;
                SetPowerUpCount(powerUp, existing);
            }

            public static void UsePowerUp(PowerUp powerUp)
            {
                int existing = GetPowerUpCount(powerUp);
                existing--;
                SetPowerUpCount(powerUp, existing);
            }

            /// <summary>
            /// Only these four power-ups are written, and ReadData merges the same four.
            /// </summary>
            public static void WriteData(ref Dictionary<string, string> container)
            {
                container.Add(string.Format(POWER_UP_ID, PowerUp.COLUMN), GetPowerUpCount(PowerUp.COLUMN).ToString());
                container.Add(string.Format(POWER_UP_ID, PowerUp.ROW), GetPowerUpCount(PowerUp.ROW).ToString());
                container.Add(string.Format(POWER_UP_ID, PowerUp.BOMB), GetPowerUpCount(PowerUp.BOMB).ToString());
                container.Add(string.Format(POWER_UP_ID, PowerUp.TYPE), GetPowerUpCount(PowerUp.TYPE).ToString());
            }

            public static void ReadData(ref Dictionary<string, string> container)
            {
                ReplaceValue(PowerUp.COLUMN, ref container);
                ReplaceValue(PowerUp.ROW, ref container);
                ReplaceValue(PowerUp.BOMB, ref container);
                ReplaceValue(PowerUp.TYPE, ref container);
            }

            private static void ReplaceValue(PowerUp powerUp, ref Dictionary<string, string> container)
            {
                string key = string.Format(POWER_UP_ID, powerUp);
                if (container.ContainsKey(key))
                {
                    int loadedPowerUp = int.Parse(container[key]);
                    int localPowerUp = GetPowerUpCount(powerUp);
                    // Only raises the count: local 2 and loaded 5 store 5, while local 5 and
                    // loaded 2 keep 5.
                    if (localPowerUp < loadedPowerUp)
                    {
                        SetPowerUpCount(powerUp, loadedPowerUp);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the gold balance and the PlayFab id, which reads as "unknown" until one is stored.
        /// </summary>
        private class PlayerStorage
        {
            private const string PLAYER_PLAYFAB_ID = "player_playfab_id";
            private const string PLAYER_GOLD = "player_gold";
            private const string UNKNOWN = "unknown";

            public static int Gold
            {
                get
                {
                    return PlayerPrefs.GetInt(PLAYER_GOLD, 0);
                }
                set
                {
                    PlayerPrefs.SetInt(PLAYER_GOLD, value);
                }
            }

            public static bool HasUserId
            {
                get
                {
                    // False until a PlayFab id is stored; an id spelled exactly "unknown" also
                    // reads as none.
                    return (!UNKNOWN.Equals(PlayFabId));
                }
            }

            public static string PlayFabId
            {
                get
                {
                    return PlayerPrefs.GetString(PLAYER_PLAYFAB_ID, UNKNOWN);
                }
                set
                {
                    PlayerPrefs.SetString(PLAYER_PLAYFAB_ID, value);
                }
            }

            public static void WriteData(ref Dictionary<string, string> container)
            {
                // Only gold is synced; the PlayFab id stays on the device.
                container.Add(PLAYER_GOLD, Gold.ToString());
            }

            public static void ReadData(ref Dictionary<string, string> container)
            {
                // An empty dictionary leaves local gold unchanged; a non-empty one must contain
                // the gold key, or the indexer below throws KeyNotFoundException.
                if (container.Count == 0)
                {
                    return;
                }

                int loadedGold = int.Parse(container[PLAYER_GOLD]);
                // Keeps the larger balance: local 120 and loaded 300 give 300.
                if (Gold < loadedGold)
                {
                    Gold = loadedGold;
                }
            }
        }

        /// <summary>
        /// Keeps per-level stars and best scores under keys formatted with the level id, plus the
        /// current level, the highest level reached and a boss kill day. The endless mode's best
        /// score shares the score key pattern under ENDLESS_LEVEL_ID, so its key is
        /// "level_-7_max_score".
        /// </summary>
        private class LevelStorage
        {
            private const int ENDLESS_LEVEL_ID = -7;
            private const string LEVEL_STARS = "level_{0}_stars";
            private const string LEVEL_MAX_SCORE = "level_{0}_max_score";
            private const string CURRENT_LEVEL = "current_level";
            private const string MAX_LEVEL = "max_level";
            private const string BOSS_KILL_DAY = "boss_kill_day";

            public static void SetBossKillDay(int killDay)
            {
                PlayerPrefs.SetInt(BOSS_KILL_DAY, killDay);
            }

            public static int GetBossKillDay()
            {
                // Reads -1 when no day has been stored.
                return PlayerPrefs.GetInt(BOSS_KILL_DAY, -1);
            }

            public static void SetStarsCollected(int levelId, int stars)
            {
                PlayerPrefs.SetInt(string.Format(LEVEL_STARS, levelId), stars);
            }

            public static int GetStarsCollected(int levelId)
            {
                return PlayerPrefs.GetInt(string.Format(LEVEL_STARS, levelId), 0);
            }

            public static void SetMaxScore(int levelId, int newScore)
            {
                PlayerPrefs.SetInt(string.Format(LEVEL_MAX_SCORE, levelId), newScore);
            }

            public static void SetEndlessHighscore(int highscore)
            {
                SetMaxScore(ENDLESS_LEVEL_ID, highscore);
            }

            public static int GetEndlessHighscore()
            {
                return GetMaxScore(ENDLESS_LEVEL_ID);
            }

            public static int GetMaxScore(int levelId)
            {
                return PlayerPrefs.GetInt(string.Format(LEVEL_MAX_SCORE, levelId), 0);
            }

            public static void SetCurrentLevel(int levelId)
            {
                PlayerPrefs.SetInt(CURRENT_LEVEL, levelId);
            }

            public static int GetCurrentLevel()
            {
                return PlayerPrefs.GetInt(CURRENT_LEVEL, 0);
            }

            public static void SetMaxLevel(int levelId)
            {
                PlayerPrefs.SetInt(MAX_LEVEL, levelId);
            }

            public static int GetMaxLevel()
            {
                return PlayerPrefs.GetInt(MAX_LEVEL, 0);
            }

            public static void ReadData(ref Dictionary<string, string> container)
            {
                // An empty dictionary leaves all level data local; a non-empty one must hold the
                // MAX_LEVEL, CURRENT_LEVEL and endless score keys, which are indexed without a
                // check.
                if (container.Count == 0)
                {
                    return;
                }

                int loadedMaxLevelId = int.Parse(container[MAX_LEVEL]);
                int loadedCurrentLevel = int.Parse(container[CURRENT_LEVEL]);

                int localMaxLevelId = GetMaxLevel();
                int localCurrentLevel = GetCurrentLevel();

                // The highest and current level merge by maximum independently: local max 3 and
                // loaded 5 give 5, while local current 4 and loaded 2 keep 4.
                if (localMaxLevelId < loadedMaxLevelId)
                {
                    SetMaxLevel(loadedMaxLevelId);
                }

                if (localCurrentLevel < loadedCurrentLevel)
                {
                    SetCurrentLevel(loadedCurrentLevel);
                }

                // Walks ids 0 through the loaded max level, the same range WriteData covers, and
                // keeps the higher score for each; a missing key returns from ReadData at once.
                for (int i = 0; i < loadedMaxLevelId + 1; i++)
                {
                    string key = string.Format(LEVEL_MAX_SCORE, i);
                    if (!container.ContainsKey(key))
                    {
                        return;
                    }
                    int loadedScore = int.Parse(container[key]);
                    int localScore = GetMaxScore(i);
                    if (localScore < loadedScore)
                    {
                        SetMaxScore(i, loadedScore);
                    }
                }
                // The endless score merges by maximum, like the level scores.
                SetMaxScore(ENDLESS_LEVEL_ID, Math.Max(GetEndlessHighscore(), int.Parse(container[string.Format(LEVEL_MAX_SCORE, ENDLESS_LEVEL_ID)])));

                // Stars merge the same way, keeping the higher count for each level.
                for (int i = 0; i < loadedMaxLevelId + 1; i++)
                {
                    string key = string.Format(LEVEL_STARS, i);
                    if (!container.ContainsKey(key))
                    {
                        return;
                    }
                    int loadedStars = int.Parse(container[key]);
                    int localStars = GetStarsCollected(i);
                    if (localStars < loadedStars)
                    {
                        SetStarsCollected(i, loadedStars);
                    }
                }
            }

            /// <summary>
            /// For max level 2 this adds MAX_LEVEL and CURRENT_LEVEL, then scores and stars for
            /// levels 0, 1 and 2, then the endless score.
            /// </summary>
            public static void WriteData(ref Dictionary<string, string> container)
            {
                int maxLevel = GetMaxLevel();
                container.Add(MAX_LEVEL, maxLevel.ToString());
                container.Add(CURRENT_LEVEL, GetCurrentLevel().ToString());

                for (int i = 0; i < maxLevel + 1; i++)
                {
                    container.Add(string.Format(LEVEL_MAX_SCORE, i), GetMaxScore(i).ToString());
                }
                for (int i = 0; i < maxLevel + 1; i++)
                {
                    container.Add(string.Format(LEVEL_STARS, i), GetStarsCollected(i).ToString());
                }
                container.Add(string.Format(LEVEL_MAX_SCORE, ENDLESS_LEVEL_ID), GetEndlessHighscore().ToString());
            }
        }

        public bool IsInSync
        {
            get
            {
                return (PlayerPrefs.GetInt("is_in_sync", 0) == 1);
            }
            set
            {
                PlayerPrefs.SetInt("is_in_sync", value ? 1 : 0);
            }
        }

        public bool HasUserId
        {
            get
            {
                return PlayerStorage.HasUserId;
            }
        }

        /// <summary>
        /// A non-empty dictionary must hold the level and gold keys, which those storages read
        /// without a check; the power-up, settings and product storages skip keys that are absent.
        /// </summary>
        public void SyncFromDictionary(ref Dictionary<string, string> syncDict)
        {
            LevelStorage.ReadData(ref syncDict);
            PlayerStorage.ReadData(ref syncDict);
            PowerUpStorage.ReadData(ref syncDict);
            SettingsStorage.ReadData(ref syncDict);
            ProductsStorage.ReadData(ref syncDict);

            // The flag turns true even when the dictionary was empty and nothing was merged.
            if (!IsInSync)
            {
                IsInSync = true;
            }
        }

        /// <summary>
        /// Every storage writes with Add, so syncDict must not already hold any of their keys, or
        /// Add throws ArgumentException.
        /// </summary>
        public void SyncToDictionary(ref Dictionary<string, string> syncDict)
        {
            LevelStorage.WriteData(ref syncDict);
            PlayerStorage.WriteData(ref syncDict);
            PowerUpStorage.WriteData(ref syncDict);
            SettingsStorage.WriteData(ref syncDict);
            ProductsStorage.WriteData(ref syncDict);
        }

        public bool HasPowerUp(PowerUp powerUp)
        {
            return PowerUpStorage.HasPowerUp(powerUp);
        }

        public int GetPowerUpCount(PowerUp powerUp)
        {
            return PowerUpStorage.GetPowerUpCount(powerUp);
        }

        public void AquireGold(int amt)
        {
            // No bounds are checked, so a negative amount lowers the balance.
            PlayerStorage.Gold += amt;
        }

        public bool AdsDisabled { get { return SettingsStorage.AdsDisabled; } set { SettingsStorage.AdsDisabled = value; } }

        public void UsePowerUp(PowerUp powerUp)
        {
            PowerUpStorage.UsePowerUp(powerUp);
        }

        public void AquirePowerUp(PowerUp powerUp, int howMany = 1)
        {
            PowerUpStorage.AquirePowerUp(powerUp, howMany);
        }

        public void ToggleSound()
        {
            SettingsStorage.SoundMuted = !SettingsStorage.SoundMuted;
        }

        public void ToggleLoopSound()
        {
            SettingsStorage.LoopSoundMuted = !SettingsStorage.LoopSoundMuted;
        }

        public bool IsSoundMuted
        {
            get
            {
                return SettingsStorage.SoundMuted;
            }
        }

        public int BossKillDay
        {
            get
            {
                return LevelStorage.GetBossKillDay();
            }
            set
            {
                LevelStorage.SetBossKillDay(value);
            }
        }

        public bool IsLoopMuted
        {
            get
            {
                return SettingsStorage.LoopSoundMuted;
            }
        }

        public bool IsInBatterySave
        {
            get
            {
                return SettingsStorage.BatterySaverEnabled;
            }
        }

        public void ToggleBatterySaver()
        {
            SettingsStorage.BatterySaverEnabled = !SettingsStorage.BatterySaverEnabled;
        }

        public int EndlessLevelHighscore
        {
            get
            {
                return LevelStorage.GetEndlessHighscore();
            }
            set
            {
                LevelStorage.SetEndlessHighscore(value);
            }
        }

        public int Gold
        {
            get
            {
                return PlayerStorage.Gold;
            }
        }

        public string PlayerPlayFabID
        {
            get
            {
                return PlayerStorage.PlayFabId;
            }
            set
            {
                PlayerStorage.PlayFabId = value;
            }
        }

        public void ProductPurchased(string productId)
        {
            ProductsStorage.ProductPurchased(productId);
        }

        public bool HasPurchasedProduct(string productId)
        {
            return ProductsStorage.HasPurchasedProduct(productId);
        }

        /// <summary>
        /// Keeps the best value of each field independently: stored 2 stars and 1500, followed by a
        /// run with 3 stars and 1200, leaves 3 stars and 1500.
        /// </summary>
        public void UpdateLevelData(int levelId, int starsCollected, int maxScore)
        {
            if (starsCollected > LevelStorage.GetStarsCollected(levelId))
            {
                LevelStorage.SetStarsCollected(levelId, starsCollected);
            }

            if (maxScore > LevelStorage.GetMaxScore(levelId))
            {
                LevelStorage.SetMaxScore(levelId, maxScore);
            }
        }

        public void SetCurrentLevel(int level)
        {
            LevelStorage.SetCurrentLevel(level);
        }

        public int GetCurrentLevel()
        {
            return LevelStorage.GetCurrentLevel();
        }

        public int GetStars(int levelId)
        {
            return LevelStorage.GetStarsCollected(levelId);
        }

        public int GetMaxScore(int levelId)
        {
            return LevelStorage.GetMaxScore(levelId);
        }

        public int GetMaxLevel()
        {
            return LevelStorage.GetMaxLevel();
        }

        public void SetMaxLevel(int value)
        {
            LevelStorage.SetMaxLevel(value);
        }
    }
}

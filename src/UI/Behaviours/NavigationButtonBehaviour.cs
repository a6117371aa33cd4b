/*
 * Collects button handlers that forward UI clicks to the game's singleton controllers for login,
 * pausing, scene changes, ads, audio and store pages. Several handlers show a main interstitial
 * before loading a scene.
 */
using FS.Behaviours;
using UnityEngine;

using MatchThree.Controllers;
using FS.Controllers;

using MatchThree.Ads.Controllers;

namespace MatchThree.UI.Behaviours {
	public class NavigationButtonBehaviour : AbstractMonoBehaviour {

		/// <summary>
		/// A logged-in user gets the logout panel instead of a second login.
		/// </summary>
		public void LoginWithFB() {
			if (FacebookController.Instance.IsLoggedIn) {
				FacebookPanelController.Instance.SetLogoutPanelActive(true);
			} else
				FacebookController.Instance.LogIn();
		}

		public void LogoutWithFB() {
			FacebookController.Instance.LogOut();
		}

        /// <summary>
        /// Pausing sets the level's pause flag and stops game audio; UnPause reverses both.
        /// </summary>
        public void OnPause() {
			LevelController.Instance.IsPaused = true;
			AudioController.Instance.StopGameAudio();
		}

		public void UnPause()
		{
			LevelController.Instance.IsPaused = false;
			AudioController.Instance.ResumeGameAudio();
		}

		/// <summary>
		/// The level is advanced before the main scene load is requested.
		/// </summary>
		public void OnNextLevel() {

			AdvanceLevel();

			AdsController.Instance.ShowInGameInterstitial(AdsController.AdPlacement.MAIN_INTERSTITIAL);

            SceneController.Instance.LoadMainScene();
		}

		public void LoadStandardLevel()
		{
			SceneController.Instance.LoadMainScene();
		}

		/// <summary>
		/// Endless mode unlocks at a max level of 10: a max of 9 opens the locked panel and loads
		/// nothing, while 10 loads the endless scene.
		/// </summary>
		public void LoadEndlessLevel() {
			if (GameDataController.Instance.GetMaxLevel() < 10) {
				UIScenePanelsController.Instance.EndlessLockedPanelSetActive(true);
				return;
			}

			SceneController.Instance.LoadEndlessScene();
		}

		public void LoadBossLevel()
		{
			SceneController.Instance.LoadBossScene();
		}

		public void LevelCompletePanelSetActive(bool active) {
			LevelController.Instance.SetLevelCompletedPanelActive(active);
		}

		public void OnRestart() {

			AdsController.Instance.ShowInGameInterstitial(AdsController.AdPlacement.MAIN_INTERSTITIAL);

			SceneController.Instance.Restart();
		}

		public void RewardVideoClick()
		{
			AdsController.Instance.ShowVideo(AdsController.AdPlacement.REWARD_VIDEO);
			LevelController.Instance.SetRewardPanelActive(false);
		}

		public void TapToPlay() {
			AudioController.Instance.StartLoop();
		}

        public void AdvanceLevel() {
            int currentLevel = GameDataController.Instance.GetCurrentLevel();
            // Stores current plus one, e.g. level 4 becomes 5; the last level of the table stays.
            if (currentLevel + 1 < LevelDataController.Instance.MaxLevels)
                GameDataController.Instance.SetCurrentLevel(currentLevel += 1);
        }

		/// <summary>
		/// Data is saved through PlayFabController only after the UI scene load is requested.
		/// </summary>
		public void OnQuit() {

			AdsController.Instance.ShowInGameInterstitial(AdsController.AdPlacement.MAIN_INTERSTITIAL);
			
			SceneController.Instance.LoadUIScene();

			PlayFabController.Instance.SaveData();
		}

		void OnApplicationPause(bool pauseStatus) {
		}

        public void PlaySpecificSound(AudioClip clip) {
            AudioController.Instance.PlayAudioClip(clip);
        }

        public void PlaySound() {
            AudioController.Instance.PlayBtnSound();
        }

		/// <summary>
		/// Both store handlers open a fixed store page through Application.OpenURL.
		/// </summary>
		public void RateUs() {
			Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.matchgame");
		}
		public void MoreApps() {
			Application.OpenURL ("https://play.google.com/store/apps/dev?id=0000000000000000000");
		}
	}
}

/*
 * Runs every scene change behind a grey fade and keeps itself alive across loads so its coroutines
 * survive. isLoading gates all load requests: it is set while the object pool preloads on Awake
 * and while a LoadScene coroutine runs, and any request made meanwhile is dropped. A load cleans
 * up the current level, passes through a transition scene, loads the target with activation held
 * until the pool is ready, then restores ads, input and audio and unpauses the level. Each level
 * load also stores its kind under the "type" key in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using FS.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using MatchThree.Ads.Controllers;
using MatchThree.UI;

namespace MatchThree.Controllers
{
    public class SceneController : AbstractController<SceneController>
    {
        private bool isLoading = false;
        [SerializeField] private float fadeTime = 0.5f;
        [SerializeField] private string uiSceneName = "UI";
        /// <summary>
        /// With these defaults the main and endless scene names are the same, so LoadMainScene and
        /// LoadEndlessScene differ only in the stored type.
        /// </summary>
        [SerializeField] private string mainSceneName = "EndlessScene";
        [SerializeField] private string endlessSceneName = "EndlessScene";
        [SerializeField] private string bossSceneName = "BossScene";
        [SerializeField] private string transitionSceneName = "Transition";
        private bool shouldServe = true;
        public string UI_SCENE { get { return uiSceneName; } }
        public string MAIN_SCENE { get { return mainSceneName; } }

        protected override void Awake()
        {
            base.Awake();
            isLoading = true;
            StartCoroutine(PreloadObjects());

            DontDestroyOnLoad(this);
        }

        IEnumerator PreloadObjects()
        {
            // Workaround a bug that shows the UI without fading
            FadeController.Instance.FadeScreen(int.MaxValue, Color.grey, 1.0f);
            FadeController.Instance.FadeIn();

            ObjectPool.Instance.PreloadObjects();

            while (ObjectPool.Instance.IsLoading)
            {
                yield return null;
            }

            FadeController.Instance.FadeOut();
            isLoading = false;
        }

        public void LoadUIScene()
        {
            if (!isLoading)
            {
                isLoading = true;
                // The UI load stores no type, so the last level type stays in PlayerPrefs.
                StartCoroutine(LoadScene(uiSceneName, 3.0f));
            }
        }

        public void LoadMainScene()
        {
            if (!isLoading)
            {
                isLoading = true;
                PlayerPrefs.SetString("type", "default");
                StartCoroutine(LoadScene(mainSceneName, 3.0f));
            }
        }

        public void LoadEndlessScene()
        {
            if (!isLoading)
            {
                isLoading = true;
                PlayerPrefs.SetString("type", "endless");
                StartCoroutine(LoadScene(endlessSceneName, 3.0f));
            }
        }

        public void LoadBossScene()
        {
            if (!isLoading)
            {
                isLoading = true;
                PlayerPrefs.SetString("type", "boss");
                StartCoroutine(LoadScene(bossSceneName, 3.0f));
            }
        }

        IEnumerator LoadScene(string name, float delay = 0.0f)
        {
            if(LevelController.Instance != null)
            {
                LevelController.Instance.CleanUp();
            }

            FadeController.Instance.FadeScreen(delay, Color.grey, 1.0f);
            FadeController.Instance.FadeIn();

            yield return new WaitForSeconds(fadeTime);

            // Force a stop of other objects in the scene
            AsyncOperation loadTransition = SceneManager.LoadSceneAsync(transitionSceneName);

            // The transition scene is fully loaded before the target load starts, so the old
            // scene's objects are gone first.
            while (!loadTransition.isDone)
            {
                yield return null;
            }

            FadeController.Instance.FadeOut();

			AsyncOperation loadScene = SceneManager.LoadSceneAsync(name);
            // While activation is held, Unity stops the load's progress at 0.9, which is why the
            // wait below checks for 0.9 rather than isDone.
            loadScene.allowSceneActivation = false;

			while (loadScene.progress < 0.9f || ObjectPool.Instance.IsLoading)
			{
				yield return null;
			}

            // Time after the AsyncLoad is completed but before the transition
            yield return new WaitForSeconds(delay);

            // The second fade-in covers the screen before the held scene is activated.
            FadeController.Instance.FadeIn();
            yield return new WaitForSeconds(fadeTime);

            loadScene.allowSceneActivation = true;
            while (!loadScene.isDone)
            {
                yield return null;
            }

            // Make sure ads start serving
            var controller = AdsController.Instance;
            if (!controller.IsServingAds && shouldServe)
            {
                controller.StartServing();
            }

            // After it has started serving, makes sure the banner
            // is shown at levels and hidden elsewhere
            if (controller.IsServingAds)
            {
                // With ads disabled the banner is left as it was; otherwise it is shown only on
                // the endless, boss and main scenes and hidden on all others.
                if(!GameDataController.Instance.AdsDisabled)
                {
                    if (name.Equals(endlessSceneName) || name.Equals(bossSceneName) || name.Equals(mainSceneName))
                    {
                        controller.ToggleBanner(true);
                    }
                    else
                    {
                        controller.ToggleBanner(false);
                    }
                }
            }
            InputController.Instance.IgnoreInput = false;

            FadeController.Instance.FadeOut();

            AudioController.Instance.ResumeGameAudio();
            AudioController.Instance.LoopMusicIfEnabled();

            if (LevelController.Instance != null)
            {
                LevelController.Instance.IsPaused = false;
            }

            // Cleared only at the very end, so new requests are ignored until input, audio and the
            // unpause are all restored.
            isLoading = false;
        }

        public void Restart()
        {
            if (!isLoading)
            {
                isLoading = true;
                // Reloads the active scene by name and leaves the stored type as it was.
                StartCoroutine(LoadScene(SceneManager.GetActiveScene().name, 3.0f));
            }
        }

    }

}

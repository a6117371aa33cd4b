/*
 * Drives the pause menu's sound, music-loop and battery-saver toggles: each public handler flips a
 * flag in GameDataController, then brings dependent systems and the toggle sprites in line with
 * the new value. OnEnable repaints both sprites from the stored flags each time the panel is
 * shown, so they match changes made elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using MatchThree.Controllers;
using FS.Controllers;

namespace MatchThree.Behaviours {
    public class PausePanelBehaviour : MonoBehaviour {
        [SerializeField]
        private Image noteSoundToggle;
        [SerializeField]
        private Sprite soundOn;
        [SerializeField]
        private Sprite soundOff;

        [SerializeField]
        private Image loopSoundToggle;
        [SerializeField]
        private Sprite loopSoundOn;
        [SerializeField]
        private Sprite loopSoundOff; 

        [SerializeField]
        private UnityAnimationBehaviour magnitola;

        public void Mute()
        {
            GameDataController.Instance.ToggleSound();
            UpdateSoundBtnImage();
        }

        /// <summary>
        /// The flag is toggled first so LoopMusicIfEnabled, the sprite and the magnitola animator
        /// all see the new state; the animator runs only while the loop is unmuted, and a missing
        /// magnitola is skipped.
        /// </summary>
        public void MuteLoop()
        {
            GameDataController.Instance.ToggleLoopSound();
            AudioController.Instance.LoopMusicIfEnabled();
            UpdateLoopSoundBtnImage();

            if (magnitola != null)
            {
                magnitola.EnableAnimator(!GameDataController.Instance.IsLoopMuted);
            }
        }

        void UpdateSoundBtnImage()
        {
            var isMuteSound = GameDataController.Instance.IsSoundMuted;

            noteSoundToggle.sprite = isMuteSound ? soundOff : soundOn;
        }

        void UpdateLoopSoundBtnImage()
        {
            var isMuteLoop = GameDataController.Instance.IsLoopMuted;

            loopSoundToggle.sprite = isMuteLoop ? loopSoundOff : loopSoundOn;
        }



        void OnEnable()
        {
            UpdateSoundBtnImage();
            UpdateLoopSoundBtnImage();
        }

        /// <summary>
        /// Tick time and screen scale are refreshed only after the toggle, in that order.
        /// </summary>
        public void SaveBattery() {
            GameDataController.Instance.ToggleBatterySaver();
            ThreadController.Instance.UpdateTickTime();
            ScreenController.Instance.UpdateScale();
        }
    }
}

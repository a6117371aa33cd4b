using FS.Controllers;
using MatchThree.Managers;
using UnityEngine;

namespace MatchThree.Controllers
{
    /// <summary>
    /// Plays the game's sounds: in-game effects that pause with the game, interface sounds, and
    /// the main theme loop. Effects follow the sound mute flag and the loop its own flag.
    /// </summary>
    public class AudioController : AbstractController<AudioController>
    {
        [SerializeField] private AudioSource gameSource;
        [SerializeField] private AudioSource uiSource;
        [SerializeField] private AudioSource loopSource;

        [SerializeField] private AudioClip[] notes;
        [SerializeField] private AudioClip iceBreak;
        [SerializeField] private AudioClip axisPowerUp;
        [SerializeField] private AudioClip bombPowerUp;
        [SerializeField] private AudioClip typePowerUp;
        [SerializeField] private AudioClip levelWon;
        [SerializeField] private AudioClip levelFailed;
        [SerializeField] private AudioClip buttonClick;
        [SerializeField] private AudioClip purchaseSuccess;

        /// <summary>
        /// Power-up sounds are rate-limited, since one blast can start many trails at once.
        /// </summary>
        [SerializeField] private float powerUpSoundCooldown = 0.1f;

        private AudioManager audioManager = new AudioManager();

        protected override void Awake()
        {
            base.Awake();
            // SceneController uses it after every load, and the theme keeps playing across them.
            DontDestroyOnLoad(this);
        }

        private void PlayEffect(AudioSource source, AudioClip clip, float cooldown = 0)
        {
            if (GameDataController.Instance.IsSoundMuted)
            {
                return;
            }
            audioManager.PlayAudio(source, clip, cooldown);
        }

        public void PlayRandomNote()
        {
            PlayEffect(gameSource, notes[Random.Range(0, notes.Length)]);
        }

        public void PlayIceBreak()
        {
            PlayEffect(gameSource, iceBreak);
        }

        public void PlayAxisPowerUpSound()
        {
            PlayEffect(gameSource, axisPowerUp, powerUpSoundCooldown);
        }

        public void PlayBombPowerUpSound()
        {
            PlayEffect(gameSource, bombPowerUp, powerUpSoundCooldown);
        }

        public void PlayRandomTypeSound()
        {
            PlayEffect(gameSource, typePowerUp, powerUpSoundCooldown);
        }

        public void PlayBossAudioClip(AudioClip clip)
        {
            PlayEffect(gameSource, clip);
        }

        public void PlayAudioClip(AudioClip clip)
        {
            PlayEffect(uiSource, clip);
        }

        public void PlayBtnSound()
        {
            PlayEffect(uiSource, buttonClick);
        }

        public void PlayPurchaseSuccess()
        {
            PlayEffect(uiSource, purchaseSuccess);
        }

        public void PlayLevelFinished(bool success)
        {
            PlayEffect(uiSource, success ? levelWon : levelFailed);
        }

        /// <summary>
        /// Silences the in-game effects while paused or on an end panel.
        /// </summary>
        public void StopGameAudio()
        {
            gameSource.Stop();
            gameSource.mute = true;
        }

        /// <summary>
        /// SceneController resumes after every load, when level-load times restart, so the
        /// cooldowns are cleared here too.
        /// </summary>
        public void ResumeGameAudio()
        {
            gameSource.mute = false;
            audioManager.Reset();
        }

        public void MuteMainTheme(bool mute)
        {
            loopSource.mute = mute;
        }

        public void StartLoop()
        {
            if (GameDataController.Instance.IsLoopMuted || loopSource.isPlaying)
            {
                return;
            }
            loopSource.loop = true;
            loopSource.Play();
        }

        /// <summary>
        /// Starts or stops the theme after the loop flag changed or a scene loaded, lifting a mute
        /// left by an end panel.
        /// </summary>
        public void LoopMusicIfEnabled()
        {
            if (GameDataController.Instance.IsLoopMuted)
            {
                loopSource.Stop();
                return;
            }
            loopSource.mute = false;
            StartLoop();
        }
    }
}

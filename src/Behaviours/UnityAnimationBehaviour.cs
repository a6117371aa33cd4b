/*
 * Wraps an Animator so animations start by trigger name and report back by name. SetAnimation
 * fires the trigger and records it as current. OnAnimationEnd runs the listeners for that name
 * and, with autoSleep, disables the Animator once the current animation ends. While battery saving
 * is on, playback is skipped but the end is still reported, so listeners fire.
 */
using System;
using System.Collections.Generic;
using FS.Behaviours;
using FS.Controllers;
using MatchThree.Controllers;
using UnityEngine;

namespace MatchThree.Behaviours {
    public class UnityAnimationBehaviour : AbstractMonoBehaviour {
		protected Animator animator;
		private bool isPlaying;
		private Dictionary<string, Action> animationCompletedListeners = new Dictionary<string, Action>();
        private Dictionary<string, Action> animationEventListeners = new Dictionary<string, Action>();
		private Dictionary<string, ParticleSystem> attachedParticleSystems = new Dictionary<string, ParticleSystem>();
		private string current = String.Empty;
		[SerializeField]
		private bool autoSleep = true;

		public bool ShouldPlayAnimations {
			get {
				return !GameDataController.Instance.IsInBatterySave;
			}
		}


		public Animator Animator {
			get {
				if(animator.IsNull())
					animator = GetComponent<Animator> ();
				return animator;
			}
		}
		public void Reset() {
			Animator.Rebind ();
		}

		/// <summary>
		/// The first call for a name searches the scene with GameObject.Find and caches what it
		/// finds; later calls play the cached system. A name that isn't found does nothing.
		/// </summary>
		public void StartParticleSystem(string particleSystemName) {
			if (attachedParticleSystems.ContainsKey (particleSystemName))
				attachedParticleSystems [particleSystemName].Play ();
			else {
				GameObject go =GameObject.Find (particleSystemName);
				if (go.IsNotNull ()) {
					ParticleSystem ps = go.GetComponent<ParticleSystem> ();
					attachedParticleSystems.Add (particleSystemName,ps);
					ps.Play ();
				}
			}
		}

		/// <summary>
		/// A null callback is ignored; a second callback for the same name is combined with the
		/// first, so both run on each end.
		/// </summary>
		public void AddAnimationCompleteListener(string animationName, Action callback) {
			if (callback.IsNotNull ()) {
				if (animationCompletedListeners.ContainsKey (animationName))
					animationCompletedListeners [animationName] += callback;
				else
					animationCompletedListeners.Add (animationName, callback);
			}
		}

        /// <summary>
        /// Clearing current means an end reported for an earlier animation no longer matches, so it
        /// won't put the Animator to sleep.
        /// </summary>
        public void EnableAnimator(bool enabled) {
            Animator.enabled = enabled;
			current = String.Empty;
        }

		public void SetAnimation(string animationName, string waitForAnimation=null, Action callback=null) {
			// With battery saving on, the Animator is disabled and OnAnimationEnd runs
			// synchronously, so completion listeners fire as if the animation had finished.
			if (!ShouldPlayAnimations) {
                if (Animator.enabled) {
                    EnableAnimator(false);
                }
				OnAnimationEnd (animationName);
				return;
			}
			// EnableAnimator clears current, so it must run before the new name is recorded below.
			if (!Animator.enabled) {
				EnableAnimator(true);
			}

			isPlaying = true;
			current = animationName;
			Animator.SetTrigger (animationName);
		}



		public void OnAnimationEnd(string name) {
            
            if (animationCompletedListeners.ContainsKey(name)) {
                animationCompletedListeners[name].Invoke();
            }

			// The animator sleeps only when the ended animation is the current one, so a stale end
			// leaves a newer animation running; without autoSleep only the current name is cleared.
			if (name.Equals(current)) {
				current = String.Empty;
				if (autoSleep) {
					EnableAnimator(false);
				}
			}

            
			isPlaying = false;
		}

		/// <summary>
		/// Returns true if current animation being played is one of the given params
		/// </summary>
		public bool IsPlayingAnimations(string[] animations=null) {
			// Comparing lengths first skips the string comparison for names that can't match; with
			// no list, reports whether an animation was started and not yet ended.
			if (animations.IsNotNull ()) {
				for (var i = 0; i < animations.Length; i++) {
					if (current.Length == animations [i].Length && current.Equals (animations [i]))
						return true;
				}
				return false;
			}
			return isPlaying;
		}
	}
}

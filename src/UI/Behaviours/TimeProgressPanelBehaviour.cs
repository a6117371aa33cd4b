/*
 * Timed progress panel. InitUI builds a TimedProgressManager whose callback marks the panel dirty.
 * UpdateUI drains the timeLeft bar; when time runs out on an unfinished level, it raises
 * OnProgressComplete and completes the manager.
 */
using System;
using MatchThree.Managers;
using MatchThree.Models;
using UnityEngine;
using UnityEngine.UI;
using MatchThree.Controllers;
using FS.Controllers;

namespace MatchThree.UI.Behaviours {
	public class TimeProgressPanelBehaviour : ProgressPanelBehaviour {
		[SerializeField]
		private Image timeLeft;

		public override void InitUI(LevelData data) {
			levelProgressManager = new TimedProgressManager(
				data.AmtTillEndCondition,
				() => { isDirty = true; }
			);
		}

		public override void Destroy() {
			levelProgressManager.Complete();
		}

		public override void Refund(float howMany) {
			levelProgressManager.Refund(howMany);
		}

		protected override void UpdateUI() {
			// Progress is read on a 0 to 100 scale: 25 leaves the bar 0.75 full.
			timeLeft.fillAmount = 1 - levelProgressManager.Progress / 100;

			if (RemainingProgress <= 0 && !LevelController.Instance.IsComplete) {
				if (OnProgressComplete != null ) {
					OnProgressComplete.Invoke();
				}
				Destroy ();
			}
		}
	}
}

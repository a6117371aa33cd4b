/*
 * Base for level progress panels: subclasses create levelProgressManager in InitUI, and the shared
 * properties read and write it. Once Repaint or a subclass sets isDirty, Update calls the subclass
 * UpdateUI.
 */
using MatchThree.Managers;
using MatchThree.Models;
using UnityEngine;
using FS.Controllers;
using MatchThree.Controllers;
namespace MatchThree.UI.Behaviours {
	public abstract class ProgressPanelBehaviour : MonoBehaviour {
		public delegate void ProgressComplete();
		public ProgressComplete OnProgressComplete;
		protected bool isDirty;
		[SerializeField]
		private int powerUpRatio;
		protected LevelProgressManager levelProgressManager;
		public abstract void InitUI(LevelData data);
		public abstract void Destroy();
		public abstract void Refund(float howMany);
		public float RemainingProgress {
			get {
				return levelProgressManager.Remaining();
			}
		}
		public float CurrentProgress {
			get {
				return levelProgressManager.CurrentProgress;
			}
			set {
				levelProgressManager.CurrentProgress = (value);
			}
		}
		/// <summary>
		/// Remaining progress divided by powerUpRatio, rounded up: 25 remaining at a ratio of 10
		/// gives 2.5, so 3.
		/// </summary>
		public int RemainingProgressToPowerUpCount {
			get {
				return Mathf.CeilToInt(levelProgressManager.Remaining() / powerUpRatio);
			}
		}
		public void Repaint() {
			isDirty = true;
		}
		protected abstract void UpdateUI();
		/// <summary>
		/// UpdateUI runs every frame while isDirty is set, because nothing here clears it.
		/// </summary>
		private void Update() {
			if (isDirty) {
				UpdateUI();
			}
		}
	}
}

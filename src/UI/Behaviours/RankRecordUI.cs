/*
 * Displays one leaderboard row of rank, name and high score, with a distinct background for the
 * local player.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace MatchThree.UI.Behaviours {
	public class RankRecordUI : MonoBehaviour {

		[SerializeField]
		private TextMeshProUGUI 
		rank, 
		username, 
		highscore;

		[SerializeField]
		private Image background;

		[SerializeField]
		private Sprite playerBG;
		[SerializeField]
		private Sprite othersBG;

		private bool isInitialized;

		public bool IsInitialized {
			get {
				return isInitialized;
			}
		}

		public void SetUserRecord(int rank, string username, int highscore) {
			this.rank.text = rank.ToString ();
			this.username.text = username;
			this.highscore.text = highscore.ToString ();

			// Only the exact, case-sensitive name You gets the player background.
			background.sprite = username.Equals ("You") ? playerBG : othersBG;

			// Set on the first fill and never cleared, so callers can tell a row that has been
			// populated.
			isInitialized = true;
		}
	}
}

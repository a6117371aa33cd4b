/*
 * Shows and tracks a score quest. InitUI takes the first quest and displays the absolute score to
 * reach. A ScoreUpdated handler credits the quest with the score gained since the last update and
 * fires the completion events once it completes. Destroy, also run from OnDestroy, unsubscribes
 * that handler.
 */
using FS.Events;
using MatchThree.Controllers;
using MatchThree.Events;
using MatchThree.Models;
using TMPro;
using UnityEngine;
namespace MatchThree.UI.Behaviours {
	public class PointsQuestPanelBehaviour : QuestPanelBehaviour {
		[SerializeField]
		private TextMeshProUGUI pointsText;
		private QuantityQuest currentQuest;
		private ScoreController.OnScoreUpdated onScoreGained;
		private int lastUpdatedScore;
		public override void Destroy() {
			currentQuest = null;
			ScoreController.Instance.ScoreUpdated -= onScoreGained;
		}
		private void OnDestroy() {
			Destroy ();
		}
		private void Start() {
			onScoreGained = () => {
				if (currentQuest.IsNull() || currentQuest.IsComplete ())
					return;
				int score = ScoreController.Instance.Score;
				// Credits only the difference: last seen 1200 and now 1500 gives 300. The handler
				// returns early once the quest is complete, so the events fire once.
				currentQuest.Aquire(score - lastUpdatedScore);
				lastUpdatedScore = score;
				if (currentQuest.IsComplete()) {
					EventManager.FireEvent(new QuestCompletedEvent(currentQuest));
					EventManager.FireEvent(new QuestsCompletedEvent(null));
				}
			};
			ScoreController.Instance.ScoreUpdated += onScoreGained;
		}
		public override void InitUI(System.Collections.Generic.List<Quest> quests) {
			base.InitUI (quests);
			// Only the first quest of the list is used.
			currentQuest = quests [0] as ScoreQuest;
			// Shows the target as an absolute score: the quest amount plus the score already held,
			// from which the quest counts.
			float qty = currentQuest.HowMany;
			if (ScoreController.Instance.IsNotNull()) {
				lastUpdatedScore = ScoreController.Instance.Score;
				qty += lastUpdatedScore;
			}
			pointsText.text = qty.ToString();
		}
		public override bool CanHandleQuest(Quest q) {
			return q is ScoreQuest;
		}
	}
}

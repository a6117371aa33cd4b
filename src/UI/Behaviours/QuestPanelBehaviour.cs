/*
 * Base for quest panels: InitUI stores the quest list that CurrentQuests exposes, and
 * CanHandleQuest lets a caller pick the subclass suited to a quest type.
 */
using System.Collections.Generic;
using MatchThree.Managers;
using MatchThree.Models;
using UnityEngine;
namespace MatchThree.UI.Behaviours {
	public abstract class QuestPanelBehaviour : MonoBehaviour {
		protected List<Quest> quests;
		public List<Quest> CurrentQuests {
			get {
				return quests;
			}
		}
		public virtual void InitUI(List<Quest> quests) {
			this.quests = quests;
		}

		public abstract void Destroy();
		public abstract bool CanHandleQuest(Quest q);
	}
}

/*
 * Shows the level's quests on one of several quest panels and answers reward and completion
 * questions about them. Initialize notifies OnInitialize subscribers, resets the quests of the
 * panel already in use, then shows the panel that can handle the first new quest and hides the
 * others. Quests, GetTypeToCollect and AreQuestsCompleted read the active panel's current quests,
 * so a non-empty Initialize has to run first.
 */
using System.Collections.Generic;
using FS.Controllers;
using MatchThree.UI.Behaviours;
using MatchThree.Models;
using UnityEngine;

namespace MatchThree.Controllers
{
    public class QuestsController : AbstractController<QuestsController>
    {
        public delegate void OnInit(List<Quest> quests);

        [SerializeField] private QuestPanelBehaviour[] questPanels = default;
        private QuestPanelBehaviour activePanel;

        public OnInit OnInitialize;

        public QuestPanelBehaviour QuestPanel { get { return activePanel; } }
        public List<Quest> Quests { get { return activePanel.CurrentQuests; } }

        public int CollectReward()
        {
            // Only the first quest's reward is returned, even when several quests are shown.
            return activePanel.CurrentQuests[0].Reward;
        }

        /// <summary>
        /// Returns the type of the first TypeQuest not yet complete, or null when there is none.
        /// </summary>
        public string GetTypeToCollect()
        {
            foreach(Quest q in Quests)
            {
                if(q is TypeQuest && !q.IsComplete())
                {
                    return (q as TypeQuest).Type;
                }
            }

            return null;
        }

        public void Initialize(List<Quest> quests)
        {
            // Subscribers get the new list before the old quests are reset and before any panel
            // changes.
            if(OnInitialize != null)
            {
                OnInitialize(quests);
            }

            UnloadExistingQuests();

            // An empty list returns after the reset, leaving the previous panel selected and
            // visible.
            if(quests.Count == 0)
            {
                return;
            }

            // Every panel is hidden, and if several can handle the first quest, the last one in
            // the array wins.
            foreach(var panel in questPanels)
            {
                panel.gameObject.SetActive(false);

                if(panel.CanHandleQuest(quests[0]))
                {
                    activePanel = panel;
                }
            }

            activePanel.gameObject.SetActive(true);
            activePanel.InitUI(quests);
        }

        private void UnloadExistingQuests()
        {
            if(activePanel == null || activePanel.CurrentQuests == null)
            {
                return;
            }

            foreach (Quest quest in activePanel.CurrentQuests)
            {
                quest.Reset();
            }
        }

        public bool AreQuestsCompleted()
        {
            // An empty quest list counts as completed.
            foreach(var quest in Quests)
            {
                if(!quest.IsComplete())
                {
                    return false;
                }
            }
            return true;
        }

        public void AddQuests(List<Quest> quests)
        {
            // Goes through Initialize, so the given quests replace the current ones rather than
            // joining them.
            Initialize(quests);
        }

        public void CleanUp()
        {
            UnloadExistingQuests();
            foreach(var panel in questPanels)
            {
                if(panel != null)
                {
                    panel.gameObject.SetActive(false);
                    panel.Destroy();
                }
            }
        }
    }
}

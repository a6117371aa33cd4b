/*
 * Shows progress on a single cell-type quest as a fill bar tinted in the quest type's color.
 * InitUI stores the quests through the base class, empties the bar and colors it. The handler
 * subscribed in Start then reads the first quest, counts each matched cell of its type, refreshes
 * the bar and raises completion events. InitUI therefore has to run before matched-cell events
 * arrive, and Destroy drops the subscription.
 */
using MatchThree.Board.Events;
using MatchThree.Models;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FS.Events;
using MatchThree.Util;
using FS.Controllers;
using MatchThree.Events;
using MatchThree.Grid.Events;

namespace MatchThree.UI.Behaviours
{
    /// <summary>
    /// The behaviour for the Cell type quest.
    /// </summary>
    public class CellTypeQuestFillPanelBehaviour : QuestPanelBehaviour
    {
        [SerializeField]
        private Image questProgressFillImage;

        [SerializeField]
        private Image questProgressFillBGImage;

        /// <summary>
        /// The action for the cell match event.
        /// </summary>
        private Action<CellMatchedEvent> onCellMatch;

        public override void Destroy()
        {
            EventManager.Unsubscribe(onCellMatch);
        }

        /// <summary>
        /// On start, setup the action and subscribe.
        /// </summary>
        private void Start()
        {
            if(onCellMatch == null)
            {
                onCellMatch = evnt =>
                {
                    // Only the first quest in the list is tracked; any further quests passed to
                    // InitUI are ignored here.
                    TypeQuest q = quests[0] as TypeQuest;

                    // Once the quest is complete, later matches change nothing, so the completion
                    // events below are not raised again.
                    if(q.IsComplete())
                    {
                        return;
                    }

                    if (evnt.MatchedCell.Type.Equals(q.Type))
                    {
                        q.Aquire(1);
                        // Fill fraction of acquired over required; with 3 of 12 the bar reads
                        // 0.25.
                        questProgressFillImage.fillAmount = q.Aquired / q.HowMany;

                        if (q.IsComplete())
                        {
                            EventManager.FireEvent(new QuestCompletedEvent(q));
                            // Both events fire in the same step; the all-quests event carries null
                            // rather than the quest list.
                            EventManager.FireEvent(new QuestsCompletedEvent(null));
                        }
                    }
                };

                EventManager.Subscribe(onCellMatch);
            }
        }

        public override void InitUI(List<Quest> quests)
        {
            base.InitUI(quests);

            TypeQuest theQuest = quests[0] as TypeQuest;
            questProgressFillImage.fillAmount = 0;

            Color color = ColorConfig.Instance.GetTypeColor(theQuest.Type);
            questProgressFillImage.color = color;
            questProgressFillBGImage.color = color;
        }

        public override bool CanHandleQuest(Quest q)
        {
            return q is TypeQuest;
        }
    }
}

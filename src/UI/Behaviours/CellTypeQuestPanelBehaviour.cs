using MatchThree.Board.Events;
using MatchThree.Controllers;
using MatchThree.Events;
using MatchThree.Grid.Models;
using MatchThree.Models;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FS.Events;

namespace MatchThree.UI.Behaviours
{
    /// <summary>
    /// The behaviour for the Cell type quest.
    /// </summary>
    public class CellTypeQuestPanelBehaviour : QuestPanelBehaviour
    {
        [Serializable]
        public struct QuestTypeUI
        {
            public TextMeshProUGUI toGo;
            public GameObject gameObject;

        }

        /// <summary>
        /// The UI elements representing the quest, which will be populated
        /// in runtime.
        /// </summary>
        [SerializeField]
        private QuestTypeUI[] questsUI;

        /// <summary>
        /// The action for the cells match event.
        /// </summary>
        private Action<CellsMatchedEvent> onCellsMatch;

        /// <summary>
        /// The action for the special cell matched event.
        /// </summary>
        private Action<SpecialCellMatchedEvent> onSpecialCellMatch;

        /// <summary>
        /// Keeping a coherent map of quest types to quests, for performance. Case is ignored so
        /// the quest type "Frozen" meets the cell type "frozen".
        /// </summary>
        private Dictionary<string, Quest> typeToQuestMap = new Dictionary<string, Quest>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Keeping a coherent map of quest types to UIs, for performance.
        /// </summary>
        private Dictionary<string, QuestTypeUI> typeToUIMap = new Dictionary<string, QuestTypeUI>();

        /// <summary>
        /// On start, setup the cells match action and subscribe.
        /// </summary>
        private void Start()
        {
            onSpecialCellMatch = evnt =>
            {
                if (typeToQuestMap.ContainsKey(evnt.MatchedCell.Type))
                {
                    Quest q = typeToQuestMap[evnt.MatchedCell.Type];

                    if (q.IsComplete())
                    {
                        return;
                    }

                    q.Aquire(1);
                    UpdateUI();

                    if (q.IsComplete())
                    {
                        EventManager.FireEvent(new QuestCompletedEvent(q));
                    }

                    // Checked after every acquisition, so the all-complete event can fire again on
                    // later matches.
                    if(AreAllQuestsComplete())
                    {
                        EventManager.FireEvent(new QuestsCompletedEvent(quests));
                    }
                }
            };

            onCellsMatch = evnt =>
            {
                foreach (Cell c in evnt.MatchInfo.Matches)
                {
                    if (typeToQuestMap.ContainsKey(c.Type))
                    {
                        Quest q = typeToQuestMap[c.Type];

                        if (q.IsComplete())
                        {
                            continue;
                        }

                        q.Aquire(1);
                        UpdateUI();

                        if (q.IsComplete())
                        {
                            EventManager.FireEvent(new QuestCompletedEvent(q));
                        }

                        // Inside the per-cell loop, so one large match may fire this event several
                        // times once everything is done.
                        if (AreAllQuestsComplete())
                        {
                            EventManager.FireEvent(new QuestsCompletedEvent(quests));
                        }
                    }
                }
            };

            // Subscribed every time Start runs, without a null guard.
            EventManager.Subscribe(onCellsMatch);
            EventManager.Subscribe(onSpecialCellMatch);
        }

        /// <summary>
        /// Checks if all the currently active <see cref="Quest"/>s are complete.
        /// </summary>
        /// <returns></returns>
        public bool AreAllQuestsComplete()
        {
            foreach (Quest q in quests)
            {
                if (!q.IsComplete())
                {
                    return false;
                }
            }

            return true;
        }

        public override void InitUI(List<Quest> quests)
        {
            // More quests than UI slots leaves the panel untouched, including the base state.
            if (quests.Count > questsUI.Length)
            {
                Debug.Log("Cannot create quest UI! Too many quests!");
                return;
            }

            base.InitUI(quests);

            // Maps are cleared so a re-initialised panel does not throw on duplicate type keys.
            typeToUIMap.Clear();
            typeToQuestMap.Clear();

            //disable all UI representations
            foreach (QuestTypeUI uiRecord in questsUI)
            {
                uiRecord.gameObject.SetActive(false);
            }

            for(int i=0; i<quests.Count; i++)
            {
                // Every quest is treated as a TypeQuest; two quests with the same Type make Add
                // throw.
                TypeQuest theQuest = quests[i] as TypeQuest;

                questsUI[i].gameObject.SetActive(true);
                // The icon comes from the sprite pool keyed by quest type.
                questsUI[i].gameObject.GetComponent<Image>().sprite = SpritePool.Instance.GetSprite(theQuest.Type);
                questsUI[i].toGo.text = theQuest.ItemsLeft.ToString();

                typeToUIMap.Add(theQuest.Type, questsUI[i]);
                typeToQuestMap.Add(theQuest.Type, theQuest);
            }
        }

        public void UpdateUI()
        {
            for(int i=0; i<quests.Count; i++) 
            {
                TypeQuest theQuest = quests[i] as TypeQuest;
                var toGo = theQuest.ItemsLeft;

                if (toGo > 0)
                {
                    typeToUIMap[theQuest.Type].toGo.text = toGo.ToString();
                }
                else
                {
                    // A finished quest hides its slot instead of showing zero.
                    typeToUIMap[theQuest.Type].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The quests were completed, unsubscribe.
        /// </summary>
        public override void Destroy()
        {
            EventManager.Unsubscribe(onCellsMatch);
            EventManager.Unsubscribe(onSpecialCellMatch);
        }

        public override bool CanHandleQuest(Quest q)
        {
            return q is CellTypeQuest || q is CellSpecialTypeQuest || q is DeliveryQuest;
        }
    }
}

/*
 * Event holding one Quest reference, set in the constructor and exposed read-only through Quest.
 */
using FS.Events;
using UnityEngine;
using MatchThree.Models;

namespace MatchThree.Events
{
    public class QuestCompletedEvent: Event
    {
        private Quest quest;

        public QuestCompletedEvent(Quest quest){
            this.quest = quest;
        }

        public Quest Quest{
            get{ return quest; }
        }
    }
}

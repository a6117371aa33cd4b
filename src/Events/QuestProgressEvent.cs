using FS.Events;
using UnityEngine;
using MatchThree.Models;

namespace MatchThree.Events
{
    public class QuestProgressEvent: Event
    {
        private Quest quest;

        public QuestProgressEvent(Quest quest){
            this.quest = quest;
        }

        /// <summary>
        /// Despite its name this returns the quest itself, not a flag.
        /// </summary>
        public Quest IsComplete{
            get{ return quest; }
        }
    }
}

/*
 * Carries one Quest reference, assigned at construction and readable only through the Quest
 * property.
 */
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

        public Quest Quest{
            get{ return quest; }
        }
    }
}

/*
 * Event carrying a List of Quest. The reference is stored as passed, so readers of Quests get that
 * same list.
 */
using FS.Events;
using UnityEngine;
using System.Collections.Generic;
using MatchThree.Models;

namespace MatchThree.Events
{
    public class QuestsCompletedEvent: Event
    {
        private List<Quest> quests;

        public QuestsCompletedEvent(List<Quest> quests){
            this.quests = quests;
        }

        public List<Quest> Quests{
            get{ return quests; }
        }
    }
}

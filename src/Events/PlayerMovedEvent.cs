/*
 * Data-less event whose empty constructor sets no state.
 */
using FS.Events;
using UnityEngine;

namespace MatchThree.Events
{
    public class PlayerMovedEvent : Event
    {
        public PlayerMovedEvent()
        {
        }
    }
}

/*
 * Data-less event; its explicit empty constructor sets nothing.
 */
using FS.Events;
using UnityEngine;

namespace MatchThree.Events
{
    public class CellsSwappedEvent : Event
    {
        public CellsSwappedEvent()
        {
        }
    }
}

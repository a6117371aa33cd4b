/*
 * Event with no data; listeners respond to its type alone.
 */
using FS.Events;
using UnityEngine;

namespace MatchThree.Events
{
    public class LevelCompleteEvent : Event
    {
    }
}

/*
 * Event with no data; subscribers react to its type alone.
 */
using UnityEngine;
using FS.Events;

namespace MatchThree.Events
{
    public class BossHitEvent: Event
    {
    }
}

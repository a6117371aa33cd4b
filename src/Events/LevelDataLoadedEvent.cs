/*
 * Marker event without fields; only its type carries meaning.
 */
using FS.Events;

namespace MatchThree.Events
{
    public class LevelDataLoadedEvent : Event
    {
    }
}

/*
 * Event describing a swipe: a Direction plus start and end positions as Vector2, all fixed at
 * construction. The direction is stored as given, not derived from the two points, so the sender
 * must keep them consistent.
 */
using MatchThree.Models;
using FS.Events;
using UnityEngine;

namespace MatchThree.UI.Events
{
    public class ScreenSwipeEvent : Event
    {
        private Direction direction;
        private Vector2 startPosition;
        private Vector2 endPosition;

        public ScreenSwipeEvent(Direction direction, Vector2 startPosition, Vector2 endPosition)
        {
            this.direction = direction;
            this.startPosition = startPosition;
            this.endPosition = endPosition;
        }

        public Direction SwipeDirection{
            get{ return direction; }
        }

        public Vector2 StartPosition{
          get{ return startPosition;}
        }

        public Vector2 EndPosition{
          get{ return endPosition; }
        }
    }
}

/*
 * Event carrying one PowerUp reference, set in the constructor and exposed read-only through the
 * PowerUp property.
 */
using FS.Events;
using MatchThree.Models;

namespace MatchThree.UI.Events
{
    public class PowerUpUsedEvent : Event
    {
        private PowerUp powerUp;

        public PowerUpUsedEvent(PowerUp powerUp)
        {
            this.powerUp = powerUp;
        }

        public PowerUp PowerUp{
            get{ return powerUp; }
        }
    }
}

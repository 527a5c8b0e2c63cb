namespace _Core
{
    /// <summary>
    /// Health, injury, infection and how much an entity draws the zombies' attention.
    /// </summary>
    public class AwarenessComponent
    {
        /// <summary>
        /// An entity starts at full health and able to be infected.
        /// </summary>
        public AwarenessComponent(int hitPoints)
        {
            MaxHitPoints = hitPoints;
            HitPoints = hitPoints;
            CanBeInfected = true;
        }

        public int MaxHitPoints { get; private set; }
        public int HitPoints { get; set; }
        public bool HasBeenInjured { get; set; }
        public bool IsAware { get; set; }
        public int AttractingAwarenessTime { get; set; }
        public string PortraitTextureName { get; set; }
        public bool IsInfected { get; set; }
        public bool CanBeInfected { get; set; }

        /// <summary>Milliseconds until an infected entity turns; below zero when no change is due.</summary>
        public int TimeUntilChangeIntoZombie { get; set; } = -1;

        /// <summary>Milliseconds a fallen ally can still be revived; 0 while he is not down.</summary>
        public int TimeUntilDeath { get; set; }

        public bool IsInjured()
        {
            // Any loss below the starting maximum counts; HasBeenInjured is a separate flag and is
            // not touched here.
            return HitPoints < MaxHitPoints;
        }
    }
}

using System;

namespace _Core
{
    /// <summary>
    /// An entity's health, infection and awareness state.
    /// </summary>
    public class AwarenessComponent
    {
        public bool HasBeenInjured
        {
            get { throw new NotImplementedException("AwarenessComponent.HasBeenInjured"); }
            set { throw new NotImplementedException("AwarenessComponent.HasBeenInjured"); }
        }

        public bool IsAware
        {
            set { throw new NotImplementedException("AwarenessComponent.IsAware"); }
        }

        public int AttractingAwarenessTime
        {
            set { throw new NotImplementedException("AwarenessComponent.AttractingAwarenessTime"); }
        }

        public string PortaitTextureName
        {
            set { throw new NotImplementedException("AwarenessComponent.PortaitTextureName"); }
        }

        public bool IsInfected
        {
            get { throw new NotImplementedException("AwarenessComponent.IsInfected"); }
            set { throw new NotImplementedException("AwarenessComponent.IsInfected"); }
        }

        public int TimeUntilChangeIntoZombie
        {
            set { throw new NotImplementedException("AwarenessComponent.TimeUntilChangeIntoZombie"); }
        }

        public int HitPoints
        {
            get { throw new NotImplementedException("AwarenessComponent.HitPoints"); }
            set { throw new NotImplementedException("AwarenessComponent.HitPoints"); }
        }

        public bool CanBeInfected
        {
            set { throw new NotImplementedException("AwarenessComponent.CanBeInfected"); }
        }

        public bool IsInjured()
        {
            throw new NotImplementedException("AwarenessComponent.IsInjured");
        }
    }
}

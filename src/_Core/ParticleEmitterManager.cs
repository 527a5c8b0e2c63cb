using System;

namespace _Core
{
    /// <summary>
    /// Emitters that create particles repeatedly through a handler.
    /// </summary>
    public class ParticleEmitterManager
    {
        public void Add(EventHandler createParticle, EventArgs args, int minIntervalMs, int maxIntervalMs, int count)
        {
            throw new NotImplementedException("ParticleEmitterManager.Add");
        }
    }
}

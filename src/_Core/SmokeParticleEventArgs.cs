/*
 * Bundles a smoke particle's position, fade time, life time and start and end scales as EventArgs,
 * the argument type ParticleEmitterManager passes to a handler. The constructor sets every field
 * and the fields remain public.
 */
using System;
using Microsoft.Xna.Framework;

namespace _Core
{
    /// <summary>
    /// Where and how a smoke particle is created.
    /// </summary>
    public class SmokeParticleEventArgs : EventArgs
    {
        public Vector2 position;
        public int fadeTime;
        public int lifeTime;
        public float startScale;
        public float endScale;

        public SmokeParticleEventArgs(Vector2 position, int fadeTime, int lifeTime, float startScale, float endScale)
        {
            this.position = position;
            this.fadeTime = fadeTime;
            this.lifeTime = lifeTime;
            this.startScale = startScale;
            this.endScale = endScale;
        }
    }
}

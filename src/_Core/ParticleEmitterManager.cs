/*
 * Keeps emitters, each holding a handler, its args, a random-interval timer and a remaining count.
 * Every Update fires each emitter whose timer elapses, by calling its handler with the manager as
 * sender. A finite emitter is removed once its count runs out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace _Core
{
    /// <summary>
    /// Emitters that call their particle-making handler at random intervals, a number of times or (-1) forever.
    /// </summary>
    public class ParticleEmitterManager
    {
        class Emitter
        {
            public EventHandler create;
            public EventArgs args;
            public TimerRandom timer;
            public int remaining;
        }

        List<Emitter> emitters = new List<Emitter>();

        public void Add(EventHandler createParticle, EventArgs args, int minIntervalMs, int maxIntervalMs, int count)
        {
            Emitter emitter = new Emitter();
            emitter.create = createParticle;
            emitter.args = args;
            emitter.timer = new TimerRandom(minIntervalMs, maxIntervalMs);
            emitter.remaining = count;
            emitters.Add(emitter);
        }

        public void Update(GameTime gameTime)
        {
            // Iterates a copy so emitters can be removed mid-loop, and a handler that adds one
            // does not break the loop; the new one first runs on the next Update.
            foreach (Emitter emitter in emitters.ToArray())
            {
                if (emitter.timer.Update(gameTime))
                {
                    emitter.create(this, emitter.args);
                    // Count 3 fires three times and is then removed. A count of -1 or 0 never
                    // passes the first test, so that emitter stays forever.
                    if (emitter.remaining > 0 && --emitter.remaining == 0)
                    {
                        emitters.Remove(emitter);
                    }
                }
            }
        }
    }
}

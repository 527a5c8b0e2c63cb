using Microsoft.Xna.Framework;

namespace _Core
{
    /// <summary>
    /// A repeating timer whose interval is a new random value in [min, max] ms each time.
    /// </summary>
    public class TimerRandom
    {
        int minMs;
        int maxMs;
        double intervalMs;
        double elapsedMs;

        public TimerRandom(int minMs, int maxMs)
        {
            Set(minMs, maxMs);
        }

        /// <summary>
        /// Changes the range and starts a new interval.
        /// </summary>
        public void Set(int minMs, int maxMs)
        {
            this.minMs = minMs;
            this.maxMs = maxMs;
            Rearm();
        }

        /// <summary>
        /// True once each time the current interval has passed; then a new interval starts.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            elapsedMs += gameTime.ElapsedGameTime.TotalMilliseconds;
            if (elapsedMs >= intervalMs)
            {
                Rearm();
                return true;
            }
            return false;
        }

        void Rearm()
        {
            elapsedMs = 0;
            intervalMs = GameBase.ptr.Rand.GetInt(minMs, maxMs + 1);
        }
    }
}

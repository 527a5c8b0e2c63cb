using System;
using Microsoft.Xna.Framework;

namespace _Core
{
    /// <summary>
    /// An on-screen countdown panel; constructing it shows it.
    /// </summary>
    public class UICountdown
    {
        public UICountdown(string textureName, Vector2 screenPosition, int durationMs)
        {
            throw new NotImplementedException("UICountdown.UICountdown");
        }

        public void Update(GameTime gameTime)
        {
            throw new NotImplementedException("UICountdown.Update");
        }

        public bool Finished()
        {
            throw new NotImplementedException("UICountdown.Finished");
        }

        public void Close(int fadeMs)
        {
            throw new NotImplementedException("UICountdown.Close");
        }
    }
}

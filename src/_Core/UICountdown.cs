/*
 * Puts a panel sprite and a red centred time text on the Hud layer as soon as it is constructed.
 * Update counts down while game logic may run and refreshes the text; the owner polls Finished and
 * calls Close to fade both entities out.
 */
using System;
using Microsoft.Xna.Framework;

namespace _Core
{
    /// <summary>
    /// A countdown shown on the HUD from the moment it is made.
    /// </summary>
    public class UICountdown
    {
        Entity panel;
        Entity text;
        int remaining;

        public UICountdown(string textureName, Vector2 screenPosition, int durationMs)
        {
            remaining = durationMs;
            panel = EntityFactory.CreateSprite("countdown", textureName, screenPosition, 0f);
            panel.FadeIn();
            text = EntityFactory.CreateText("countdown_text", FontType.HUDMedium, screenPosition + new Vector2(100, 30), TimeText(), Color.Red, Vector2.Zero, TextProperties.Centered);
            text.FadeIn();
            GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.Hud].Add(panel);
            GameBase.ptr.EntityManagerContainer[(int)UiManager.ZOrder.Hud].Add(text);
        }

        string TimeText()
        {
            // Rounds up to whole seconds, so 1500 ms shows 0:02 and 61000 ms shows 1:01; only 0
            // shows 0:00.
            int seconds = (remaining + 999) / 1000;
            return string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
        }

        public void Update(GameTime gameTime)
        {
            if (GameBase.ptr.CanUpdateGameLogic())
            {
                // Clamped at zero, so Finished stays true once it is reached.
                remaining = Math.Max(0, remaining - (int)gameTime.ElapsedGameTime.TotalMilliseconds);
            }
            text.SetText(TimeText());
        }

        public bool Finished()
        {
            return remaining <= 0;
        }

        public void Close(int fadeMs)
        {
            panel.FadeAndDie(fadeMs);
            text.FadeAndDie(fadeMs);
        }
    }
}

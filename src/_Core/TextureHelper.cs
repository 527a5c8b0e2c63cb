/*
 * Fills new textures with one colour and draws a faint, drifting copy of a texture through a
 * SpriteBatch of its own, made once on first use and kept in a static field.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    public static class TextureHelper
    {
        static SpriteBatch effectSpriteBatch;

        public static Texture2D CreateTexture(GraphicsDevice device, int width, int height, Color color)
        {
            Texture2D texture = new Texture2D(device, width, height);
            Color[] data = new Color[width * height];
            // Every one of the width*height pixels gets the same colour; a 4x2 texture takes an
            // array of 8.
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = color;
            }
            texture.SetData(data);
            return texture;
        }

        /// <summary>
        /// Draws the texture again, faint and slowly swaying, over what is already drawn.
        /// Called between spriteBatch.End() and GameBase.SpriteBatchBegin().
        /// </summary>
        public static void TextureRefractionEffect(Texture2D texture)
        {
            double seconds = Environment.TickCount64 / 1000.0;
            // Each axis swings up to 4 pixels either way; the 0.7 factor makes y move more slowly
            // than x.
            Vector2 offset = new Vector2((float)Math.Sin(seconds) * 4, (float)Math.Cos(seconds * 0.7) * 4);
            if (effectSpriteBatch == null)
            {
                effectSpriteBatch = new SpriteBatch(GameBase.ptr.GraphicsDevice);
            }
            effectSpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            effectSpriteBatch.Draw(texture, offset, Color.White * 0.15f);
            effectSpriteBatch.End();
        }
    }
}

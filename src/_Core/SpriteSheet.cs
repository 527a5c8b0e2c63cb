/*
 * Maps sprite names to source rectangles on one atlas, named by TextureName. SourceRectangle is
 * for names known to be present, and Contains lets a caller check a name first.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// Named rectangles on one atlas texture.
    /// </summary>
    public class SpriteSheet
    {
        public string TextureName;
        public Dictionary<string, Rectangle> Sprites = new Dictionary<string, Rectangle>();

        /// <summary>
        /// Not serialized; looked up by name in the game's texture manager on every access.
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D Texture
        {
            get { return GameBase.ptr.TextureManager.Get(TextureName); }
        }

        public bool Contains(string spriteName)
        {
            return Sprites.ContainsKey(spriteName);
        }

        public Rectangle SourceRectangle(string spriteName)
        {
            Rectangle rectangle;
            // An unknown name throws instead of yielding an empty rectangle.
            if (!Sprites.TryGetValue(spriteName, out rectangle))
            {
                throw new ArgumentException("Sprite not in sheet: " + spriteName);
            }
            return rectangle;
        }
    }
}

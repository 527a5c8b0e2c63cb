/*
 * Loads sprite fonts from content on first request and caches them by asset name, so Add only
 * warms the cache. The FontType overload maps the type to an asset name through GameBase's
 * GetFontString, so types sharing an asset share one loaded font.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    public class FontManager
    {
        Dictionary<string, SpriteFont> fonts = new Dictionary<string, SpriteFont>();

        public void Add(string assetName)
        {
            Get(assetName);
        }

        public SpriteFont Get(string assetName)
        {
            SpriteFont font;
            if (!fonts.TryGetValue(assetName, out font))
            {
                font = GameBase.ptr.Content.Load<SpriteFont>(assetName);
                fonts[assetName] = font;
            }
            return font;
        }

        public SpriteFont Get(FontType font)
        {
            return Get(GameBase.ptr.GetFontString(font));
        }
    }
}

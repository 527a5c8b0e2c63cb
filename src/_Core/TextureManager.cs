/*
 * Caches textures by asset name: the first Get reads the PNG under the content root beside the
 * executable, and later calls return the cached instance. The sized Get makes a solid placeholder
 * instead when neither the cache nor the file has the asset, and caches it under the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// Textures by asset name, read from the PNG files in the content folder.
    /// </summary>
    public class TextureManager
    {
        Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        string FileName(string assetName)
        {
            // For "hud" this is the content root folder under AppContext.BaseDirectory joined with
            // hud.png.
            return Path.Combine(AppContext.BaseDirectory, GameBase.ptr.Content.RootDirectory, assetName + ".png");
        }

        public void Add(string assetName)
        {
            Get(assetName);
        }

        public Texture2D Get(string assetName)
        {
            Texture2D texture;
            if (!textures.TryGetValue(assetName, out texture))
            {
                // File.OpenRead throws when the file is missing, and nothing is cached then.
                using (FileStream stream = File.OpenRead(FileName(assetName)))
                {
                    texture = Texture2D.FromStream(GameBase.ptr.GraphicsDevice, stream);
                }
                textures[assetName] = texture;
            }
            return texture;
        }

        public Texture2D Get(string assetName, Point size)
        {
            return Get(assetName, size, Color.White);
        }

        /// <summary>
        /// The texture, or a placeholder of that size and colour when the asset doesn't exist.
        /// </summary>
        public Texture2D Get(string assetName, Point size, Color color)
        {
            if (textures.ContainsKey(assetName) || File.Exists(FileName(assetName)))
            {
                return Get(assetName);
            }
            Texture2D texture = TextureHelper.CreateTexture(GameBase.ptr.GraphicsDevice, size.X, size.Y, color);
            // Later Get calls with this name return the placeholder, even the one-argument Get.
            textures[assetName] = texture;
            return texture;
        }
    }
}

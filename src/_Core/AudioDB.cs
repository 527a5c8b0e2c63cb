/*
 * Maps sound names to content asset names. LoadContent loads only the assets whose compiled .xnb
 * exists under the content root beside the application, so missing sounds never appear in Loaded.
 * Validate only checks that every sound names an asset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace _Core
{
    /// <summary>
    /// Sound effects by name, with the asset each one loads from.
    /// </summary>
    public class AudioDB : IDatabase
    {
        public static string key = "AudioDB";

        public Dictionary<string, string> Sounds = new Dictionary<string, string>();

        /// <summary>
        /// Filled at run time by LoadContent and kept out of content serialization.
        /// </summary>
        [ContentSerializerIgnore]
        public Dictionary<string, SoundEffect> Loaded = new Dictionary<string, SoundEffect>();

        public void LoadContent()
        {
            foreach (KeyValuePair<string, string> pair in Sounds)
            {
                string file = Path.Combine(GameBase.ptr.Content.RootDirectory, pair.Value + ".xnb");
                // For example, the asset "sfx/shot" is checked as Content/sfx/shot.xnb under the
                // application's base directory.
                if (File.Exists(Path.Combine(AppContext.BaseDirectory, file)))
                {
                    Loaded[pair.Key] = GameBase.ptr.Content.Load<SoundEffect>(pair.Value);
                }
            }
        }

        public void Validate()
        {
            foreach (KeyValuePair<string, string> pair in Sounds)
            {
                if (string.IsNullOrEmpty(pair.Value))
                {
                    throw new InvalidOperationException("Sound without asset: " + pair.Key);
                }
            }
        }
    }
}

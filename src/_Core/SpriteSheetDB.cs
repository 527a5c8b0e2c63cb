/*
 * Stores sprite sheets by name as a database. Get uses the indexer, so a missing name throws
 * KeyNotFoundException. A lookup by sprite name scans every sheet and returns the first in
 * dictionary order that holds it, or throws. Validate rejects any sheet whose texture name is null
 * or empty.
 */
using System;
using System.Collections.Generic;

namespace _Core
{
    public class SpriteSheetDB : Dictionary<string, SpriteSheet>, IDatabase
    {
        public static string key = "SpriteSheetDB";

        public void Set(string name, SpriteSheet sheet)
        {
            this[name] = sheet;
        }

        public SpriteSheet Get(string name)
        {
            return this[name];
        }

        public SpriteSheet GetSpriteSheetFromTextureName(string spriteName)
        {
            // When two sheets hold the same sprite name, dictionary enumeration order decides
            // which one is returned.
            foreach (SpriteSheet sheet in Values)
            {
                if (sheet.Contains(spriteName))
                {
                    return sheet;
                }
            }
            throw new ArgumentException("No sprite sheet holds " + spriteName);
        }

        public void Validate()
        {
            foreach (KeyValuePair<string, SpriteSheet> pair in this)
            {
                if (string.IsNullOrEmpty(pair.Value.TextureName))
                {
                    throw new InvalidOperationException("Sprite sheet without texture: " + pair.Key);
                }
            }
        }
    }
}

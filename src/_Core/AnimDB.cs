/*
 * A database of named animations, each a list of frame sprite names sharing one FrameTime,
 * registered under key. Validate rejects an animation with no frames and looks up every frame in
 * the sprite sheet database. The sprite sheet database must therefore already be registered in
 * GameBase's Database.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace _Core
{
    /// <summary>
    /// Animations: each name lists the sprite names of its frames.
    /// </summary>
    public class AnimDB : IDatabase
    {
        public static string key = "AnimDB";

        public int FrameTime = 100;
        public Dictionary<string, List<string>> Animations = new Dictionary<string, List<string>>();

        public void Validate()
        {
            // Get throws if SpriteSheetDB was never set.
            SpriteSheetDB sheets = GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB;
            foreach (KeyValuePair<string, List<string>> pair in Animations)
            {
                if (pair.Value.Count == 0)
                {
                    throw new InvalidOperationException("Animation without frames: " + pair.Key);
                }
                foreach (string frame in pair.Value)
                {
                    sheets.GetSpriteSheetFromTextureName(frame);
                }
            }
        }
    }
}

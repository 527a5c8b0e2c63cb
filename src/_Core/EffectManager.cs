using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// Shader effects by asset name. An effect that wasn't built into the content is null.
    /// </summary>
    public class EffectManager
    {
        Dictionary<string, Effect> effects = new Dictionary<string, Effect>();

        public void Add(string assetName)
        {
            Effect effect = null;
            if (File.Exists(Path.Combine(AppContext.BaseDirectory, GameBase.ptr.Content.RootDirectory, assetName + ".xnb")))
            {
                effect = GameBase.ptr.Content.Load<Effect>(assetName);
            }
            effects[assetName] = effect;
        }
    }
}

/*
 * Maps entity kind names to their VariantContainer and is registered in the game database under
 * key; Validate checks that every entry has a kind value.
 */
using System;
using System.Collections.Generic;

namespace _Core
{
    /// <summary>
    /// The entity database (database/EntityDB): one VariantContainer per entity kind.
    /// </summary>
    public class VariantDB : IDatabase
    {
        public static string key = "VariantDB";

        public Dictionary<string, VariantContainer> Variants = new Dictionary<string, VariantContainer>();

        public VariantContainer Get(string key)
        {
            // An unknown key throws KeyNotFoundException from the dictionary.
            return Variants[key];
        }

        public void Validate()
        {
            foreach (KeyValuePair<string, VariantContainer> pair in Variants)
            {
                if (!pair.Value.Values.ContainsKey(VariantCommonNames.kind.ToString()))
                {
                    // Stops at the first entity without kind, naming its key.
                    throw new InvalidOperationException("Entity without kind: " + pair.Key);
                }
            }
        }
    }
}

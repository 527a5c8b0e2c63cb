using System;
using System.Collections.Generic;
using System.Globalization;

namespace _Core
{
    /// <summary>
    /// One entry of the VariantDB: named values of an entity kind.
    /// </summary>
    public class VariantContainer
    {
        public Dictionary<string, string> Values = new Dictionary<string, string>();

        public string GetString(VariantCommonNames key)
        {
            return Values[key.ToString()];
        }

        public float GetFloat(VariantCommonNames key)
        {
            return float.Parse(GetString(key), CultureInfo.InvariantCulture);
        }
    }
}

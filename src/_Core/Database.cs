/*
 * Registry of databases by key string. Set replaces any entry under the same key, and Get throws
 * KeyNotFoundException for a key that was never set.
 */
using System.Collections.Generic;

namespace _Core
{
    /// <summary>
    /// Keyed store of the loaded databases.
    /// </summary>
    public class Database
    {
        Dictionary<string, IDatabase> databases = new Dictionary<string, IDatabase>();

        public void Set(string key, IDatabase db)
        {
            databases[key] = db;
        }

        public IDatabase Get(string key)
        {
            return databases[key];
        }
    }
}

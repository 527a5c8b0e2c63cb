/*
 * Three-state flags kept in a dictionary: unset, set true, or set false. Get is true only for
 * flags set true and IsSetFalse only for flags set false, so an unset flag fails both. AnyTrue and
 * AnySetFalse stop at the first match and return false for an empty array.
 */
using System.Collections.Generic;

namespace _Core
{
    /// <summary>
    /// Behaviour flags. A flag that was never set is neither true nor explicitly false.
    /// </summary>
    public class EntityFlags
    {
        Dictionary<EntityFlag, bool> flags = new Dictionary<EntityFlag, bool>();

        /// <summary>
        /// Setting a flag again overwrites its value; a call without a value sets it true.
        /// </summary>
        public void Set(EntityFlag flag, bool value = true)
        {
            flags[flag] = value;
        }

        public bool Get(EntityFlag flag)
        {
            bool value;
            return flags.TryGetValue(flag, out value) && value;
        }

        public bool IsSetFalse(EntityFlag flag)
        {
            bool value;
            return flags.TryGetValue(flag, out value) && !value;
        }

        public bool AnyTrue(EntityFlag[] list)
        {
            foreach (EntityFlag flag in list)
            {
                if (Get(flag))
                {
                    return true;
                }
            }
            return false;
        }

        public bool AnySetFalse(EntityFlag[] list)
        {
            foreach (EntityFlag flag in list)
            {
                if (IsSetFalse(flag))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

using System.Collections.Generic;

namespace _Core
{
    public class EntityFlags
    {
        HashSet<EntityFlag> flags = new HashSet<EntityFlag>();

        public void Set(EntityFlag flag, bool value = true)
        {
            if (value)
            {
                flags.Add(flag);
            }
            else
            {
                flags.Remove(flag);
            }
        }

        public bool Get(EntityFlag flag)
        {
            return flags.Contains(flag);
        }
    }
}

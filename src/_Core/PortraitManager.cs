using System;

namespace _Core
{
    /// <summary>
    /// The NPC portraits shown on the HUD (talking or escorted NPCs).
    /// </summary>
    public class PortraitManager
    {
        public void Add(Entity e)
        {
            throw new NotImplementedException("PortraitManager.Add");
        }

        public void Remove(Entity e)
        {
            throw new NotImplementedException("PortraitManager.Remove");
        }
    }
}

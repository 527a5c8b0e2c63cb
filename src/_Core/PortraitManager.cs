using System.Collections.Generic;

namespace _Core
{
    /// <summary>
    /// The NPCs whose portraits the HUD shows.
    /// </summary>
    public class PortraitManager
    {
        public List<Entity> Entities = new List<Entity>();

        public void Add(Entity e)
        {
            if (!Entities.Contains(e))
            {
                Entities.Add(e);
            }
        }

        public void Remove(Entity e)
        {
            Entities.Remove(e);
        }
    }
}

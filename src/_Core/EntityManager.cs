/*
 * A list of entities that updates, draws and passes input to its members. Update and HandleInput
 * walk a copy, so entities may add or remove members during the pass. Input stops at the first
 * entity that reports it handled it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// One list (layer or group) of entities.
    /// </summary>
    public class EntityManager : List<Entity>
    {
        public EntityManager()
        {
        }

        /// <summary>
        /// Advances the entities and removes those that are to be deleted.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            foreach (Entity entity in ToArray())
            {
                entity.Update(gameTime);
            }
            // Deleted entities are dropped only after the pass, so an entity marked during it has
            // still finished this update.
            RemoveAll(e => e.State.IsDeleted);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Walks the live list, so changing the list while drawing makes foreach throw
            // InvalidOperationException.
            foreach (Entity entity in this)
            {
                entity.Draw(spriteBatch);
            }
        }

        public bool HandleInput(InputState input)
        {
            foreach (Entity entity in ToArray())
            {
                if (entity.HandleInput(input))
                {
                    return true;
                }
            }
            return false;
        }

        public void FadeAndDie()
        {
            foreach (Entity entity in this)
            {
                entity.FadeAndDie();
            }
        }

        public Entity FromKey(string key)
        {
            // Exact name match, returning the first one in list order, or null when there is none.
            return Find(e => e.Name == key);
        }

        public void FromKey(string key, List<Entity> results)
        {
            results.AddRange(FindAll(e => e.Name == key));
        }

        public bool ContainsKey(string namePart, List<Entity> results)
        {
            // Prefix match that skips null names; e.g. "zombie" matches both "zombie" and
            // "zombie2". Results are appended, not replacing what the caller's list holds.
            List<Entity> found = FindAll(e => e.Name != null && e.Name.StartsWith(namePart));
            results.AddRange(found);
            return found.Count > 0;
        }
    }
}

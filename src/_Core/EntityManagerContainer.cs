/*
 * Holds the fixed set of 28 entity lists and runs update, draw and input over them in index order.
 * Input reaches lists from index 0 upward and stops at the first that handles it, so lower indices
 * get first claim. The indexers take a plain number or either of two enums, whose values are cast
 * straight to indices.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// The numbered entity lists of the game. 5 holds the doors, 6 the enemies, 7 the allies and the player;
    /// the others are the layers of the screens, drawn in index order.
    /// </summary>
    public class EntityManagerContainer : List<EntityManager>
    {
        /// <summary>
        /// Valid indices are 0 to 27; enum values used as indices must stay inside this range.
        /// </summary>
        public const int NumManagers = 28;

        public enum EntityManagerType
        {
            Enemy = 6,
            Ally = 7,
            Screen = 15,
            ScreenHud = 16,
        }

        public enum Type
        {
            Zombies = 6,
            Allies = 7,
        }

        public EntityManagerContainer()
        {
            Init();
        }

        public void Init()
        {
            // Clearing first makes a repeat Init replace everything with 28 empty lists instead of
            // appending 28 more.
            Clear();
            for (int i = 0; i < NumManagers; i++)
            {
                Add(new EntityManager());
            }
        }

        /// <summary>
        /// Hides List's indexer behind a read-only one.
        /// </summary>
        public new EntityManager this[int index]
        {
            get { return base[index]; }
        }

        public EntityManager this[EntityManagerType type]
        {
            get { return this[(int)type]; }
        }

        public EntityManager this[EntityManagerIndex index]
        {
            get { return this[(int)index]; }
        }

        public Entity FromKey(string key)
        {
            // Lists are searched in index order and the first match wins.
            foreach (EntityManager manager in this)
            {
                Entity entity = manager.FromKey(key);
                if (entity != null)
                {
                    return entity;
                }
            }
            return null;
        }

        public void Update(GameTime gameTime)
        {
            foreach (EntityManager manager in this)
            {
                manager.Update(gameTime);
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Drawn in index order, so higher-numbered lists appear on top.
            foreach (EntityManager manager in this)
            {
                manager.Draw(spriteBatch);
            }
        }

        public bool HandleInput(InputState input)
        {
            foreach (EntityManager manager in this)
            {
                if (manager.HandleInput(input))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

/*
 * Base class for the screens on GameBase's stack. Every hook is an empty virtual default, so a
 * subclass overrides only what it needs: HandleInput reports false and IsPopup reports false
 * unless overridden. Type is the one member each subclass must supply.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// One screen on GameBase's stack.
    /// </summary>
    public abstract class GameScreen
    {
        /// <summary>
        /// A subclass sets this to make DeleteMe report true; nothing here ever sets it.
        /// </summary>
        protected bool deleteMe;

        public GameScreen()
        {
        }

        public virtual bool DeleteMe()
        {
            return deleteMe;
        }

        public virtual void LoadContent()
        {
        }

        public virtual void UnloadContent()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        public virtual bool HandleInput(InputState input)
        {
            return false;
        }

        public virtual void OnEnter()
        {
        }

        public virtual void OnExit()
        {
        }

        public abstract ScreenType Type();

        public virtual bool IsPopup()
        {
            return false;
        }
    }
}

/*
 * Runs as a separate Game that shows why the game stopped. The constructor logs the full exception
 * to standard error and builds the text, wrapped at 80 characters. LoadContent makes the sprite
 * batch and loads the small font. Each frame, Draw clears to dark blue and draws the text at the
 * safe-area offset, while Update exits on Escape or on Back of pad one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Core
{
    /// <summary>
    /// Shows the message of the exception that stopped the game, until Escape is pressed or the window closed.
    /// </summary>
    public class MyErrorHandler : Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont font;
        string message;

        public MyErrorHandler(Exception e)
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = Resolution.Width;
            graphics.PreferredBackBufferHeight = Resolution.Height;
            Content.RootDirectory = "Content";
            // Only the exception's Message is shown; standard error receives the whole exception.
            message = "The game has stopped:\n\n" + StringHelper.Wrap(e.Message, 80) + "\n\nPress Escape to close.";
            Console.Error.WriteLine(e);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>("fonts/FontSmall");
        }

        protected override void Update(GameTime gameTime)
        {
            // Held state is enough here because Exit ends the game on the first frame it is seen.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back))
            {
                Exit();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkBlue);
            spriteBatch.Begin();
            spriteBatch.DrawString(font, message, new Vector2(Resolution.SafeAreaXOffset, Resolution.SafeAreaYOffset), Color.White);
            spriteBatch.End();
            base.Draw(gameTime);
        }
    }
}

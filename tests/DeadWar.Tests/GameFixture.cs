using System;
using System.IO;
using _Core;
using _Game;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    /// <summary>
    /// One DwGame for the whole run (MonoGame allows one Game at a time), saving into a temporary folder.
    /// </summary>
    public class GameFixture : IDisposable
    {
        public DwGame Game;
        public string SaveFolder;

        public GameFixture()
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "DeadWarTests" + Guid.NewGuid().ToString("N"));
            Storage.RootFolder = SaveFolder;
            Game = new DwGame();
            Game.RunOneFrame();
        }

        public InputState Input
        {
            get { return Game.InputState; }
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Game.RunOneFrame();
            }
        }

        /// <summary>
        /// Presses and releases a key: the top screen handles it as the game's update does, then one frame runs.
        /// </summary>
        public void Press(Keys key)
        {
            Input.LastKeyboardState = new KeyboardState();
            Input.CurrentKeyboardState = new KeyboardState(key);
            Game.ActiveScreen().HandleInput(Input);
            Frames(1);
        }

        /// <summary>
        /// Runs frames until the top screen is of the given type.
        /// </summary>
        public void RunUntil(ScreenType type, int maxFrames = 400)
        {
            for (int i = 0; i < maxFrames && Game.ActiveScreen().Type() != type; i++)
            {
                Game.RunOneFrame();
            }
            Assert.Equal(type, Game.ActiveScreen().Type());
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(SaveFolder))
            {
                Directory.Delete(SaveFolder, true);
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}

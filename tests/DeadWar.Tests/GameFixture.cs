using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using _Core;
using _Game;
using Microsoft.Xna.Framework;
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
            // A new GUID per run ("N": 32 hex digits, no hyphens), so saves never mix with earlier
            // runs.
            SaveFolder = Path.Combine(Path.GetTempPath(), "DeadWarTests" + Guid.NewGuid().ToString("N"));
            // Set before DwGame is built, so every save goes under the temporary folder.
            Storage.RootFolder = SaveFolder;
            Game = new DwGame();
            // One frame runs, so screens exist before any test asks for the active one.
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
            // An empty last state and the key down now make this a fresh press, not a held key.
            // The top screen gets the input directly, then one frame runs.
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

        /// <summary>
        /// Closes the open screens and passes the title, so that the main menu shows.
        /// </summary>
        public void MainMenu()
        {
            // Waits up to 400 frames for the logo screen to pass.
            for (int i = 0; i < 400 && Game.ActiveScreen() is CompanyLogoScreen; i++)
            {
                Frames(1);
            }
            // Up to 10 tries to reach the main menu. The assert after the loop fails if it is
            // still not there.
            for (int i = 0; i < 10 && !(Game.ActiveScreen() is DwMainMenuScreen); i++)
            {
                if (Game.ActiveScreen() is DwChapterScreen)
                {
                    // as QUIT GAME does
                    Game.MapManager.state = MapManager.State.MAIN_MENU;
                }
                else
                {
                    Press(Keys.Escape);
                }
                Frames(2);
            }
            Assert.IsType<DwMainMenuScreen>(Game.ActiveScreen());
            // No UI text means the title is still showing, and Enter passes it.
            if (Texts((int)GameScreenLayer.UIText).Count == 0)
            {
                Press(Keys.Enter);
            }
            // rebuilt as on returning to it, so the first entry is selected
            Game.ActiveScreen().OnEnter();
            Frames(1);
        }

        public void Down(int times)
        {
            for (int i = 0; i < times; i++)
            {
                Press(Keys.Down);
            }
        }

        public List<string> Texts(int layer)
        {
            List<string> texts = new List<string>();
            foreach (Entity entity in Game.EntityManagerContainer[layer])
            {
                if (entity.GetText() != null && !entity.State.IsDeleted)
                {
                    texts.Add(entity.GetText());
                }
            }
            return texts;
        }

        /// <summary>
        /// A private field of a screen, to read what it shows.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            // GetField returns null for an unknown name, and the call then throws
            // NullReferenceException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        public MapManager Map
        {
            get { return Game.MapManager; }
        }

        /// <summary>
        /// Starts a chapter as chapter select's START does, and runs until its first map is playing.
        /// </summary>
        public void StartChapter(int index)
        {
            MainMenu();
            Game.AddScreen(new DwChapterScreen(Game.ChapterManager[index]));
            Frames(2);
            Assert.Equal(Game.ChapterManager[index].StartMap, Map.CurrentMap.Name);
        }

        /// <summary>
        /// Starts play on one map, armed as the player arrives there.
        /// </summary>
        public void StartMap(string mapName)
        {
            MainMenu();
            Game.AddScreen(new DwChapterScreen(mapName, false));
            Frames(2);
            Assert.Equal(mapName, Map.CurrentMap.Name);
            // Every map started on its own gets a pistol and 100 rounds.
            Map.OnPlayerReceivedWeapon("weapon_pistol");
            Map.Player.WeaponsComponentLookup.AddAmmo(100);
        }

        public string Mission()
        {
            return Map.CurrentMap.MapEventManager.MissionTextTitle;
        }

        /// <summary>
        /// Steps up to someone, presses A and reads the whole conversation.
        /// </summary>
        public void Talk(Entity who)
        {
            Touch(who);
            Press(Keys.Enter);
            Assert.True(Map.Conversation.IsRunning, "no conversation with " + who.Name);
            PressAThrough();
        }

        public Entity Key(string key)
        {
            Entity entity = Game.EntityManagerContainer.FromKey(key);
            Assert.NotNull(entity);
            return entity;
        }

        /// <summary>
        /// The player steps onto a tile.
        /// </summary>
        public void MoveTo(int x, int y)
        {
            Map.Player.Position = Map.CurrentMap.MapToWorld(new Point(x, y));
            Frames(1);
        }

        /// <summary>
        /// The player steps up to the entity.
        /// </summary>
        public void Touch(Entity entity)
        {
            // 12 units below the entity. Shoot stands here too, facing up at the target.
            Map.Player.Position = entity.Position + new Vector2(0, 12);
            Frames(1);
        }

        public void WaitFor(Func<bool> condition, int maxFrames = 900)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Frames(1);
            }
            // Asserts once the limit runs out, so a condition never met fails the test here.
            Assert.True(condition());
        }

        /// <summary>
        /// Presses A until the conversation and the panels are over.
        /// </summary>
        public void PressAThrough()
        {
            // At most 40 presses. If a conversation or panel is still open after that, the asserts
            // below fail.
            for (int i = 0; i < 40 && (Map.Conversation.IsRunning || Map.Panels.Count > 0); i++)
            {
                Press(Keys.Enter);
            }
            Assert.False(Map.Conversation.IsRunning);
            Assert.Empty(Map.Panels);
        }

        public void Type(string digits)
        {
            foreach (char digit in digits)
            {
                // Only '0' to '9' are expected. Keys.D0 to D9 are consecutive, so '7' gives D0 + 7
                // = D7.
                Press(Keys.D0 + (digit - '0'));
            }
        }

        /// <summary>
        /// The player walks up to the entity and shoots it until it is dead.
        /// </summary>
        public void Shoot(Entity target)
        {
            // Up to 20 shots, moving back under the target before each one, since it may have
            // moved.
            for (int i = 0; i < 20 && target.IsAlive(); i++)
            {
                Map.Player.Position = target.Position + new Vector2(0, 12);
                Map.Player.Facing = new Vector2(0, -1);
                Map.Fire(Map.Player);
            }
            Assert.False(target.IsAlive());
        }

        public void Dispose()
        {
            Game.Dispose();
            if (Directory.Exists(SaveFolder))
            {
                // Removed only after the game is disposed, so the game has finished with its save
                // folder first.
                Directory.Delete(SaveFolder, true);
            }
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}

/*
 * The game host, reachable through the static ptr, which creates the shared managers in its
 * constructor. Each update records the frame time, reads input, removes screens that ask to go,
 * lets only the top screen handle input and update, then removes screens again. Draw starts from
 * the topmost non-popup screen and draws it and every popup above it in one sprite batch, then the
 * foreground list. Screens are loaded when added and unloaded when removed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Core
{
    /// <summary>
    /// The game: a stack of screens over one container of entity lists.
    /// Only the top screen handles input and updates; popups draw over the screens below them.
    /// </summary>
    public class GameBase : Game
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed game.
        /// </summary>
        public static GameBase ptr;

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        List<GameScreen> screens = new List<GameScreen>();

        public GameBase()
        {
            ptr = this;

            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = Resolution.Width;
            graphics.PreferredBackBufferHeight = Resolution.Height;
            Content.RootDirectory = "Content";
            IsMouseVisible = true;

            EntityManagerContainer = new EntityManagerContainer();
            AchievementManager = new AchievementManager();
            Rand = new Rand();
            AudioManager = new AudioManager();
            TextureManager = new TextureManager();
            FontManager = new FontManager();
            EffectManager = new EffectManager();
            BloomManager = new BloomManager();
            Database = new Database();
            InputState = new InputState();
            Resolution = new Resolution();
            Storage = new Storage();
            // MapManager is not created here and stays null until something assigns it.
            GameSpeed = 1;
        }

        public EntityManagerContainer EntityManagerContainer { get; private set; }
        public AchievementManager AchievementManager { get; private set; }
        public Rand Rand { get; private set; }
        public AudioManager AudioManager { get; private set; }
        public TextureManager TextureManager { get; private set; }
        public FontManager FontManager { get; private set; }
        public EffectManager EffectManager { get; private set; }
        public BloomManager BloomManager { get; private set; }
        public Database Database { get; private set; }
        public InputState InputState { get; private set; }
        public Resolution Resolution { get; private set; }
        public Storage Storage { get; private set; }
        public MapManager MapManager { get; set; }

        public int BackgroundIndex { get; set; }
        public Difficulty Difficulty { get; set; }
        public bool Tutorial { get; set; }
        public bool Subtitles { get; set; }
        public bool Vibration { get; set; }
        public int GameSpeed { get; set; }
        public int ElapsedGameTimeInMilliseconds { get; private set; }

        /// <summary>
        /// Runs before base.Initialize, which in turn calls LoadContent, so settings are in place
        /// before any content loads.
        /// </summary>
        protected virtual void initGameSettings()
        {
        }

        protected override void Initialize()
        {
            initGameSettings();
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // Created here because the graphics device exists by the time LoadContent runs.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        public virtual bool CanUpdateGameLogic()
        {
            return true;
        }

        public virtual string storageContainerName()
        {
            return "Game";
        }

        public Color GetColor(UiComponent component)
        {
            return GetColor(component, UiState.Normal);
        }

        public virtual Color GetColor(UiComponent component, UiState state)
        {
            switch (component)
            {
                case UiComponent.BackgroundClear: return Color.Black;
                case UiComponent.Background: return Color.White;
                case UiComponent.SelectedButton: return Color.DarkRed;
                case UiComponent.button: return Color.DarkGray;
                case UiComponent.text: return Color.White;
            }
            // Components without a case fall back to white.
            return Color.White;
        }

        public virtual string GetFontString(FontType font)
        {
            switch (font)
            {
                case FontType.BitStreamVerySmall:
                case FontType.LabelSmall:
                case FontType.SMALL2_WHITE:
                case FontType.Text_Small_Bold_0:
                case FontType.TextSmallOutline:
                    return "fonts/FontVerySmall";
                case FontType.Small:
                case FontType.Hud:
                case FontType.INGAMETEXT:
                case FontType.FONT17:
                case FontType.MenuSmall:
                case FontType.Text_Regular_0:
                case FontType.DIGITAL_25:
                    return "fonts/FontSmall";
                case FontType.Medium:
                case FontType.MediumPlus:
                case FontType.HUDMedium:
                case FontType.MenuLarge:
                case FontType.ChapterDescription:
                case FontType.TextMediumOutline:
                    return "fonts/FontMedium";
            }
            // Any font type not listed above gets the large font.
            return "fonts/FontLarge";
        }

        public virtual string ButtonToTextureName(Buttons button)
        {
            return string.Empty;
        }

        public virtual string FloatingButtonInputHandlerToTextureName(Buttons button)
        {
            return string.Empty;
        }

        public const int MaxGameEntities = 300;

        /// <summary>
        /// Whether the map's lists have room for another entity.
        /// </summary>
        public bool CanSpawnEntity()
        {
            int count = 0;
            // Counts the lists from the effects layer up to and including index 7. For example,
            // 150 and 149 entities give 299, which still allows a spawn; one more reaches 300 and
            // returns false.
            for (int i = MapManager.LayerEffects; i <= (int)EntityManagerType.ENTITIES; i++)
            {
                count += EntityManagerContainer[i].Count;
            }
            return count < MaxGameEntities;
        }

        public void AddScreen(GameScreen screen)
        {
            screens.Add(screen);
            // Content is loaded before OnEnter. The screen underneath is not notified.
            screen.LoadContent();
            screen.OnEnter();
        }

        public GameScreen ActiveScreen()
        {
            // Throws ArgumentOutOfRangeException when no screen is on the stack.
            return screens[screens.Count - 1];
        }

        public void SpriteBatchBegin()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, null, null);
        }

        /// <summary>
        /// Removes the screens that ask to go. A full screen takes the popups over it with it.
        /// The screen then on top is entered again.
        /// </summary>
        void RemoveDeletedScreens()
        {
            // The old top is remembered so that OnEnter runs only when the top actually changes.
            GameScreen top = screens.Count > 0 ? ActiveScreen() : null;
            for (int i = screens.Count - 1; i >= 0; i--)
            {
                if (i >= screens.Count || !screens[i].DeleteMe())
                {
                    continue;
                }
                int last = i;
                // A deleted full screen takes the popups directly above it with it. For example,
                // in [game, pause, confirm] with pause and confirm as popups, deleting game
                // removes all three, top first. A deleted popup goes alone.
                if (!screens[i].IsPopup())
                {
                    while (last + 1 < screens.Count && screens[last + 1].IsPopup())
                    {
                        last++;
                    }
                }
                // Removed from the top down; each screen exits and then unloads.
                for (int j = last; j >= i; j--)
                {
                    GameScreen screen = screens[j];
                    screens.RemoveAt(j);
                    screen.OnExit();
                    screen.UnloadContent();
                }
            }
            // Deleting nothing, or only screens below the top, does not re-enter the top.
            if (screens.Count > 0 && ActiveScreen() != top)
            {
                ActiveScreen().OnEnter();
            }
        }

        protected override void Update(GameTime gameTime)
        {
            // Truncated to whole milliseconds, e.g. 16.67 becomes 16.
            ElapsedGameTimeInMilliseconds = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            InputState.Update(gameTime);

            RemoveDeletedScreens();
            if (screens.Count > 0)
            {
                GameScreen top = ActiveScreen();
                top.HandleInput(InputState);
                top.Update(gameTime);
            }
            // A screen deleted during its own update is gone before Draw, and the new top is
            // entered in the same frame.
            RemoveDeletedScreens();

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Resolution.BackgroundColor);

            // For example, [game, menu, popup, popup] starts drawing at the menu. With only
            // popups, the loop stops at index 0 and draws them all; with no screens, nothing is
            // drawn.
            int first = screens.Count - 1;
            while (first > 0 && screens[first].IsPopup())
            {
                first--;
            }

            SpriteBatchBegin();
            for (int i = Math.Max(first, 0); i < screens.Count; i++)
            {
                screens[i].Draw(spriteBatch);
            }
            // Screen transitions (the logo screen's fade) are drawn over every screen
            EntityManagerContainer[(int)EntityListName.Foreground].Draw(spriteBatch);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}

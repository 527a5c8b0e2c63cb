/*
 * Sets up and runs one game variant on top of GameBase, choosing chapters, achievements, button
 * colors and registered content by the value of GameSettings.game. The constructor builds the
 * chapter list, initializes the entity managers and then registers achievements; LoadContent
 * registers textures, fonts, sprite sheets, music and the animation, audio and entity databases
 * before adding the first screens. Each Update calls UpdateMusic, which picks a track from the
 * active screen or the current map and hands it to PlayMusic, which starts a track only when it is
 * not already the one playing. The remaining overrides map UI components, fonts and gamepad
 * buttons to colors and asset names, falling back to the base class or an empty string for cases
 * they do not list.
 */
using System.Collections.Generic;
using _Core;

namespace _Game
{
    public class DwGame : GameBase
    {
        /// <summary>
        /// Filled once by InitChapterManager during construction and exposed read-only through the
        /// ChapterManager property; nothing in this class replaces it afterwards.
        /// </summary>
        private ChapterManager chapterManager;

        /// <summary>
        /// Runs after the GameBase constructor, so GameSettings.game must already hold the chosen
        /// variant when the chapter and achievement switches read it. Chapters are built before the
        /// entity managers are initialized and before any achievement is registered.
        /// </summary>
        public DwGame()
            : base()
        {
            InitChapterManager();

            ptr.EntityManagerContainer.Init();

            InitAchievements();

            // The background index is drawn once here, from Rand.GetInt with an argument of 5;
            // nothing else in this class assigns it, so it stays fixed for the session as far as
            // this class is concerned.
            BackgroundIndex = Rand.GetInt(5);
        }

        /// <summary>
        /// Read-only access to the chapters built for the current variant; for variants with no
        /// chapters in InitChapterManager the manager still exists but holds none.
        /// </summary>
        public ChapterManager ChapterManager
        {
            get { return chapterManager; }
        }

        /// <summary>
        /// Creates a fresh ChapterManager and adds the chapters of the current variant in story
        /// order: seven for DeadWar, three for DeadWar2 and none for any other value. Each chapter
        /// is given a ChapterType, a key string, a title, an intro text, a map name, the
        /// AchievementType for completing it and its own list of StringAndCount entries.
        /// </summary>
        private void InitChapterManager()
        {
            chapterManager = new ChapterManager();

            switch (GameSettings.game)
            {
                case GameSettings.Game.DeadWar:
                    {
                        // A new list is created before every chapter rather than cleared and
                        // reused, so no two chapters are handed the same list instance; every list
                        // built here is left empty.
                        List<StringAndCount> collectables = new List<StringAndCount>();
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_0, "chapter_1", "The Prison", "That morning should have seen the end of me.\n\nDeath row for over 6 months does strange things to the mind. I stopped fearing death. I accepted it. I even felt as though I welcomed it, just to stop the waiting. So when my final day arrived I was ready to die.\n\nBut that day, although I was ready to meet death, death wasn't ready for me.", "Ch1Map1", AchievementType.completedChapter1, collectables));
                        // Only the first chapter is unlocked here, reached by index 0 right after
                        // the first Add; the later chapters keep whatever unlocked value a new
                        // Chapter starts with.
                        chapterManager[0].unlocked = true;

                        collectables = new List<StringAndCount>();
                        // Chapter order and completion achievements line up one to one,
                        // completedChapter1 for the first chapter through completedChapter7 for
                        // the seventh.
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_1, "chapter_2", "The Tunnel", "Somehow I had managed to escape with my life.\n\nFor the moment I just kept driving along the freeway, trying to get my head around what had happened to me. My only hope was that in the confusion the police might assume that I'd died in the airstrike. Was this my day of freedom?\n\nThe roads seemed eerily quiet. I could see that there was some kind of traffic jam in the tunnel ahead...", "Ch2Map1", AchievementType.completedChapter2, collectables));

                        collectables = new List<StringAndCount>();
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_2, "chapter_3", "The Hospital", "I needed answers. At the prison I had found that my son had spent some time in the hospital up ahead, maybe he was still there? As I approached I passed the undead milling around on the road. A helicopter landed on the hospital roof and someone was firing flares. It looked as though the evacuation of the civilian population had begun. I needed to get to that helicopter.", "Ch3Map1", AchievementType.completedChapter3, collectables));

                        collectables = new List<StringAndCount>();
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_3, "chapter_4", "The Streets", "We flew for hours over a landscape in chaos. I could see vast areas on fire, and what looked like thousands of undead swarming though the streets below.\n\nThe pilot told me we were headed to an army staging post. However we had been running low on fuel. We would have to make an emergency landing some distance from the base and approach on foot.\n\nWe could see a rooftop car park up ahead with enough space to land. This was turning into a hellish day yet, by some miracle, I was still alive...", "Ch4Map1", AchievementType.completedChapter4, collectables));

                        collectables = new List<StringAndCount>();
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_4, "chapter_5", "The Subway", "The undead had taken control of the streets, and the only way past them into the city was underneath them... through the subway system. I had a squad of soldiers for protection, though that hardly made me feel any safer. First we had to get to the subway entrance. God knows what we would find down there.", "Ch5Map1", AchievementType.completedChapter5, collectables));

                        collectables = new List<StringAndCount>();
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_5, "chapter_6", "The Warehouse", "I'd made it this far, but still no sign of the missing patrol. As I knew I wouldn't be able to take on the thousands of undead in the streets I made for a warehouse that was near the subway station. If I could make it to the truck parking lot I might be able to drive the rest of the way into the city...", "Ch6Map1", AchievementType.completedChapter6, collectables));

                        collectables = new List<StringAndCount>();
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_6, "chapter_7", "The University", "The university was the last place in the city that was holding out against the undead. Survivors that had been abandoned by the army had gathered here to make a last stand. I was praying that my son was amongst them, he was the only reason I had survived so far.\n\nI would either find him or die trying.", "Ch7Map1", AchievementType.completedChapter7, collectables));
                    }
                    break;
                // Same pattern for the second variant: three chapters, only the first unlocked,
                // each with its own empty list and its matching completion achievement.
                case GameSettings.Game.DeadWar2:
                    {
                        List<StringAndCount> collectables = new List<StringAndCount>();
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_0, "chapter_1", "Base start", "blah blah blah", "Ch1Map1", AchievementType.completedChapter1, collectables));
                        chapterManager[0].unlocked = true;

                        collectables = new List<StringAndCount>();
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_1, "chapter_2", "Office level", "blah blah blah", "Ch2Map1", AchievementType.completedChapter2, collectables));

                        collectables = new List<StringAndCount>();
                        chapterManager.Add(new Chapter(ChapterType.ChapterType_2, "chapter_3", "Security level", "blah blah blah", "Ch3Map1", AchievementType.completedChapter3, collectables));
                    }
                    break;
                // No chapters are added for this variant, so ChapterManager stays empty; the index
                // 0 access above is only made in branches that have just added a chapter.
                case GameSettings.Game.DeadWar3:
                    break;
            }

            
        }

        /// <summary>
        /// Registers the achievement definitions for the current variant with AchievementManager;
        /// only DeadWar registers any, while DeadWar2, DeadWar3 and any value without a case
        /// register none.
        /// </summary>
        private void InitAchievements()
        {
            switch (GameSettings.game) 
            {
                // Each call passes the AchievementType, a key string, a title, a description, a
                // first flag, a target count and a final flag. In this list the final flag is true
                // exactly for the entries whose count is above 1, such as the 50, 200 and 500
                // zombie tiers, and every entry with a count of 1 passes false.
                case GameSettings.Game.DeadWar: AchievementManager.Add(AchievementType.completedChapter1, "achievement_completed_chapter_1", "Bars won't stop me", "Completed Chapter 1", false, 1, false);
                                                AchievementManager.Add(AchievementType.completedChapter2, "achievement_completed_chapter_2", "Road to hell", "Completed Chapter 2", false, 1, false);
                                                AchievementManager.Add(AchievementType.completedChapter3, "achievement_completed_chapter_3", "Hospital horror", "Completed Chapter 3", false, 1, false);
                                                AchievementManager.Add(AchievementType.completedChapter4, "achievement_completed_chapter_4", "Streets of rage", "Completed Chapter 4", false, 1, false);
                                                AchievementManager.Add(AchievementType.completedChapter5, "achievement_completed_chapter_5", "Tracks of your tears", "Completed Chapter 5", false, 1, false);
                                                AchievementManager.Add(AchievementType.completedChapter6, "achievement_completed_chapter_6", "Death delivery", "Completed Chapter 6", false, 1, false);
                                                AchievementManager.Add(AchievementType.completedChapter7, "achievement_completed_chapter_7", "Back to school", "Completed Chapter 7", false, 1, false);
                                                // The three zombie tiers share one key string and
                                                // differ only in type, title, description and count,
                                                // so key strings are not unique here; the revive,
                                                // vaccinate and stealth kill pairs share keys the
                                                // same way, and the saved survivor key is used by
                                                // four entries.
                                                AchievementManager.Add(AchievementType.killedZombiesLevel1, "achievement_killed_zombies", "Corpse Carnage", "Killed 50 zombies", true, 50, true);
                                                AchievementManager.Add(AchievementType.killedZombiesLevel2, "achievement_killed_zombies", "So many bodies", "Killed 200 zombies", true, 200, true);
                                                AchievementManager.Add(AchievementType.killedZombiesLevel3, "achievement_killed_zombies", "Graveyards filling up", "Killed 500 zombies", true, 500, true);
                                                AchievementManager.Add(AchievementType.reviveOneMember, "achievement_revive", "First Aid", "Revived a fallen ally", true, 1, false);
                                                AchievementManager.Add(AchievementType.reviveFiftyMembers, "achievement_revive", "Make me a nurse", "Revived 50 fallen allies", true, 50, true);
                                                AchievementManager.Add(AchievementType.vaccinateOneMember, "achievement_vaccinate", "You won't feel a thing", "Vaccinated an ally", true, 1, false);
                                                AchievementManager.Add(AchievementType.vaccinateFiftyMembers, "achievement_vaccinate", "Syringe city", "Vaccinated 50 allies", true, 50, true);
                                                AchievementManager.Add(AchievementType.stealthKillOne, "achievement_stealth_kill", "Behind you!", "Perform a stealth kill", true, 1, false);
                                                AchievementManager.Add(AchievementType.stealthKillFifty, "achievement_stealth_kill", "They never saw it coming", "Perform 50 stealth kills", true, 50, true);
                                                AchievementManager.Add(AchievementType.escortedOneHuman, "achievement_saved_survivor", "Helping hand", "Led a human survivor to safety", true, 1, false);
                                                AchievementManager.Add(AchievementType.escortedFiftyHumans, "achievement_saved_survivor", "Big hero", "Led 50 human survivors to safety", true, 50, true);
                                                // The two level-specific achievements pass false for
                                                // the first flag, as the chapter completions do,
                                                // whereas every other entry in this list passes
                                                // true.
                                                AchievementManager.Add(AchievementType.subwayAchievement, "achievement_saved_survivor", "The light of day", "Completed subway level with no squad deaths", false, 1, false);
                                                AchievementManager.Add(AchievementType.warehouseAchievement, "achievement_saved_survivor", "Made it out alive", "Completed warehouse level with no squad deaths", false, 1, false);
                                                AchievementManager.Add(AchievementType.completeChapterNoInjuries, "achievement_no_injuries", "You can't touch this", "Completed a chapter without getting injured", true, 1, false);
                                                AchievementManager.Add(AchievementType.completeFiftyMinigames, "achievement_melee_only", "Sweet fingers", "Completed 50 minigames", true, 50, true);
                                                AchievementManager.Add(AchievementType.winMoneyOneSession, "achievement_money", "Sick gambler", "Won $100 in one gambling session", true, 1, false);
                                                AchievementManager.Add(AchievementType.buyOneWeapon, "achievement_bullet", "Lord of War", "Buy a weapon", true, 1, false);
                                        break;
                case GameSettings.Game.DeadWar2:
                case GameSettings.Game.DeadWar3:
                                        break;
            }
        }

        /// <summary>
        /// Calls the base setup first so that the name, version numbers and audio loading flag set
        /// afterwards replace anything the base set for them.
        /// </summary>
        protected override void initGameSettings()
        {
            base.initGameSettings();

            GameSettings.gameName = "Dead War";
            GameSettings.gameVersion = 1;
            GameSettings.gameVersionMinor = 1;

            ptr.AudioManager.LoadAudio = true;

        }

        /// <summary>
        /// Runs the base loading first, then registers assets in a set order: textures and fonts,
        /// sprite sheets, the animation and audio databases, music tracks, the lighting effect and
        /// the entity database, and only after all of that adds the first screens.
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();

            TextureManager.Add("textures/backgrounds/empty_screen_texture");
            TextureManager.Add("textures/backgrounds/conversation_texture");
            TextureManager.Add("textures/backgrounds/conversation_speaker_texture");
            TextureManager.Add("textures/backgrounds/portrait_texture");

            FontManager.Add("fonts/FontVerySmall");
            FontManager.Add("fonts/FontSmall");
            FontManager.Add("fonts/FontSmallMedium");
            FontManager.Add("fonts/FontMedium");
            FontManager.Add("fonts/FontLarge");
            FontManager.Add("fonts/ArcadeSmall");
            FontManager.Add("fonts/ArcadeLarge");
            
            // The sprite sheet database is stored under its key first, and its four sheets are
            // then loaded into it by name.
            SpriteSheetDB spriteSheetDB = new SpriteSheetDB();
            Database.Set(SpriteSheetDB.key,spriteSheetDB);

            spriteSheetDB.Set("ui", Content.Load<SpriteSheet>("Dw_ui"));
            spriteSheetDB.Set("actors", Content.Load<SpriteSheet>("Dw_actors"));
            spriteSheetDB.Set("light", Content.Load<SpriteSheet>("Dw_light"));
            spriteSheetDB.Set("arcade", Content.Load<SpriteSheet>("Dw_arcade"));

            
            Database.Set(AnimDB.key, Content.Load<AnimDB>("database/AnimDB"));
            // Each database is validated right after it is stored, so validation reads the
            // instance just placed under that key.
            Database.Get(AnimDB.key).Validate();

            // The stored audio database has its content loaded through a cast to AudioDB before
            // the following line validates it.
            Database.Set(AudioDB.key, Content.Load<AudioDB>("database/AudioDB"));
            (Database.Get(AudioDB.key) as AudioDB).LoadContent();
            Database.Get(AudioDB.key).Validate();

            // All music tracks are loaded by name before AudioManager.Init is called; the credits,
            // intro and main theme names that UpdateMusic requests are among them.
            AudioManager.LoadMusic("Zodiac_MainTheme");
            
            AudioManager.LoadMusic("ZodiacBA_Ambient");
            AudioManager.LoadMusic("ZodiacBA_Conv");
            AudioManager.LoadMusic("ZodiacCore_Combat");
            AudioManager.LoadMusic("ZodiacEgypt_Ambient");
            AudioManager.LoadMusic("ZodiacEgypt_Combat");
            AudioManager.LoadMusic("ZodiacHolloman_Ambient");
            AudioManager.LoadMusic("ZodiacHolloman_Combat");
            AudioManager.LoadMusic("ZodiacHolloman_Conversation");
            AudioManager.LoadMusic("ZodiacHQ_Ambient");
            AudioManager.LoadMusic("ZodiacHQ_Combat");
            AudioManager.LoadMusic("ZodiacLabs_Ambient");
            AudioManager.LoadMusic("ZodiacLabs_Conv");
            AudioManager.LoadMusic("ZodiacPage_Ambient");
            AudioManager.LoadMusic("ZodiacPage_Combat");
            AudioManager.LoadMusic("ZodiacPage_Conv");
            AudioManager.LoadMusic("Zodiac_Intro");
            AudioManager.LoadMusic("Zodiac_Credits");

            AudioManager.Init();

            EffectManager.Add("fx/lighting");

            // The asset named EntityDB is loaded as a VariantDB, stored under VariantDB.key and
            // then validated like the other databases.
            Database.Set(VariantDB.key, Content.Load<VariantDB>("database/EntityDB"));
            Database.Get(VariantDB.key).Validate();


            
           


            AddScreen(new DwMainMenuScreen());
            AddScreen(new CompanyLogoScreen());

        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Asks the audio manager to play the named track only when music is enabled and that track
        /// is not already the current one playing, so calling this every frame with the same name
        /// does not restart it. For example, with A playing, PlayMusic(A) does nothing and
        /// PlayMusic(B) switches to B; with nothing playing, PlayMusic(A) starts A even if A was
        /// the last current track.
        /// </summary>
        void PlayMusic(string name)
        {
            if (ptr.AudioManager.MusicEnabled)
            {
                if (!ptr.AudioManager.AnyMusicPlaying() || ptr.AudioManager.CurrentMusic != name)
                {
                    ptr.AudioManager.PlayMusic(name, true);
                }
            }
        }

        /// <summary>
        /// Chooses the track for this frame from the type of the active screen: the credits and
        /// title screens have fixed tracks, and any other screen uses the current map's track, or
        /// the main theme when there is no MapManager or no current map.
        /// </summary>
        void UpdateMusic()
        {
            switch (ActiveScreen().Type())
            {
                case ScreenType.creditsScreen:
                    PlayMusic("Zodiac_Credits");
                    break;
                case ScreenType.titleScreen:
                    PlayMusic("Zodiac_Intro");
                    break;
                default:
                    // MapManager is checked before CurrentMap, and the short-circuit means
                    // CurrentMap and MusicName are only read when a manager exists.
                    if(MapManager == null || MapManager.CurrentMap == null) PlayMusic("Zodiac_MainTheme");
                    else PlayMusic(MapManager.MusicName());
                    break;
            }
        }

        /// <summary>
        /// With no MapManager, game logic is always allowed to update; otherwise the map manager
        /// decides.
        /// </summary>
        public override bool CanUpdateGameLogic()
        {
            return MapManager == null || MapManager.CanUpdateGameLogic();
        }

        /// <summary>
        /// Music is chosen after the base update, so it follows whichever screen is active once
        /// this frame's update has run.
        /// </summary>
        protected override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {

            base.Update(gameTime);

            UpdateMusic();

        }

        protected override void Draw(Microsoft.Xna.Framework.GameTime gameTime)
        {
            
            base.Draw(gameTime);
        }

        /// <summary>
        /// The storage container is named after the variant enum value, for example DeadWar gives
        /// the string DeadWar, so each variant gets its own container name.
        /// </summary>
        public override string storageContainerName()
        {
            return GameSettings.game.ToString();
        }

        /// <summary>
        /// Buttons are tinted by variant, text by state, and icons on text are gray only when
        /// disabled. A button or text case with no matching variant or state breaks out of the
        /// switch, and so does every component not listed; all of these get the base class's color.
        /// </summary>
        public override Microsoft.Xna.Framework.Color GetColor(UiComponent uiComponent, UiState state)
        {
            switch (uiComponent)
            {
                case UiComponent.screen: return Microsoft.Xna.Framework.Color.White;
                case UiComponent.button:
                    {
                        switch (GameSettings.game)
                        {
                            // DeadWar and DeadWarTrilogy share the same button color.
                            case GameSettings.Game.DeadWar: return Microsoft.Xna.Framework.Color.DarkRed;
                            case GameSettings.Game.DeadWar2: return Microsoft.Xna.Framework.Color.DarkGreen;
                            case GameSettings.Game.DeadWar3: return Microsoft.Xna.Framework.Color.DarkBlue;
                            case GameSettings.Game.DeadWarTrilogy: return Microsoft.Xna.Framework.Color.DarkRed;
                        }
                    }
                    break;
                case UiComponent.border: return Microsoft.Xna.Framework.Color.DarkGray;
                case UiComponent.text:
                    {
                        switch (state)
                        {
                            case UiState.Pressed: return Microsoft.Xna.Framework.Color.Red;
                            case UiState.Released: return UIHelper.MenuBackGroundColor;
                            case UiState.Selected: return Microsoft.Xna.Framework.Color.Red;
                            case UiState.Disabled: return Microsoft.Xna.Framework.Color.Black;

                        }
                    }
                    break;
                case UiComponent.iconOnText:
                    {
                        switch (state)
                        {
                            case UiState.Disabled: return Microsoft.Xna.Framework.Color.Gray;
                            default: return Microsoft.Xna.Framework.Color.White;
                        }
                    }
            }

            return base.GetColor(uiComponent, state);
        }


        /// <summary>
        /// Maps each listed font type to its content path; any other type falls back to the base
        /// class. The four plain font names and the two arcade names match fonts registered in
        /// LoadContent.
        /// </summary>
        public override string GetFontString(FontType font)
        {
            switch (font)
            {
                case FontType.fontVerySmall: return "fonts/FontVerySmall";
                case FontType.fontSmall: return "fonts/FontSmall";
                case FontType.fontMedium: return "fonts/FontMedium";
                case FontType.fontLarge: return "fonts/FontLarge";
                case FontType.MenuFontSmall: return "fonts/MenuFontSmall";
                case FontType.MenuFontMedium: return "fonts/MenuFontSmallMedium";
                case FontType.MenuFontLarge: return "fonts/MenuFontMedium";
                case FontType.MenuFontVeryLarge: return "fonts/MenuFontLarge";
                case FontType.ArcadeSmall: return "fonts/ArcadeSmall";
                case FontType.ArcadeBig: return "fonts/ArcadeLarge";
            }

            return base.GetFontString(font);
        }

        /// <summary>
        /// Maps a gamepad button to the texture name used to draw it; the four D-pad directions
        /// share one texture, and a button with no case yields an empty string rather than the base
        /// class's answer.
        /// </summary>
        public override string ButtonToTextureName(Microsoft.Xna.Framework.Input.Buttons button)
        {
            switch (button)
            {
                case Microsoft.Xna.Framework.Input.Buttons.A: return "FloatingButtonA";
                case Microsoft.Xna.Framework.Input.Buttons.B: return "FloatingButtonB";
                case Microsoft.Xna.Framework.Input.Buttons.X: return "FloatingButtonX";
                case Microsoft.Xna.Framework.Input.Buttons.Y: return "FloatingButtonY";
                case Microsoft.Xna.Framework.Input.Buttons.BigButton: return "xboxControllerGuide";
                case Microsoft.Xna.Framework.Input.Buttons.DPadDown: return "xboxControllerDPad";
                case Microsoft.Xna.Framework.Input.Buttons.DPadUp: return "xboxControllerDPad";
                case Microsoft.Xna.Framework.Input.Buttons.DPadLeft: return "xboxControllerDPad";
                case Microsoft.Xna.Framework.Input.Buttons.DPadRight: return "xboxControllerDPad";
                case Microsoft.Xna.Framework.Input.Buttons.LeftShoulder: return "xboxControllerLeftShoulder";
                case Microsoft.Xna.Framework.Input.Buttons.LeftStick: return "xboxControllerLeftThumbstick";
                case Microsoft.Xna.Framework.Input.Buttons.LeftTrigger: return "xboxControllerLeftTrigger";
                case Microsoft.Xna.Framework.Input.Buttons.RightShoulder: return "xboxControllerRightShoulder";
                case Microsoft.Xna.Framework.Input.Buttons.RightStick: return "xboxControllerRightThumbstick";
                case Microsoft.Xna.Framework.Input.Buttons.RightTrigger: return "xboxControllerRightTrigger";
                case Microsoft.Xna.Framework.Input.Buttons.Start: return "FloatingButtonStart";
                case Microsoft.Xna.Framework.Input.Buttons.Back: return "FloatingButtonBack";

            }
            return "";
        }

        /// <summary>
        /// Only the four face buttons have textures here, using the same names as
        /// ButtonToTextureName; every other button yields an empty string.
        /// </summary>
        public override string FloatingButtonInputHandlerToTextureName(Microsoft.Xna.Framework.Input.Buttons button)
        {
            switch (button)
            {
                case Microsoft.Xna.Framework.Input.Buttons.A: return "FloatingButtonA";
                case Microsoft.Xna.Framework.Input.Buttons.B: return "FloatingButtonB";
                case Microsoft.Xna.Framework.Input.Buttons.X: return "FloatingButtonX";
                case Microsoft.Xna.Framework.Input.Buttons.Y: return "FloatingButtonY";
            }
            return "";
        }




    }
}

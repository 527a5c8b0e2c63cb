/*
 * A popup options screen, opened either from the pause menu or from elsewhere. previousScreenType
 * decides which entries appear and what Type returns. Each toggle or cycle handler changes a
 * setting on GameBase or its AudioManager and then rewrites its own menu label from the matching
 * Get…String method. Update rebuilds the menu once the buy entry is no longer allowed. The screen
 * closes itself on back input, on a Back or Resume selection, or on game over. OnExit writes the
 * current settings to storage.
 */
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace _Game
{
    class DwOptionsScreen : GameScreen
    {
        /// <summary>
        /// Only created when the screen is opened from pause. Otherwise it stays null, so every use
        /// checks for null first.
        /// </summary>
        Entity entityScreenBackground = null;
        Entity entityTutorial;
        Entity entitySoundEffects;
        Entity entitySoundEffectsVolume;
        Entity entityMusic;
        Entity entityMusicVolume;
        Entity entityDifficulty;
        Entity entityTitle;
        Entity entityVoice;
        Entity entityVibration;
        UIMenu menu;
        readonly ScreenType previousScreenType;
        /// <summary>
        /// Tells Update whether the current menu holds a buy entry that has to be removed by a
        /// rebuild.
        /// </summary>
        bool purchaseGameMenuAdded = false;

        public DwOptionsScreen(ScreenType _previousScreenType)
        {
            // Stops any controller rumble still running when the screen opens.
            GamePad.SetVibration(GameBase.ptr.InputState.ActivePlayerIndex(), 0, 0);

            previousScreenType = _previousScreenType;

            if (ScreenType.GamePause == previousScreenType)
            {
                Texture2D textureBackground = GameBase.ptr.TextureManager.Get("textures/backgrounds/empty_screen_texture");
                entityScreenBackground = EntityFactory.CreateSprite(string.Empty, textureBackground);
                entityScreenBackground.Color = UIHelper.screenBackgroundColor;
                entityScreenBackground.Alpha = 0;
                // Fades from fully clear up to the shared background alpha over 250.
                entityScreenBackground.Fade(250, UIHelper.entityBackGroundAlpha);
                GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Screen].Add(entityScreenBackground);
                GamePad.SetVibration(GameBase.ptr.InputState.ActivePlayerIndex(), 0, 0);

                // Stops the player's movement so the player does not keep walking under the popup.
                GameBase.ptr.MapManager.Player.StopMoving();
            }

            entityTitle = EntityFactory.CreateText(string.Empty, FontType.Big, Temp.Vector2(Resolution.WidthHalf, Resolution.SafeAreaYOffset + 40), "OPTIONS", Color.White, Vector2.Zero, TextProperties.Shadow);
            entityTitle.FadeInFromLeft();
            GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Screen].Add(entityTitle);

            InitMenu();
        }

        private void InitMenu()
        {
            // Called again from Update, so each call builds a fresh menu in place of the old one.
            menu = new UIMenu(true, TextProperties.Shadow, Temp.Vector2(Resolution.WidthHalf, Resolution.SafeAreaYOffset + 175), GameBase.ptr.InputState.ActivePlayerIndex(), null, true);

            var fontType = FontType.Small;

            Texture2D textureBackground = GameBase.ptr.TextureManager.Get("textures/ui/menu_background_large", Temp.Point(250, 30), UIHelper.panelColor);

            menu.Add(ScreenType.GamePause == previousScreenType ? "RESUME GAME" : "BACK", BackMenuEntrySelected, textureBackground, fontType);

            // Reset before the check so a rebuilt menu without the buy entry leaves Update's
            // rebuild condition false.
            purchaseGameMenuAdded = false;

            if (Purchase.CanPlayerBuyGame(GameBase.ptr.InputState.ActivePlayerIndex()))
            {
                menu.Add("BUY FULL GAME", PurchaseMenuEntrySelected, textureBackground, fontType);
                purchaseGameMenuAdded = true;
            }

            // Difficulty can only be changed while the game can still be bought and not from
            // pause. When it is not added, entityDifficulty is left unset, and its handler is not
            // wired up either.
            if (Purchase.CanPlayerBuyGame(GameBase.ptr.InputState.ActivePlayerIndex()) && ScreenType.GamePause != previousScreenType)
            {
                entityDifficulty = menu.Add(GetDifficultyString(), entityDifficultySelected, textureBackground, fontType);
            }

            if (ScreenType.GamePause == previousScreenType)
            {
                menu.Add("CONTROLS", ControlsMenuEntrySelected, textureBackground, fontType);
                menu.Add("HELP", HelpMenuEntrySelected, textureBackground, fontType);
            }


            // The order of the Add calls is the on-screen order of the entries, with any
            // conditional entries inserted before these toggles.
            entityTutorial = menu.Add(GetTutorialString(), entityTutorialSelected, textureBackground, fontType);
            entityVibration = menu.Add(GetVibrationString(), entityVibrationSelected, textureBackground, fontType);
            entitySoundEffects = menu.Add(GetSoundEffectsString(), entitySoundEffectsSelected, textureBackground, fontType);
            entitySoundEffectsVolume = menu.Add(GetSoundEffectsVolumeString(), entitySoundEffectsVolumeSelected, textureBackground, fontType);
            entityMusic = menu.Add(GetMusicString(), entityMusicSelected, textureBackground, fontType);
            entityMusicVolume = menu.Add(GetMusicVolumeString(), entityMusicVolumeSelected, textureBackground, fontType);
            entityVoice = menu.Add(GetVoiceString(), entityVoiceSelected, textureBackground, fontType);

            if (ScreenType.GamePause == previousScreenType)
            {
                menu.Add("QUIT GAME", QuitGameEntrySelected, textureBackground, fontType);
            }

            menu.Initialise();
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        private string GetSoundEffectsString()
        {
            return GameBase.ptr.AudioManager.SoundEffectsEnabled ? "SOUND: ON" : "SOUND: OFF";
        }

        private string GetSoundEffectsVolumeString()
        {
            // Volume from 0 to 1 is shown scaled by 10 and cut to a whole number, so 0.5 shows as
            // "SOUND VOLUME: 5".
            return "SOUND VOLUME: " + ((int)(10.0f * GameBase.ptr.AudioManager.SoundVolume)).ToString();
        }

        private string GetMusicString()
        {
            return GameBase.ptr.AudioManager.MusicEnabled ? "MUSIC: ON" : "MUSIC: OFF";
        }

        private string GetMusicVolumeString()
        {
            return "MUSIC VOLUME: " + ((int)(10.0f * GameBase.ptr.AudioManager.MusicVolume)).ToString();
        }

        private string GetTutorialString()
        {
            return GameBase.ptr.Tutorial ? "TUTORIAL: ON" : "TUTORIAL: OFF";
        }

        private string GetVoiceString()
        {
            return GameBase.ptr.AudioManager.VoiceEnabled ? "VOICE: ON" : "VOICE: OFF";
        }

        private string GetVibrationString()
        {
            return GameBase.ptr.Vibration ? "CONTROLLER VIBRATION: ON" : "CONTROLLER VIBRATION: OFF";
        }

        private string GetDifficultyString()
        {
            // Difficulty values other than the three listed fall to the default label.
            switch (GameBase.ptr.Difficulty)
            {
                case Difficulty.Easy:
                    return "DIFFICULTY: EASY";
                case Difficulty.Medium:
                    return "DIFFICULTY: MEDIUM";
                case Difficulty.Hard:
                    return "DIFFICULTY: HARD";
                default:
                    return "DIFFICULTY:  ERROR";
            }
        }




        private void ControlsMenuEntrySelected(object sender, EventArgs e)
        {
            GameBase.ptr.AddScreen(new DwControlsScreen());
        }
        private void HelpMenuEntrySelected(object sender, EventArgs e)
        {
            GameBase.ptr.AddScreen(new DwHelpScreen());
        }

        private void entitySoundEffectsSelected(object sender, EventArgs e)
        {
            GameBase.ptr.AudioManager.SoundEffectsEnabled = !GameBase.ptr.AudioManager.SoundEffectsEnabled;
            entitySoundEffects.SetText(GetSoundEffectsString());
        }

        private void entitySoundEffectsVolumeSelected(object sender, EventArgs e)
        {
            // Steps by 0.1 on each selection and wraps back to 0 once it reaches 1 or more, so the
            // settings repeat as a cycle.
            if (GameBase.ptr.AudioManager.SoundVolume >= 1)
            {
                GameBase.ptr.AudioManager.SoundVolume = 0;
            }
            else
            {
                GameBase.ptr.AudioManager.SoundVolume += 0.1f;
            }

            entitySoundEffectsVolume.SetText(GetSoundEffectsVolumeString());

            // Plays a sample at the new volume so the change can be heard.
            GameBase.ptr.AudioManager.PlaySound("fire_no_ammo");
        }

        private void entityMusicSelected(object sender, EventArgs e)
        {
            GameBase.ptr.AudioManager.MusicEnabled = !GameBase.ptr.AudioManager.MusicEnabled;
            entityMusic.SetText(GetMusicString());
        }

        private void entityMusicVolumeSelected(object sender, EventArgs e)
        {
            // Same step-and-wrap cycle as sound volume, but with no sample played.
            if (GameBase.ptr.AudioManager.MusicVolume >= 1)
            {
                GameBase.ptr.AudioManager.MusicVolume = 0;
            }
            else
            {
                GameBase.ptr.AudioManager.MusicVolume += 0.1f;
            }

            entityMusicVolume.SetText(GetMusicVolumeString());
        }

        private void entityTutorialSelected(object sender, EventArgs e)
        {
            GameBase.ptr.Tutorial = !GameBase.ptr.Tutorial;
            entityTutorial.SetText(GetTutorialString());
        }

        private void entityVoiceSelected(object sender, EventArgs e)
        {
            GameBase.ptr.AudioManager.VoiceEnabled = !GameBase.ptr.AudioManager.VoiceEnabled;
            entityVoice.SetText(GetVoiceString());
        }

        private void entityVibrationSelected(object sender, EventArgs e)
        {
            GameBase.ptr.Vibration = !GameBase.ptr.Vibration;
            entityVibration.SetText(GetVibrationString());
        }

        private void entityDifficultySelected(object sender, EventArgs e)
        {
            // Cycles Easy → Medium → Hard → Easy. Any other value is left as it is.
            switch (GameBase.ptr.Difficulty)
            {
                case Difficulty.Easy:
                    GameBase.ptr.Difficulty = Difficulty.Medium;
                    break;
                case Difficulty.Medium:
                    GameBase.ptr.Difficulty = Difficulty.Hard;
                    break;
                case Difficulty.Hard:
                    GameBase.ptr.Difficulty = Difficulty.Easy;
                    break;
            }

            entityDifficulty.SetText(GetDifficultyString());
        }

        private void PurchaseMenuEntrySelected(object sender, EventArgs e)
        {
            Purchase.ShowPurchaseScreen(GameBase.ptr.InputState.ActivePlayerIndex());
        }

        private void BackMenuEntrySelected(object sender, EventArgs e)
        {
            // Only marks the screen for removal and fades the background. The rest of the cleanup
            // is done in OnExit.
            deleteMe = true;

            if (entityScreenBackground != null)
            {
                entityScreenBackground.FadeOutAndDieToRight();
            }
        }

        private void QuitGameEntrySelected(object sender, EventArgs e)
        {
            GameBase.ptr.AddScreen(new DwOptionsQuitConfirmationScreen());
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            menu.Update(gameTime);

            // This screen updates the Screen and ScreenHud managers itself, so its title and
            // background keep animating while it is shown.
            GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Screen].Update(gameTime);
            GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.ScreenHud].Update(gameTime);

            // Closes the options screen when the map reaches game over while it is open.
            if (GameBase.ptr.MapManager != null && GameBase.ptr.MapManager.state == MapManager.State.GameOver)
            {
                deleteMe = true;
                entityTitle.FadeOutAndDieToRight();
            }

            // The buy entry has been added but buying is no longer possible, so the menu is
            // rebuilt without it. The rebuild also drops the difficulty entry, because that entry
            // needs the same purchase check.
            if (!Purchase.CanPlayerBuyGame(GameBase.ptr.InputState.ActivePlayerIndex())
                && purchaseGameMenuAdded)
            {
                InitMenu();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            menu.Draw(spriteBatch);
        }


        public override bool HandleInput(InputState input)
        {
            // Input goes to the base screen first, then the menu, and only then to the back check.
            if (base.HandleInput(input))
            {
                return true;
            }

            if (menu.HandleInput(input))
            {
                return true;
            }

            // Back or B closes the screen with the same fades as OnExit.
            if (input.IsSelectBack() || input.IsNewButtonPress(Buttons.B))
            {
                deleteMe = true;
                if (entityScreenBackground != null)
                {
                    entityScreenBackground.FadeAndDie();
                }
                entityTitle.FadeOutAndDieToRight();

                return true;
            }

            return false;
        }

        public override void OnExit()
        {
            // Bloom is only switched off when returning to the paused game.
            if (ScreenType.GamePause == previousScreenType)
            {
                GameBase.ptr.BloomManager.Active = false;
            }

            deleteMe = true;
            if (entityScreenBackground != null)
            {
                entityScreenBackground.FadeAndDie();
            }
            entityTitle.FadeOutAndDieToRight();
            base.OnExit();

            // Saves the settings on every exit by writing a new DwStorage to the named container.
            GameBase.ptr.Storage.Write(new DwStorage(), GameBase.ptr.storageContainerName());

        }

        /// <summary>
        /// Reports the type of the screen it was opened from, not a type of its own.
        /// </summary>
        public override ScreenType Type() { return previousScreenType; }

        public override bool IsPopup()
        {
            return true;
        }
    }
}

/*
 * Shows a timed logo splash. The constructor paints a white background sprite into the foreground
 * entity list and starts the theme music, and Update drives everything else from a millisecond
 * counter. About 200 ms in, the logo sprite is built and slides in. Past 3000 ms the screen flags
 * itself for deletion, and OnExit then fades both sprites out over 750 ms. Update also ticks the
 * shared foreground list, so the fades set up here advance with this screen's updates.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using _Core;

namespace _Game
{
    class CompanyLogoScreen : GameScreen
    {
		Entity entityScreenBackground;
		Entity entityLogo;

        SpriteSheet spriteSheet;
        /// <summary>
        /// Milliseconds summed across Update calls; it gates both logo creation and screen removal.
        /// </summary>
        int logoTime;

        public CompanyLogoScreen()
        {
			GameBase.ptr.Resolution.SetBackgroundColor(Color.White);

			Texture2D texture = GameBase.ptr.TextureManager.Get("textures/backgrounds/empty_screen_texture");
			entityScreenBackground = EntityFactory.CreateSprite(string.Empty, texture);
			entityScreenBackground.Color = Color.White;
			GameBase.ptr.EntityManagerContainer[(int)EntityListName.Foreground].Add(entityScreenBackground);

            GameBase.ptr.AudioManager.PlayMusic("Zodiac_MainTheme");
        }

        public override void LoadContent()
        {
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        private void CreateLogo()
        {
            if (entityLogo == null)
            {
                SpriteSheetDB spriteSheetDB = GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB;
                spriteSheet = spriteSheetDB.GetSpriteSheetFromTextureName("MelveDorCompanyLogo");
                entityLogo = EntityFactory.CreateSprite("logo", "MelveDorCompanyLogo", Resolution.Centre(), 0.0f);
                Rectangle src = spriteSheet.SourceRectangle("MelveDorCompanyLogo");
                // Putting the origin at the centre of the source rectangle centres the sprite on
                // Resolution.Centre(); a 400x200 frame gets origin (200, 100).
                entityLogo.Origin = Temp.Vector2(src.Width / 2f, src.Height / 2f);
                entityLogo.FadeInFromLeft(500);
                GameBase.ptr.EntityManagerContainer[(int)EntityListName.Foreground].Add(entityLogo);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            GameBase.ptr.EntityManagerContainer[(int)EntityListName.Foreground].Update(gameTime);

            // Adds the milliseconds component of this frame's elapsed TimeSpan.
            logoTime += gameTime.ElapsedGameTime.Milliseconds;
			if (logoTime > 3000)
			{
				deleteMe = true;
			}
			else if (logoTime > 200 && entityLogo == null)
			{
				// With 16 ms frames the counter first passes 200 at 208, on the 13th frame.
				// CreateLogo sets entityLogo, so this branch, including the save-file check, runs
				// once.
				CreateLogo();

				// With no save file found, music, sound effects and voice are switched on as
				// defaults.
				if (!GameBase.ptr.Storage.FoundSaveFile())
				{
					// first time playing, default the option as enabled
					GameBase.ptr.AudioManager.MusicEnabled = true;
					GameBase.ptr.AudioManager.SoundEffectsEnabled = true;
					GameBase.ptr.AudioManager.VoiceEnabled = true;
				}
			}
        }

        public override void OnExit()
        {
            int time = 750;
            entityScreenBackground.FadeAndDie(time);
			// The logo does not exist yet if the screen exits before the 200 ms mark.
			if (entityLogo != null) entityLogo.FadeOutAndDieToRight(time);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        public override bool HandleInput(InputState input)
        {
            if (base.HandleInput(input)) return true;

            return false;
        }

        public override ScreenType Type()
        {
            return ScreenType.CompanyLogo;
        }

        public override void OnEnter()
        {
            GameBase.ptr.BloomManager.Active = false;
        }
    }
}

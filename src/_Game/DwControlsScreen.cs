/*
 * Shows a popup controls screen with a title, a centred controller image and a BACK button, all
 * built in the constructor and registered with two shared entity managers. Every created entity is
 * also kept in entityList so OnExit can fade them all out together. The game loop drives the
 * screen through Update, Draw and HandleInput, which forward to those managers. Pressing B or
 * Escape on the button runs OnBack, which exits the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using _Core;

namespace _Game
{
	internal class DwControlsScreen : GameScreen
	{
        /// <summary>
        /// Holds each entity the constructor creates, whichever manager it went into, so OnExit can
        /// fade every one of them out.
        /// </summary>
        List<Entity> entityList = new List<Entity>();

        public DwControlsScreen()
		{
            // Stops any gamepad rumble for the active player while the screen is open.
            GamePad.SetVibration(GameBase.ptr.InputState.ActivePlayerIndex(), 0f, 0f);

            (GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB).Get("ui");
            Entity entity = null;

            Texture2D texture;
            string str;

            // The dimmed backdrop and stopping the player happen only when a map is loaded;
            // without one the screen shows just the title, image and button.
            if (GameBase.ptr.MapManager != null)
			{
				GameBase.ptr.MapManager.Player.StopMoving();

				texture = GameBase.ptr.TextureManager.Get("textures/backgrounds/empty_screen_texture");
                entity = EntityFactory.CreateSprite(string.Empty, texture);
                entity.Color = UIHelper.screenBackgroundColor;
                entity.Alpha = 0f;
                // Starts fully transparent and fades up to the shared background alpha over a
                // duration of 250 as Fade measures it.
                entity.Fade(250, UIHelper.entityBackGroundAlpha);
				GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.PANELS].Add(entity);
                entityList.Add(entity);
            }

			entity = EntityFactory.CreateText("", FontType.FONT17, Temp.Vector2(Resolution.WidthHalf, Resolution.SafeAreaYOffset + 40), "CONTROLS", Color.White, Vector2.Zero, TextProperties.TEXT_ALIGN_CENTER);
			entity.FadeInFromLeft();
			entityList.Add(entity);
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.PANELS].Add(entity);

			entity = EntityFactory.CreateSprite(string.Empty, GameBase.ptr.TextureManager.Get("textures/ui/controller", Temp.Point(300, 300), Color.White), Temp.Vector2(Resolution.WidthHalf, Resolution.HeightHalf), Vector2.Zero);
			entity.SetOriginCentreOfTexture();
			entity.FadeIn();
			entityList.Add(entity);
			// The controller image goes into PANELS_UI_BUTTON, which Update and Draw service but
			// HandleInput does not.
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.PANELS_UI_BUTTON].Add(entity);

			FontType fontType = FontType.SMALL2_WHITE;
			str = "BACK";
			Buttons btn = Buttons.B;
			// Places the button 50 above the bottom safe-area margin; for example, a height of 720
			// and an offset of 30 give y = 640.
			float y = Resolution.Height - Resolution.SafeAreaYOffset - 50;

			// B on the gamepad and Escape on the keyboard both invoke OnBack, and the button sits
			// 100 left of the screen centre.
			entity = EntityFactory.CreateUIButton(string.Empty, GameBase.ptr.ButtonToTextureName(btn), new Vector2(Resolution.WidthHalf - 100f, y), str, btn, Microsoft.Xna.Framework.Input.Keys.Escape, new System.EventHandler(this.OnBack), false, fontType, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(str, fontType, btn));
			entity.FadeIn();
			entityList.Add(entity);
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.PANELS].Add(entity);
		}
		public void OnBack(object sender, System.EventArgs args)
		{
			OnExit();
		}
		public override void OnExit()
		{
			base.OnExit();
            // Setting deleteMe marks the screen for removal, while its entities fade out to the
            // right on their own.
            deleteMe = true;

			foreach (Entity entity in entityList)
			{
                entity.FadeOutAndDieToRight();
            }
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.PANELS].Update(gameTime);
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.PANELS_UI_BUTTON].Update(gameTime);
		}
		public override void Draw(SpriteBatch spriteBatch)
		{
			base.Draw(spriteBatch);

			GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.PANELS].Draw(spriteBatch);
			GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.PANELS_UI_BUTTON].Draw(spriteBatch);
		}
		public override bool HandleInput(InputState input)
		{
			if (base.HandleInput(input))
			{
				return true;
			}
			// Only the PANELS manager receives input, which is where the BACK button was added.
			return GameBase.ptr.EntityManagerContainer[(int)EntityManagerName.PANELS].HandleInput(input);
		}
		public override bool IsPopup()
		{
			// Reports this screen as a popup to the screen system.
			return true;
		}
		public override ScreenType Type()
		{
			return ScreenType.OPTION;
		}
	}
}

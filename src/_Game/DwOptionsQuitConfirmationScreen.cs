/*
 * Shows a modal popup that asks whether to quit the game. The constructor adds a dimmed
 * full-screen backdrop, a centred panel, a message and two buttons to the UI entity manager. B
 * closes the popup; A stops all sounds, switches the map manager to the main menu state and then
 * closes it the same way. OnExit marks the screen for deletion and fades its entities out.
 */
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Game
{
    class DwOptionsQuitConfirmationScreen : GameScreen
    {
        /// <summary>
        /// Each entity is created in the constructor and removed or faded out in OnExit.
        /// </summary>
        Entity entityScreenBackground;
        Entity entityBackground;
        Entity entityButtonQuit;
        Entity entityButtonBack;
        Entity entityText;

        public DwOptionsQuitConfirmationScreen()
		{
            Texture2D empty = GameBase.ptr.TextureManager.Get("textures/backgrounds/empty_screen_texture");
            // A full-screen sprite that fades from alpha 0 to the shared backdrop alpha over 250
            // ms, dimming whatever is behind the popup.
            entityScreenBackground = EntityFactory.CreateSprite(string.Empty, empty);
            entityScreenBackground.Color = UIHelper.screenBackgroundColor;
            entityScreenBackground.Alpha = 0;
            entityScreenBackground.Fade(250, UIHelper.entityBackGroundAlpha);
            GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI].Add(entityScreenBackground);

            Vector2 screenCentre = new Vector2(Resolution.WidthHalf, Resolution.HeightHalf);
            // The panel texture is requested at 450 by 225, and its origin is set to half its size
            // so it is drawn centred on the screen.
            Texture2D textureBackground = GameBase.ptr.TextureManager.Get("textures/panels/ui_blank_panel_large", new Point(450, 225), UIHelper.panelColor);
            entityBackground = EntityFactory.CreateSprite("background", textureBackground, screenCentre, new Vector2(textureBackground.Width / 2, textureBackground.Height / 2));
            entityBackground.FadeIn();
            entityBackground.Color = UIHelper.panelColor;
            entityBackground.DropShadowOffset = 10;
            GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI].Add(entityBackground);

            FontType font = FontType.DIGITAL_25;

            Buttons buttonType = Buttons.A;
            UIKeyboardKey key = UIHelper.ButtonToKey(buttonType);
            string text = "QUIT GAME";
            // The buttons sit on the panel's bottom edge. For a width of 450, 450 / 4 gives 112
            // with integer division, so Quit sits at centre x minus 112 and Back, 200 further
            // right, at centre x plus 88, both at centre y plus 112.
            entityButtonQuit = EntityFactory.CreateUIButton(string.Empty, GameBase.ptr.FloatingButtonInputHandlerToTextureName(buttonType), Temp.Vector2(screenCentre.X - textureBackground.Width / 4, screenCentre.Y + textureBackground.Height / 2), text, buttonType, key, null, false, font, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(text, font, buttonType));
            GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI].Add(entityButtonQuit);

            int textXDistanceFromCenter = 200;
            buttonType = Buttons.B;
            key = UIHelper.ButtonToKey(buttonType);
            text = "BACK";
            entityButtonBack = EntityFactory.CreateUIButton(string.Empty, GameBase.ptr.FloatingButtonInputHandlerToTextureName(buttonType), Temp.Vector2(textXDistanceFromCenter + (screenCentre.X - textureBackground.Width / 4), screenCentre.Y + textureBackground.Height / 2), text, buttonType, key, null, false, font, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(text, font, buttonType));
            GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI].Add(entityButtonBack);

            entityText = EntityFactory.CreateText("item text", FontType.DIGITAL_25, screenCentre, "Do you really want to quit the game?\n\nYou will lose all progress in this chapter", UIHelper.panelTextColor, Vector2.Zero, TextProperties.DROP_SHADOW);
            GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI].Add(entityText);
        }

        public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

            // Updates the whole UI entity manager, not just this screen's entities.
            GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI].Update(gameTime);
		}

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.UI].Draw(spriteBatch);
        }

        public override bool HandleInput(InputState input)
        {
            
            // B is checked before A. Both return true, so the base handler never sees either
            // button.
            if (input.IsSelectB())
            {
                this.OnExit();
                return true;
            }

            if (input.IsSelectA())
            {
                GameBase.ptr.AudioManager.StopAllSounds();
                // Stops all audio before setting the main menu state, then closes the popup just
                // as Back does.
                GameBase.ptr.MapManager.state = MapManager.State.MAIN_MENU;
                this.OnExit();
                return true;
            }

            // Any other input goes to the base screen.
            if (base.HandleInput(input))
            {
                return true;
            }

            return false;
        }

        public override void OnExit()
        {
            // The backdrop is deleted immediately, while the panel, buttons and text fade out to
            // the right.
            deleteMe = true;
            if (entityScreenBackground != null)
            {
                entityScreenBackground.State.deleteMe(true);
                entityBackground.FadeOutAndDieToRight();
                entityButtonQuit.FadeOutAndDieToRight();
                entityButtonBack.FadeOutAndDieToRight();
                entityText.FadeOutAndDieToRight();
            }

            // Picks a new background index from the random generator, called with 5.
            GameBase.ptr.BackgroundIndex = GameBase.ptr.Rand.GetInt(5);

            base.OnExit();
        }

        public override ScreenType Type()
        {
            // Reports this screen as a confirmation popup.
            return ScreenType.CONFIRM;
        }

        public override bool IsPopup()
        {
            return true;
        }
    }
}

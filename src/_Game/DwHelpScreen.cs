/*
 * A popup screen that shows gameplay hints across numPages pages, with up to three icon-and-text
 * blocks per page. The constructor builds the fixed entities: a faded background when a map is
 * running, the title, and the Back and Next Page buttons. They go into entityList and are
 * registered with the ScreenPopups entity manager. Hint entities are kept apart in
 * entityHintsList, so UpdateHintEntities can fade out and rebuild one page without touching the
 * fixed ones. OnNextPage advances and wraps pageNumber, retitles its button, and rebuilds the
 * hints. Update, Draw and HandleInput drive the ScreenPopups and ScreenPopupsText managers, and
 * OnExit fades out both lists.
 */
using System.Collections.Generic;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Game
{
    /// <summary>
    /// Hint pages.
    /// </summary>
    internal class DwHelpScreen : GameScreen
    {
        /// <summary>
        /// Must match the number of cases in UpdateHintEntities, so pageNumber cycles 0 to 3; a
        /// page with no case would show no hints.
        /// </summary>
        private const int numPages = 4;
        /// <summary>
        /// Kept so OnNextPage can change its text after each page turn.
        /// </summary>
        private Entity entityNextPageButton;
        /// <summary>
        /// Static, so one 100x100 white texture is created on first construction and shared by
        /// every later instance as the square behind each hint icon.
        /// </summary>
        private static Texture2D loadoutBackgroundTexture;
        /// <summary>
        /// Reset for each page and used by AddInstructionBlock to stack blocks vertically.
        /// </summary>
        private int numAdviceParagraphs;
        /// <summary>
        /// Zero-based current page, starting at 0 so the first page is built in the constructor.
        /// </summary>
        private int pageNumber;
        /// <summary>
        /// Fixed entities that survive page changes; they are faded out only in OnExit.
        /// </summary>
        private List<Entity> entityList = new List<Entity>();
        /// <summary>
        /// Entities for the current page only; they are replaced on every page change.
        /// </summary>
        private List<Entity> entityHintsList = new List<Entity>();

        public DwHelpScreen()
        {
            // stop the controller vibrating when we return to menu
            GamePad.SetVibration(GameBase.ptr.InputState.ActivePlayerIndex(), 0, 0);
            
            var spriteSheetDB = GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB;
            var uiSpriteSheet = spriteSheetDB.Get("ui");
            // The shared texture is created only when no earlier instance has made it.
            if (loadoutBackgroundTexture == null)
            {
                loadoutBackgroundTexture = _Core.TextureHelper.CreateTexture(GameBase.ptr.GraphicsDevice, 100, 100, Color.White);
            }

            Entity entity = null;

            // if the game is running add a faded background (otherwise we are at splash screen of main menu)
            if (GameBase.ptr.MapManager != null)
            {
                // stop the player moving while the menu is shown
                GameBase.ptr.MapManager.Player.StopMoving();

                string textureName = "textures/backgrounds/empty_screen_texture";
                var texture = GameBase.ptr.TextureManager.Get(textureName);
                entity = EntityFactory.CreateSprite(string.Empty, texture);
                entity.Color = UIHelper.screenBackgroundColor;
                entity.Alpha = 0;
                // Added to entityList so the loop below fades it in and registers it with the
                // other fixed entities.
                entityList.Add(entity);
            }

            // title

            entity = EntityFactory.CreateText(string.Empty, FontType.TextExtraLargeOutline,
                Temp.Vector2(Resolution.WidthHalf, Resolution.SafeAreaYOffset+40), "HELP", Color.White,
                Vector2.Zero, TextProperties.Centred);
            entityList.Add(entity);

            // buttons

            var font = FontType.TextMediumOutline;

            // Both buttons share yPos, 50 px above the bottom safe area: Back sits 300 px left of
            // centre and Next Page 100 px right. Back answers gamepad B or Escape.
            string title = "BACK";
            var buttonID = Buttons.B;
            float yPos = Resolution.Height - Resolution.SafeAreaYOffset - 50;
            entity = EntityFactory.CreateUIButton(string.Empty, GameBase.ptr.ButtonToTextureName(buttonID), 
                Temp.Vector2(Resolution.WidthHalf - 300, yPos), title, 
                buttonID, Keys.Escape, OnBack, false, font, Vector2.Zero, 
                GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(title, font, buttonID));
            entityList.Add(entity);

            // This string is only used to measure the button through GetTextSize; the displayed
            // text is replaced right after by NextPageTitle's padded form, for example "      NEXT
            // PAGE (1/4)".
            title = "NEXT PAGE (1/" + (numPages);
            buttonID = Buttons.A;
            entityNextPageButton = EntityFactory.CreateUIButton(string.Empty, GameBase.ptr.ButtonToTextureName(buttonID),
                Temp.Vector2(Resolution.WidthHalf + 100, yPos), title,
                buttonID, Keys.A, OnNextPage, false, font, Vector2.Zero,
                GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(title, font, buttonID));
            entityNextPageButton.SetText(NextPageTitle());
            entityList.Add(entityNextPageButton);

            // Registering with the ScreenPopups manager is what lets this screen's Update, Draw
            // and HandleInput reach these entities.
            foreach (var e in entityList)
            {
                e.FadeInFromLeft();
                GameBase.ptr.EntityManagerContainer[(int)EntityType.ScreenPopups].Add(e);
            }

            // pageNumber is still 0 here, so page one's hints are built once the fixed entities
            // exist.
            UpdateHintEntities();
        }

        /// <summary>
        /// Fades out and forgets the previous page's entities, resets the block counter, adds
        /// blocks for the current pageNumber, then fades in and registers the new ones.
        /// </summary>
        private void UpdateHintEntities()
        {
            foreach (var e in entityHintsList)
            {
                e.FadeOutAndDieToRight();
            }
            // Cleared after the fade-out calls, so only the new page's entities are tracked; the
            // old ones are left to their fade-out.
            entityHintsList.Clear();

            // Reset so the page's first block is placed at y = 180 again.
            numAdviceParagraphs = 0;
            // A pageNumber with no matching case adds no blocks, leaving the page empty.
            switch (pageNumber)
            {
                case 0:
                    AddInstructionBlock("ui_icon_map", "Each chapter contains several levels. Once you complete a chapter, you unlock the next chapter in the story. If you die during a chapter, you must start again from the beginning.");
                    AddInstructionBlock("ui_icon_health", "A health pack can be used to restore the health of yourself or any of your wounded allies. However, you must be quick when healing allies otherwise after a short time they cannot be revived.");
                    AddInstructionBlock("ui_icon_syringe", "Humans can be infected when they are attacked by zombies. If a human is flashing they are infected by the virus, and when they turn green they are just about to change into a zombie.");
                    break;
                case 1:
                    AddInstructionBlock("ui_icon_key", "Locked doors can be opened by finding keys, entering the correct door code or by simply blowing them open using explosives. Some doors can never be opened.");
                    AddInstructionBlock("ui_icon_map", "Some allies can be instructed to follow you or wait behind. Use squads carefully, such as ordering them to wait in good positions so you can lead the enemy into their crossfire.");
                    AddInstructionBlock("ui_icon_money", "Money can be collected either from corpses, tills or gambling machines. Survivors may offer you weapons, ammo, health and armor... for a price.");
                    break;
                case 2:
                    AddInstructionBlock("ui_icon_ammo_bullet", "All ranged weapons expend ammunition at different rates. Ammunition can be gathered from corpses. Melee weapons do not use ammunition and can be used as a last resort.");
                    AddInstructionBlock("ui_icon_weapon_knife", "When in stealth mode you move more slowly. However you also make less noise allowing you to sneak up behind enemies and kill them. Zombies are attracted by sounds such as gunfire.");
                    AddInstructionBlock("ui_icon_laser_sight", "The laser sight will help aiming accuracy. When the laser spot is large it indicates a headshot. Headshots are always one-shot kills and will help you conserve ammunition.");
                    break;
                case 3:
                    AddInstructionBlock("ui_icon_ammo_bullet", "Ammunition caches may be found in certain areas. You must complete the minigame to open the container to get the ammunition. You get one chance per container.");
                    AddInstructionBlock("ui_icon_key", "Search dead bodies for items such as keys and ammunition. When you kill a zombie and their body does not fade to gray this indicates that they can be examined for items.");
                    AddInstructionBlock("ui_icon_map", "Your current mission objective changes as you progress through each level. Check the inventory screen to see what you need to do next.");
                    break;
            }

            // New hints get the same fade-in and registration as the fixed entities.
            foreach (var e in entityHintsList)
            {
                e.FadeInFromLeft();
                GameBase.ptr.EntityManagerContainer[(int)EntityType.ScreenPopups].Add(e);
            }
        }

        /// <summary>
        /// Appends one hint block to entityHintsList: an optional backing square and icon, then the
        /// wrapped text.
        /// </summary>
        private void AddInstructionBlock(string textureName, string text)
        {
            // The block's slot is read before the increment, so the blocks of a page land at y =
            // 180, 315 and 450 for indices 0, 1 and 2; x is 50 px inside the safe area.
            var tempPosition = new Vector2(Resolution.SafeAreaXOffset + 50, 180 + (numAdviceParagraphs * 135));
            ++numAdviceParagraphs;
            // Character width passed to StringHelper.Wrap for the hint text.
            const int lineLength = 60;

            // A null or empty icon name skips the square and icon, and the text then starts at the
            // block's own x.
            if (!string.IsNullOrEmpty(textureName))
            {
                // The white square is created at the origin and then moved to the block position;
                // it is added to the list before the icon.
                var entity = EntityFactory.CreateSprite(string.Empty, loadoutBackgroundTexture, Vector2.Zero);
                entity.Position = tempPosition;
                entityHintsList.Add(entity);
                entityHintsList.Add(EntityFactory.CreateSprite(string.Empty, textureName, tempPosition, 0));
                // Shifts the text 110 px right to clear the icon.
                tempPosition.X += 110;
            }

            entityHintsList.Add(EntityFactory.CreateText(string.Empty, FontType.TextSmallOutline, tempPosition, StringHelper.Wrap(text, lineLength), Color.White));
        }

        /// <summary>
        /// Bound to gamepad B and Escape in the constructor; it closes the screen through OnExit.
        /// </summary>
        public void OnBack(object sender, System.EventArgs args)
        {
            OnExit();
        }

        private string NextPageTitle()
        {
            // Shows a one-based page number behind leading spaces, so pageNumber 2 gives "(3/4)".
            return "      NEXT PAGE (" + (pageNumber+1) + "/" + numPages + ")";
        }

        public void OnNextPage(object sender, System.EventArgs args)
        {
            ++pageNumber;
            // Wraps round: pressing Next on page index 3 makes it 4, which equals numPages, so it
            // resets to 0.
            if (pageNumber == numPages)
            {
                pageNumber = 0;
            }

            // The button text is updated before the hint entities are rebuilt.
            entityNextPageButton.SetText(NextPageTitle());

            UpdateHintEntities();
        }

        public override void OnExit()
        {
            base.OnExit();
            // Sets the inherited deleteMe flag after the base exit handling has run.
            deleteMe = true;
            
            foreach (var e in entityList)
            {
                e.FadeOutAndDieToRight();
            }
            
            // The current page's hints are faded out along with the fixed entities.
            foreach (var e in entityHintsList)
            {
                e.FadeOutAndDieToRight();
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Both popup managers are updated, though this screen adds its entities only to
            // ScreenPopups.
            GameBase.ptr.EntityManagerContainer[(int)EntityType.ScreenPopups].Update(gameTime);
            GameBase.ptr.EntityManagerContainer[(int)EntityType.ScreenPopupsText].Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            
            GameBase.ptr.EntityManagerContainer[(int)EntityType.ScreenPopups].Draw(spriteBatch);
            GameBase.ptr.EntityManagerContainer[(int)EntityType.ScreenPopupsText].Draw(spriteBatch);
        }

        public override bool HandleInput(InputState input)
        {
            // The base handler gets first refusal; if it consumes the input, the buttons never see
            // it.
            if (base.HandleInput(input))
            {
                return true;
            }

            // Button presses reach OnBack and OnNextPage through the ScreenPopups manager, where
            // the buttons were registered.
            return GameBase.ptr.EntityManagerContainer[(int)EntityType.ScreenPopups].HandleInput(input);
        }
        
        public override bool IsPopup()
        {
            return true;
        }

        public override ScreenType Type()
        {
            return ScreenType.OptionsMenu;
        }
    }
}

/*
 * Shows a popup screen that pages through a credits page and several promotional pages, each made
 * of a title, a body text and, where a texture name is set, box art, with EXIT and NEXT buttons at
 * the bottom. The constructor builds the title, then the first page through OnChangePage, then the
 * two buttons. NEXT advances page and calls OnChangePage, which fades out the previous body and
 * box art and creates new ones. Every created entity goes both into the entities list and into a
 * UI entity manager. Update, Draw and HandleInput work through those managers, while OnBack and
 * OnExit walk the list to fade everything out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using _Core;

namespace _Game
{
    class DwCreditsScreen : GameScreen
    {
        /// <summary>
        /// The order of the members is the paging order; Max is a sentinel one past the last page
        /// and is never shown, because OnContinue wraps to Credits when it reaches it.
        /// </summary>
        enum Page
        {
            Credits,
            HalloweenScream,
            HalloweenScream2,
            SpaceVixens,
            Pirates,
            BrainJump,
            ChristmasCarnage,
            Max,
        }

        /// <summary>
        /// Holds every entity this screen has created, including titles and page bodies that were
        /// already faded out, so OnBack and OnExit reach all of them.
        /// </summary>
        List<Entity> entities = new List<Entity>();
        /// <summary>
        /// The current title, body and box art; InitTitleText and OnChangePage fade out the old
        /// entity before replacing the reference.
        /// </summary>
        Entity entityTitle;
        Entity entityText;
        Entity entityBoxArt;
        SpriteSheet spriteSheet;
        /// <summary>
        /// Starts at Credits, the enum's zero default.
        /// </summary>
        Page page;

        public DwCreditsScreen()
        {
            // The title is built first; the InitTitleText call inside OnChangePage then finds the
            // same heading and returns early, so only one title entity exists.
            InitTitleText();

            spriteSheet = (GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB).Get("ui");
            OnChangePage();

            FontType fontType = FontType.MenuSmall;
            string msg = "EXIT";
            // Both buttons share this row, 50 pixels above the bottom safe-area margin; with a
            // height of 720 and an offset of 36, for example, y is 634.
            float y = Resolution.Height - Resolution.SafeAreaYOffset - 50;
            Buttons button = Buttons.B;
            // EXIT sits 150 pixels left of centre, answers the B button or Escape, and calls
            // OnBack.
            Entity entity = EntityFactory.CreateUIButton("ui_back", GameBase.ptr.ButtonToTextureName(button), Temp.Vector2(Resolution.WidthHalf - 150, y), msg, button, Keys.Escape, OnBack, false, fontType, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(msg, fontType, button));
            entity.FadeInFromLeft();
            entities.Add(entity);
            // Registering in UI_CREDITS is what lets Update, Draw and HandleInput reach the
            // button.
            GameBase.ptr.EntityManagerContainer[(int)_EntityManager.UI_CREDITS].Add(entity);

            msg = "NEXT";
            button = Buttons.A;
            // NEXT mirrors EXIT 150 pixels right of centre, answers A or Enter, and calls
            // OnContinue.
            entity = EntityFactory.CreateUIButton("ui_next", GameBase.ptr.ButtonToTextureName(button), Temp.Vector2(Resolution.WidthHalf + 150, y), msg, button, Keys.Enter, OnContinue, false, fontType, Vector2.Zero, GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(msg, fontType, button));
            entity.FadeInFromLeft();
            entities.Add(entity);
            GameBase.ptr.EntityManagerContainer[(int)_EntityManager.UI_CREDITS].Add(entity);
        }

        /// <summary>
        /// Only the Credits page has its own heading; all promotional pages share one string, which
        /// lets InitTitleText keep the same title entity while paging between them.
        /// </summary>
        string GetTitleString()
        {
            if (page == Page.Credits)
            {
                return "Credits";
            }
            return "Also available from Redfern Studio...";
        }

        /// <summary>
        /// Handler for the EXIT button: sets the inherited deleteMe flag and fades out every entity
        /// in the list, current or already replaced.
        /// </summary>
        public void OnBack(object sender, EventArgs args)
        {
            deleteMe = true;

            foreach (Entity entity in entities)
            {
                entity.FadeOutAndDieToRight();
            }
        }

        void InitTitleText()
        {
            string s = GetTitleString();
            // On the first call there is no title, so one is always made; later calls with an
            // unchanged heading return early, so going from one promotional page to the next
            // causes no title fade.
            if (entityTitle != null)
            {
                if (entityTitle.GetText() == s)
                {
                    return;
                }
                // The old title fades out but stays in entities.
                entityTitle.FadeOutAndDieToRight();
            }

            // Centred horizontally, 50 pixels below the top safe-area margin.
            entityTitle = EntityFactory.CreateText("title", FontType.MenuLarge, Temp.Vector2(Resolution.WidthHalf, Resolution.SafeAreaYOffset + 50), GetTitleString(), Color.White, Vector2.Zero, TextProperties.Centered);
            entityTitle.FadeInFromLeft();
            entities.Add(entityTitle);
            GameBase.ptr.EntityManagerContainer[(int)_EntityManager.UI_CREDITS].Add(entityTitle);
        }

        /// <summary>
        /// Rebuilds the page named by page: refreshes the title, fades out the previous body and
        /// box art, picks a texture name and body text, then creates the new entities.
        /// </summary>
        void OnChangePage()
        {
            // Set title
            InitTitleText();

            // Remove entities
            if (entityText != null)
            {
                // On the constructor's first call both entityText and entityBoxArt are still null,
                // so nothing is faded.
                entityText.FadeOutAndDieToRight();
            }

            if (entityBoxArt != null)
            {
                entityBoxArt.FadeOutAndDieToRight();
            }

            // Both stay empty if the default branch meets a GameSettings.game value it does not
            // list; then no box art is made, and the body entity is created with empty text.
            string boxArtName = string.Empty;
            string text = string.Empty;

            // Each promotional page sets a texture name under textures/box_art/ and its own text;
            // Credits, and the never-reached Max, fall to default.
            switch (page)
            {
                case Page.HalloweenScream:
                    {
                        boxArtName = "large_halloween_scream_boxart";
                        text =
                            "\"Halloween Scream\" Available now!\n\n" +
                            "\"Classy Interactive Storytelling At It's Finest\"\n            OtakudGameReviews\n\n" +
                            "\"A good game to play while waiting around for\ntrick-or-treaters to come to your door\"" +
                            " Examiner\n\n" +
                            "\"At just one dollar you have no excuse not to buy this game\"\n" +
                            "            GameMuse\n";
                    }
                    break;

                case Page.HalloweenScream2:
                    {
                        boxArtName = "large_halloween_scream_2_boxart";
                        text =
                            "\"Halloween Scream 2\"\n\n" +
                            "The sequel to the critically acclaimed Halloween Scream.\n\n" +
                            "At Halloween you must find a way to reverse the family curse...\nor be condemned forever...";
                    }
                    break;

                case Page.Pirates:
                    {
                        boxArtName = "pirates_boxart";
                        text =
                            "\"Pirates! Quest for Booty!\"\n\n" +
                            "- Explore the high seas in this swashbuckling adventure!\n" +
                            "- Voyage to distant and dangerous lands\n" +
                            "- Turn based combat on land and sea\n" +
                            "- Branching story paths\n" +
                            "- Gather resources to upgrade your ship\n" +
                            "- Gamble away your time in rum-soaked taverns\n" +
                            "- Get jiggy with Amazon warrior women\n" +
                            "- programmer art!";
                    }
                    break;

                case Page.BrainJump:
                    {
                        boxArtName = "large_brain_jump_1_boxart";
                        text =
                            "\"Brain Jump 1, 2 and 3\" Available now!\n\n" +
                            "A series of educational puzzles games. Many games\n" +
                            "including Sudoku, anagrams, wordsearch and\n" +
                            "multiple choice.\n\n" +
                            "\"There's a lot of different challenges here and things to\n" +
                            "keep coming back to. Considering the amount of\n" +
                            "content, Brain Jump is excellent value for money.\" VVGTV";
                    }
                    break;

                case Page.ChristmasCarnage:
                    {
                        boxArtName = "large_christmas_carnage_boxart";
                        text =
                            "\"Christmas Carnage\" Available now!\n\n" +
                            "Fight your way past the enemies of Christmas in this\n" +
                            "furious 4 player shooter. Unlock new game modes to reveal\n" +
                            "the TRUE meaning of Christmas!\n\n" +
                            "\"The game is actually pretty challenging, even just on normal\n" +
                            "difficulty.\"        ThisIsXBOX";
                    }
                    break;

                case Page.SpaceVixens:
                    {
                        boxArtName = "large_space_babe_boxart";
                        text =
                            "\"Space Vixens\" Available now!\n\n\n" +
                            "Join the Space Vixens to defend Earth from the alien onslaught!\n\n" +
                            "Battle past 21 levels to unlock new game modes in this\n" +
                            "furious 4 player shooter!";
                    }
                    break;

                default:
                    {
                        // The credits text depends on which game build GameSettings.game names;
                        // both branches fill the {0}.{1} slots from gameVersion and
                        // gameVersionMinor, so 1 and 3 read as v1.3.
                        switch (GameSettings.game)
                        {
                            case GameSettings.Game.DeadWar:
                                {
                                    boxArtName = "dead_war_boxart";
                                    text = string.Format(
                                        "Dead War v{0}.{1} (c)  2014 Redfern Studio\n" +
                                        "Website : redfernstudio.example\n" +
                                        "Email : contact@redfernstudio.example\n" +
                                        "Twitter : @RedfernStudio\n\n" +
                                        "Design, Coding, Graphics : J. Doe\n" +
                                        "Original music : Alex Marsh (sounds.example)\n" +
                                        "Audio FX : freesfx.co.uk\n" +
                                        "Voice acting : Sam Porter (Captain Locke, male Voices)\n" +
                                        "Voice acting : Chris Hale (Kristina Denton)\n" +
                                        "EasyStorage : Robin Vale",
                                        GameSettings.gameVersion, GameSettings.gameVersionMinor
                                    );
                                }
                                break;

                            case GameSettings.Game.DeadWar2:
                                {
                                    boxArtName = "dead_war2_boxart";
                                    text = string.Format(
                                        "Dead War 2 v{0}.{1} (c)  2014 Redfern Studio\n" +
                                        "Website : redfernstudio.example\n" +
                                        "Email : contact@redfernstudio.example\n" +
                                        "Twitter : @RedfernStudio\n\n" +
                                        "Design, Coding, Graphics : J. Doe\n" +
                                        "Original music : Alex Marsh (sounds.example)\n" +
                                        "Audio FX : freesfx.co.uk\n" +
                                        "Fonts : Moire, Brisco Dispatch by Inkwell Type,\nZig by Quill Foundry\n" +
                                        "EasyStorage : Robin Vale",
                                        GameSettings.gameVersion, GameSettings.gameVersionMinor
                                    );
                                }
                                break;
                        }
                    }
                    break;
            }

            // Box art goes into UI_CREDITS2, a different manager from the text and buttons.
            if (boxArtName != string.Empty)
            {
                TextureResource tex_boxart = GameBase.ptr.TextureManager.Get("textures/box_art/" + boxArtName, Temp.Point(219, 300), Color.Violet);
                entityBoxArt = EntityFactory.CreateSprite("boxart", tex_boxart, Temp.Vector2(175, 200), Vector2.Zero);
                entityBoxArt.FadeInFromLeft();
                entities.Add(entityBoxArt);
                GameBase.ptr.EntityManagerContainer[(int)_EntityManager.UI_CREDITS2].Add(entityBoxArt);
            }
            // The body text is always recreated, with its top-left corner at (425, 200), to the
            // right of the box art at (175, 200).
            entityText = EntityFactory.CreateText("game_text", FontType.LabelSmall, Temp.Vector2(425, 200), text, Color.White, Vector2.Zero, TextProperties.SetOriginTopLeft);
            entityText.FadeInFromLeft();
            entities.Add(entityText);
            GameBase.ptr.EntityManagerContainer[(int)_EntityManager.UI_CREDITS].Add(entityText);
        }

        /// <summary>
        /// Handler for NEXT; from ChristmasCarnage the increment gives Max, which resets to
        /// Credits, so the pages cycle endlessly.
        /// </summary>
        public void OnContinue(object sender, EventArgs args)
        {
            page++;
            if (page == Page.Max)
            {
                page = Page.Credits;
            }

            OnChangePage();
        }

        /// <summary>
        /// Updates both credits managers, then the container as a whole.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            GameBase.ptr.EntityManagerContainer[(int)_EntityManager.UI_CREDITS].Update(gameTime);
            GameBase.ptr.EntityManagerContainer[(int)_EntityManager.UI_CREDITS2].Update(gameTime);
            GameBase.ptr.EntityManagerContainer.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
            GameBase.ptr.EntityManagerContainer[(int)_EntityManager.UI_CREDITS].Draw(spriteBatch);
        }

        /// <summary>
        /// The base screen gets input first; only when it does not consume it do the buttons in
        /// UI_CREDITS get a turn, and true means the input was used.
        /// </summary>
        public override bool HandleInput(InputState input)
        {
            if (base.HandleInput(input))
            {
                return true;
            }

            if (GameBase.ptr.EntityManagerContainer[(int)_EntityManager.UI_CREDITS].HandleInput(input))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fades out every tracked entity on exit, as OnBack does.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            foreach (Entity entity in entities)
            {
                entity.FadeOutAndDieToRight();
            }
        }

        public override bool IsPopup()
        {
            return true;
        }

        public override ScreenType Type()
        {
            return ScreenType.Credits;
        }
    }
}

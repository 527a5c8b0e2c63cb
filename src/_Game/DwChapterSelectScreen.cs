/*
 * Runs a chapter-select popup with a row of chapter tiles along the bottom, a title and a
 * two-layer description for the highlighted chapter, and EXIT, difficulty and START buttons. The
 * constructor puts the buttons in UI manager 11, creates one tile per chapter in a private
 * manager, then selects chapter 0 by stepping from -1. Left and right input move the highlight
 * only among unlocked chapters, throttled by inputDelay, and each move recolours the tiles and
 * replaces the description entities. START deletes every entity at once and pushes a chapter
 * screen for selectedChapter, while EXIT only flags this screen for removal.
 */
using System;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Game
{
    internal class DwChapterSelectScreen : GameScreen
    {
        /// <summary>
        /// Milliseconds that must pass after a chapter change before another left or right press is
        /// accepted; Update counts it down toward zero.
        /// </summary>
        private const int inputDelayMax = 200;

        /// <summary>
        /// Slot in GameBase.ptr.EntityManagerContainer holding the buttons, the title and the white
        /// description; the black description goes into the next slot, managerIndexUi + 1 (12).
        /// </summary>
        private const int managerIndexUi = 11;

        /// <summary>
        /// Holds only the chapter tiles, added in ChapterManager order, so selectedChapterIndex
        /// addresses the tile and the chapter with the same number.
        /// </summary>
        private readonly EntityManager entityManagerChapters = new EntityManager();

        private Entity entityChapterDescription;
        /// <summary>
        /// Black copy of entityChapterDescription with the same text, position and scale, kept in
        /// manager 12 rather than 11.
        /// </summary>
        private Entity entityChapterDescription2;
        private Entity entityChapterTitle;
        private Entity entityQuitButton;
        private Entity entitySelectButton;
        private Entity entityDifficulty;

        private Chapter selectedChapter;

        /// <summary>
        /// A value of -1 means nothing is highlighted yet, so ChangeSelectedChapters skips the tile
        /// reset and the constructor's step of +1 lands on chapter 0.
        /// </summary>
        private int selectedChapterIndex = -1;

        private int inputDelay;

        public DwChapterSelectScreen()
        {
            const FontType font = FontType.Hud;

            // build the quit button
            {
                const string text = "EXIT";
                // All three buttons share this y, 50 pixels above the bottom safe area, and differ
                // only in x (250, 500 and 900).
                var y = Resolution.Height - Resolution.SafeAreaYOffset - 50;
                const Buttons button = Buttons.B;
                entityQuitButton = EntityFactory.CreateUIButton(string.Empty, GameBase.ptr.ButtonToTextureName(button),
                    Temp.Vector2(250, y), text, button, Keys.Escape, OnBack, false, font, Vector2.Zero,
                    GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(text, font, button));
            }
            entityQuitButton.FadeInFromLeft();
            GameBase.ptr.EntityManagerContainer[managerIndexUi].Add(entityQuitButton);

            {
                const Buttons button = Buttons.Y;
                var text = GetDifficultyString();
                var y = Resolution.Height - Resolution.SafeAreaYOffset - 50;
                entityDifficulty = EntityFactory.CreateUIButton(string.Empty, GameBase.ptr.ButtonToTextureName(button),
                    Temp.Vector2(500, y), text, button, Keys.Y, entityDifficultySelected, false, font, Vector2.Zero,
                    GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(text, font, button));
            }
            entityDifficulty.SetText(GetDifficultyString());
            entityDifficulty.FadeInFromLeft();
            GameBase.ptr.EntityManagerContainer[managerIndexUi].Add(entityDifficulty);

            // build the select button
            {
                var text = "START";
                const Buttons button = Buttons.A;
                var y = Resolution.Height - Resolution.SafeAreaYOffset - 50;
                entitySelectButton = EntityFactory.CreateUIButton(string.Empty, GameBase.ptr.ButtonToTextureName(button),
                    Temp.Vector2(900, y), text, button, Keys.Enter, OnSelect, false, font, Vector2.Zero,
                    GameBase.ptr.InputState.ActivePlayerIndex(), UIHelper.GetTextSize(text, font, button));
            }

            entitySelectButton.FadeInFromLeft();
            GameBase.ptr.EntityManagerContainer[managerIndexUi].Add(entitySelectButton);

            // The tiles must exist before ChangeSelectedChapters indexes entityManagerChapters.
            InitChapters();

            // Steps from -1 to 0, so the first chapter is highlighted and the title and
            // description entities are created for the first time.
            ChangeSelectedChapters(1);
        }

        /// <summary>
        /// Maps the current difficulty to the Y button's label; any value other than the three
        /// listed falls through to the ERROR label.
        /// </summary>
        private string GetDifficultyString()
        {
            switch (GameBase.ptr.Difficulty)
            {
                case Difficulty.Easy:
                    return "      DIFFICULTY: " + "EASY";

                case Difficulty.Medium:
                    return "      DIFFICULTY: " + "MEDIUM";

                case Difficulty.Hard:
                    return "      DIFFICULTY: " + "HARD";
            }

            return "DIFFICULTY:  " + "ERROR";
        }

        /// <summary>
        /// Y button handler that cycles Easy to Medium to Hard and back to Easy, then refreshes the
        /// label; a value outside the three cases is left as it is.
        /// </summary>
        private void entityDifficultySelected(object sender, EventArgs e)
        {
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

        /// <summary>
        /// Picks the available or the locked tile texture from the unlocked flag, requested at full
        /// screen resolution with a gray tint.
        /// </summary>
        private Texture2D GetChapterTexture(Chapter chap, bool unlocked)
        {
            return GameBase.ptr.TextureManager.Get(
                unlocked ? "textures/chapters/chapter_select_available" : "textures/chapters/chapter_select_locked",
                Temp.Point(Resolution.Width, Resolution.Height), Color.Gray);
        }

        /// <summary>
        /// Tiles sit 140 pixels apart, starting 92 pixels inside the left safe area; index 2 with a
        /// zero offset gives x = 92 + 280 = 372, and every tile shares a y 150 pixels above the
        /// bottom safe area.
        /// </summary>
        private Vector2 GetChapterPosition(int i)
        {
            return Temp.Vector2(Resolution.SafeAreaXOffset + 92 + (i * 140.0f),
                Resolution.Height - (Resolution.SafeAreaYOffset + 150));
        }

        private void InitChapters()
        {
            var index = 0;
            // Treats the running game as a DwGame; index counts chapters in enumeration order, so
            // tile i matches ChapterManager[i].
            foreach (var chap in (GameBase.ptr as DwGame).ChapterManager)
            {
                var unlocked = ChapterUnlocked(index);
                var entityRectangle = EntityFactory.CreateSpriteCentreOrigin(string.Empty,
                    GetChapterTexture(chap, unlocked), GetChapterPosition(index));
                // Locked tiles are tinted red and unlocked ones gray; ChangeSelectedChapters turns
                // the highlighted tile white.
                entityRectangle.Color = !unlocked ? Color.Red : Color.Gray;
                entityManagerChapters.Add(entityRectangle);
                ++index;
            }
        }

        private int NumUnlockedChapters()
        {
            // In trial mode only chapter 0 counts as unlocked, whatever ChapterManager reports.
            if (Purchase.IsTrialMode())
            {
                return 1;
            }

            return (GameBase.ptr as DwGame).ChapterManager
                .NumUnlockedChapters();
        }

        private bool ChapterUnlocked(int chapterIndex)
        {
            // Unlocked chapters form a prefix. With 3 unlocked, indices 0 to 2 are unlocked and
            // index 3 onward is locked.
            return chapterIndex < NumUnlockedChapters();
        }

        private string ChapterTitle()
        {
            return "Chapter " + (selectedChapterIndex + 1);
        }

        /// <summary>
        /// The chapter name is shown only for an unlocked chapter, so a locked chapter's
        /// description text is empty.
        /// </summary>
        private string ChapterTitle2()
        {
            var title = string.Empty;

            if (ChapterUnlocked(selectedChapterIndex))
            {
                title = selectedChapter.Name;
            }

            return title;
        }

        /// <summary>
        /// A step of -1 (moving left) slides new text in from the right; any other step slides it
        /// in from the left.
        /// </summary>
        private void FadeIn(Entity entity, int change)
        {
            if (change == -1)
            {
                entity.FadeInFromRight();
            }
            else
            {
                entity.FadeInFromLeft();
            }
        }

        /// <summary>
        /// Mirrors FadeIn: moving left sends the old text out to the left, otherwise out to the
        /// right, and the entity dies when the fade ends.
        /// </summary>
        private void FadeOut(Entity entity, int change)
        {
            if (change == -1)
            {
                entity.FadeOutAndDieToLeft();
            }
            else
            {
                entity.FadeOutAndDieToRight();
            }
        }

        /// <summary>
        /// Moves the highlight by changeIndex and rebuilds the text for the new chapter; callers
        /// must keep the result between 0 and the last tile, since both entityManagerChapters and
        /// ChapterManager are indexed with it.
        /// </summary>
        private void ChangeSelectedChapters(int changeIndex)
        {
            // reset the previously selected chapter
            if (-1 != selectedChapterIndex)
            {
                // Returns the old tile to gray and normal scale over the same fadeTime used to
                // enlarge the new tile to 1.5.
                entityManagerChapters[selectedChapterIndex].Color = Color.Gray;
                entityManagerChapters[selectedChapterIndex].ScaleTo(Entity.fadeTime, 1.0f);
            }

            selectedChapterIndex += changeIndex;
            selectedChapter = (GameBase.ptr as DwGame).ChapterManager[
                selectedChapterIndex];

            // highlight the new selected chapter
            entityManagerChapters[selectedChapterIndex].Color = Color.White;
            entityManagerChapters[selectedChapterIndex].ScaleTo(Entity.fadeTime, 1.5f);

            // The title entity is created once; after that only its text changes.
            if (entityChapterTitle == null)
            {
                // create for the first time
                entityChapterTitle = EntityFactory.CreateText(string.Empty, FontType.ChapterTitle,
                    Temp.Vector2(Resolution.WidthHalf, 175), ChapterTitle(), Color.White, Vector2.Zero,
                    TextProperties.Align);

                FadeIn(entityChapterTitle, changeIndex);

                GameBase.ptr.EntityManagerContainer[managerIndexUi].Add(entityChapterTitle);
            }
            else
            {
                entityChapterTitle.SetText(ChapterTitle());
            }

            // Descriptions are not updated in place: the old pair animates out and dies while a
            // new pair animates in, so both pairs can be on screen during the transition.
            if (entityChapterDescription != null)
            {
                FadeOut(entityChapterDescription, changeIndex);
                FadeOut(entityChapterDescription2, changeIndex);
            }

            // Both description layers share this scale and position, so the black copy lines up
            // with the white one.
            var scale = 1.5f;

            entityChapterDescription = EntityFactory.CreateText(string.Empty, FontType.ChapterDescription,
                Temp.Vector2(Resolution.WidthHalf, 320), ChapterTitle2(), Color.White, Vector2.Zero,
                TextProperties.Align);
            entityChapterDescription.Scale = scale;
            FadeIn(entityChapterDescription, changeIndex);
            GameBase.ptr.EntityManagerContainer[managerIndexUi].Add(entityChapterDescription);

            entityChapterDescription2 = EntityFactory.CreateText(string.Empty, FontType.ChapterDescription,
                Temp.Vector2(Resolution.WidthHalf, 320), ChapterTitle2(), Color.Black, Vector2.Zero,
                TextProperties.Align);
            entityChapterDescription2.Scale = scale;
            FadeIn(entityChapterDescription2, changeIndex);
            GameBase.ptr.EntityManagerContainer[managerIndexUi + 1].Add(entityChapterDescription2);

            // START is hidden while a locked chapter is highlighted. Navigation stays inside the
            // unlocked range, so this can only happen for the initial chapter 0 when nothing is
            // unlocked.
            entitySelectButton.UiState = ChapterUnlocked(selectedChapterIndex) ? UiState.Normal : UiState.Hidden;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            GameBase.ptr.EntityManagerContainer.Update(gameTime);
            entityManagerChapters.Update(gameTime);

            if (inputDelay > 0)
            {
                // ElapsedGameTime.Milliseconds is the millisecond part of the frame time; at about
                // 16 ms per frame, the 200 ms delay lasts roughly 13 frames.
                inputDelay -= gameTime.ElapsedGameTime.Milliseconds;
            }

            // Manager 12, which holds the black description, is updated here explicitly.
            GameBase.ptr.EntityManagerContainer[managerIndexUi + 1].Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            // Tiles are drawn first, so the UI manager's text and buttons appear over them.
            entityManagerChapters.Draw(spriteBatch);
            GameBase.ptr.EntityManagerContainer[managerIndexUi].Draw(spriteBatch);
        }


        public void OnBack(object sender, EventArgs args)
        {
            // Only flags the screen for removal; unlike OnSelect, it deletes no entities here.
            deleteMe = true;
        }

        public void OnSelect(object sender, EventArgs args)
        {
            // Entities are deleted before the new screen is added, so none of them linger into the
            // chapter screen.
            DeleteEntities();
            deleteMe = true;

            GameBase.ptr.AddScreen(new DwChapterScreen(selectedChapter));
        }

        /// <summary>
        /// Base handling and the UI entities, including the three buttons, get the first chance; if
        /// either consumes the input, chapter navigation is skipped for this frame.
        /// </summary>
        public override bool HandleInput(InputState input)
        {
            // handle base
            if (base.HandleInput(input))
            {
                return true;
            }

            // handle entities
            if (GameBase.ptr.EntityManagerContainer.HandleInput(input))
            {
                return true;
            }

            // Left and right are ignored until inputDelay has run down after the last change.
            if (inputDelay <= 0)
            {
                if (input.IsRepeatableButtonPress(Buttons.DPadLeft) ||
                    input.IsRepeatableButtonPress(Buttons.LeftThumbstickLeft) ||
                    input.IsRepeatableButtonPress(Buttons.RightThumbstickLeft) ||
                    input.IsRepeatableButtonPress(Buttons.LeftShoulder) ||
                    input.IsKeyPress(Keys.Left))
                {
                    // There is no wrap-around. At chapter 0 a left press does nothing: it plays no
                    // sound and does not reset the delay.
                    if (selectedChapterIndex - 1 >= 0)
                    {
                        GameBase.ptr.AudioManager.PlaySound("chapter_selection");
                        ChangeSelectedChapters(-1);
                        inputDelay = inputDelayMax;
                    }
                }
                else if (input.IsRepeatableButtonPress(Buttons.DPadRight) ||
                         input.IsRepeatableButtonPress(Buttons.LeftThumbstickRight) ||
                         input.IsRepeatableButtonPress(Buttons.RightThumbstickRight) ||
                         input.IsRepeatableButtonPress(Buttons.RightShoulder) ||
                         input.IsKeyPress(Keys.Right))
                {
                    // Right stops at the last unlocked chapter; with 2 unlocked, the index never
                    // goes past 1.
                    if (selectedChapterIndex + 1 < NumUnlockedChapters())
                    {
                        GameBase.ptr.AudioManager.PlaySound("chapter_selection");
                        ChangeSelectedChapters(1);
                        inputDelay = inputDelayMax;
                    }
                }
            }


            return false;
        }

        /// <summary>
        /// Marks every entity this screen created for deletion and empties the tile manager. It
        /// then updates managers 12 and 11 with an empty GameTime so the marked entities are
        /// removed before the next frame.
        /// </summary>
        private void DeleteEntities()
        {
            entityChapterTitle.State.deleteMe(true);
            entityChapterDescription.State.deleteMe(true);
            entityChapterDescription2.State.deleteMe(true);
            entityQuitButton.State.deleteMe(true);
            entitySelectButton.State.deleteMe(true);
            entityDifficulty.State.deleteMe(true);

            foreach (var entity in entityManagerChapters)
            {
                entity.State.deleteMe(true);
            }

            entityManagerChapters.Clear();

            // update the entity managers to force the delete, otherwise we will get a weird 1 frame effect when OnExit is called

            {
                GameTime gameTime = new GameTime();
                GameBase.ptr.EntityManagerContainer[managerIndexUi + 1].Update(gameTime);
                GameBase.ptr.EntityManagerContainer[managerIndexUi].Update(gameTime);
            }
        }


        /// <summary>
        /// Slides the six UI entities out to the right and picks a new background index from
        /// Rand.GetInt(5).
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            entityChapterTitle.FadeOutAndDieToRight();
            entityChapterDescription.FadeOutAndDieToRight();
            entityChapterDescription2.FadeOutAndDieToRight();
            entityQuitButton.FadeOutAndDieToRight();
            entitySelectButton.FadeOutAndDieToRight();
            entityDifficulty.FadeOutAndDieToRight();

            GameBase.ptr.BackgroundIndex = GameBase.ptr.Rand.GetInt(5);
        }

        public override bool IsPopup()
        {
            return true;
        }

        public override ScreenType Type()
        {
            return ScreenType.ChapterSelect;
        }
    }
}

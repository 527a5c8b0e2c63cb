/*
 * Holds one drawable object's transform, texture, text and button data, plus timed fade, slide and
 * scale animations. For map objects it also holds the gameplay state loaded from an EntityDB
 * variant. Update first advances the text reveal timer and the game timers (spin, flash,
 * vibration). It then runs either the fade delay or the fade and slide, and then any scale tween.
 * A fade started with dying set marks the entity deleted when it completes. Draw skips hidden,
 * transparent or delayed entities, then draws a button, or a texture with an optional drop shadow
 * followed by any text, all shifted by the slide offset and the vibration shake. The kind string
 * decides which Is* tests hold, and BecomeCorpse and BecomeZombie rewrite it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Core
{
    /// <summary>
    /// Every object of the game: sprites, texts and buttons of the UI, and the player, NPCs, zombies and props of a map.
    /// </summary>
    public class Entity
    {
        /// <summary>
        /// Default fade length in milliseconds for the overloads that take none; it is static, so
        /// changing it affects every entity.
        /// </summary>
        public static int fadeTime = 250;
        /// <summary>
        /// Horizontal distance in pixels that slide-in fades start from and slide-out fades end at.
        /// </summary>
        const float SlideDistance = 100;
        /// <summary>
        /// During the last this many milliseconds before an infected NPC turns, GameDrawColor shows
        /// steady green instead of flashing.
        /// </summary>
        const int TurningTime = 5000;

        /// <summary>
        /// One white 1x1 texture shared by all entities, created the first time a text background
        /// is drawn and stretched to each background rectangle.
        /// </summary>
        static Texture2D pixel;

        string dbKey;
        string text;
        FontType font;
        TextProperties textProperties;
        bool textBackground;
        /// <summary>
        /// Milliseconds per revealed character; 0 or less shows the whole text at once.
        /// </summary>
        int timedTextSpeed;
        int timedTextElapsed;

        // Button
        bool isButton;
        string buttonSpriteName;
        Buttons padButton;
        Keys key;
        /// <summary>
        /// Fired by HandleInput with this entity as sender; a button without a handler never
        /// reacts.
        /// </summary>
        EventHandler onPressed;

        // Fades, slides and scaling
        float alpha = 1;
        float alphaFrom;
        float alphaTo = 1;
        /// <summary>
        /// Above 0 while a fade is running; setting Alpha directly zeroes it and so cancels the
        /// fade.
        /// </summary>
        int fadeDuration;
        int fadeElapsed;
        /// <summary>
        /// Counts down before a fade runs; while it is above 0 the entity isn't drawn and the fade
        /// doesn't advance.
        /// </summary>
        int fadeDelay;
        bool dieAfterFade;
        float slideFrom;
        float slideTo;
        /// <summary>
        /// Current horizontal shift added to Position when drawing; it stays after a slide ends, so
        /// a slid-out entity remains offset.
        /// </summary>
        float slideOffset;
        float scale = 1;
        float scaleFrom = 1;
        float scaleTo = 1;
        int scaleDuration;
        int scaleElapsed;

        public Entity(string name)
        {
            Name = name;
            // Starts as the name; InitGame replaces it with the template key.
            dbKey = name;
            Flags = new EntityFlags();
            State = new EntityState();
            Color = Color.White;
        }

        public string Name { get; private set; }
        public string Description { get; set; }
        public EntityFlags Flags { get; private set; }
        public EntityState State { get; private set; }
        public Vector2 Position { get; set; }
        public Vector2 Origin { get; set; }
        public float Rotation { get; set; }
        public float DrawRotationOffset { get; set; }
        public Color Color { get; set; }
        public UiState UiState { get; set; }
        public int DropShadowOffset { get; set; }
        public Texture2D Texture { get; set; }
        public Rectangle? SourceRectangle { get; set; }
        public AIOrder AIOrder { get; set; }
        public Entity Target { get; set; }
        public float Speed { get; set; }

        public float Alpha
        {
            get { return alpha; }
            // Setting Alpha stops any running fade so the fade can't overwrite the value, which
            // also means a fade-and-die set off earlier never deletes the entity.
            set
            {
                alpha = value;
                alphaTo = value;
                fadeDuration = 0;
            }
        }

        public float Scale
        {
            get { return scale; }
            // Like Alpha, a direct set cancels any ScaleTo tween in progress.
            set
            {
                scale = value;
                scaleTo = value;
                scaleDuration = 0;
            }
        }

        public Point PositionTile
        {
            // The int cast truncates toward zero, so positions just left of or above the origin
            // also fall into tile 0.
            get { return new Point((int)(Position.X / Map.MapTileSize), (int)(Position.Y / Map.MapTileSize)); }
        }

        public string DbKey()
        {
            return dbKey;
        }

        #region Texts and buttons

        public void InitText(FontType _font, string _text, TextProperties properties)
        {
            font = _font;
            text = _text;
            textProperties = properties;
        }

        public void InitTextBackground()
        {
            textBackground = true;
        }

        public void InitTimedText(int msPerCharacter)
        {
            timedTextSpeed = msPerCharacter;
            timedTextElapsed = 0;
        }

        public void InitButton(string spriteName, Buttons button, Keys _key, EventHandler handler)
        {
            isButton = true;
            buttonSpriteName = spriteName;
            padButton = button;
            key = _key;
            onPressed = handler;
        }

        public void SetText(string _text)
        {
            text = _text;
        }

        public string GetText()
        {
            return text;
        }

        public bool HasTimedTextFinished()
        {
            // Finished when there is no text, no reveal speed, or enough time has passed to show
            // every character; for example, 10 characters at 50 ms each finish after 500 ms.
            return text == null || timedTextSpeed <= 0 || timedTextElapsed / timedTextSpeed >= text.Length;
        }

        string VisibleText()
        {
            if (timedTextSpeed <= 0)
            {
                return text;
            }
            // Shows elapsed divided by speed characters, capped at the length; with 50 ms per
            // character and 120 ms elapsed, 2 characters show.
            return text.Substring(0, Math.Min(text.Length, timedTextElapsed / timedTextSpeed));
        }

        public void SetOriginCentreOfTexture()
        {
            // A source rectangle takes priority over the full texture, so a sprite from a sheet
            // turns around its own cell's centre; with neither, Origin is left as it was.
            if (SourceRectangle.HasValue)
            {
                Origin = new Vector2(SourceRectangle.Value.Width / 2f, SourceRectangle.Value.Height / 2f);
            }
            else if (Texture != null)
            {
                Origin = new Vector2(Texture.Width / 2f, Texture.Height / 2f);
            }
        }

        /// <summary>
        /// A button fires its handler when its pad button or key is newly pressed.
        /// </summary>
        public bool HandleInput(InputState input)
        {
            // Hidden, disabled or deleted buttons, and entities that aren't buttons, never consume
            // input.
            if (!isButton || onPressed == null || UiState == UiState.Hidden || UiState == UiState.Disabled || State.IsDeleted)
            {
                return false;
            }
            // A key of Keys.None leaves only the pad button able to fire the handler.
            if (input.IsNewButtonPress(padButton) || (key != Keys.None && input.IsKeyPress(key)))
            {
                onPressed(this, EventArgs.Empty);
                return true;
            }
            return false;
        }

        #endregion

        #region Fades

        /// <summary>
        /// Sets alpha to the start value at once and clamps the duration to at least 1 ms, so a
        /// zero length still finishes on the next Update without dividing by zero; any pending
        /// delay is cleared.
        /// </summary>
        void StartFade(int ms, float from, float to, bool die)
        {
            alpha = from;
            alphaFrom = from;
            alphaTo = to;
            fadeDuration = Math.Max(ms, 1);
            fadeElapsed = 0;
            fadeDelay = 0;
            dieAfterFade = die;
        }

        /// <summary>
        /// The slide shares the fade's timing, because Update interpolates both with the same t.
        /// </summary>
        void StartSlide(float from, float to)
        {
            slideFrom = from;
            slideTo = to;
            slideOffset = from;
        }

        public void FadeIn()
        {
            FadeIn(fadeTime);
        }

        public void FadeIn(int ms)
        {
            StartFade(ms, 0, 1, false);
            // A plain fade-in also snaps any leftover slide offset back to 0.
            StartSlide(0, 0);
        }

        public void FadeInFromLeft()
        {
            FadeInFromLeft(fadeTime);
        }

        public void FadeInFromLeft(int ms)
        {
            StartFade(ms, 0, 1, false);
            // Starts 100 pixels to the left and moves to Position as it fades in.
            StartSlide(-SlideDistance, 0);
        }

        public void FadeInFromRight()
        {
            StartFade(fadeTime, 0, 1, false);
            StartSlide(SlideDistance, 0);
        }

        public void FadeOutAndDieToRight()
        {
            FadeOutAndDieToRight(fadeTime);
        }

        public void FadeOutAndDieToRight(int ms)
        {
            // Fades from the current alpha, so a half-faded entity carries on from there, and
            // slides from its current offset to 100 pixels right.
            StartFade(ms, alpha, 0, true);
            StartSlide(slideOffset, SlideDistance);
        }

        public void FadeOutAndDieToLeft()
        {
            StartFade(fadeTime, alpha, 0, true);
            StartSlide(slideOffset, -SlideDistance);
        }

        public void FadeAndDie()
        {
            FadeAndDie(fadeTime);
        }

        public void FadeAndDie(int ms)
        {
            StartFade(ms, alpha, 0, true);
            // Start and end of the slide are the same, so only alpha changes.
            StartSlide(slideOffset, slideOffset);
        }

        public void Fade(int ms, float targetAlpha)
        {
            StartFade(ms, alpha, targetAlpha, false);
            StartSlide(slideOffset, slideOffset);
        }

        public void DelayedFadeIn(int delayMs, int fadeMs)
        {
            // FadeIn runs first because StartFade clears the delay; alpha is 0 from now on, and
            // Draw skips the entity until the delay runs out.
            FadeIn(fadeMs);
            fadeDelay = delayMs;
        }

        public void ScaleTo(int ms, float _scale)
        {
            // Tweens from the current scale, which stays in place until the next Update starts
            // moving it.
            scaleFrom = scale;
            scaleTo = _scale;
            scaleDuration = Math.Max(ms, 1);
            scaleElapsed = 0;
        }

        #endregion

        public virtual void Update(GameTime gameTime)
        {
            // An entity that can't update also freezes its fades, timed text and game timers.
            if (!State.CanUpdate)
            {
                return;
            }
            int elapsed = (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // Adds up whether or not the text is timed; InitTimedText resets it to restart the
            // reveal.
            timedTextElapsed += elapsed;
            UpdateGame(elapsed, gameTime);

            // Delay and fade never advance in the same frame: in the frame the delay runs out the
            // fade doesn't move, and any overshoot below 0 is dropped.
            if (fadeDelay > 0)
            {
                fadeDelay -= elapsed;
            }
            else if (fadeDuration > 0)
            {
                // Capping elapsed at the duration lets t reach exactly 1, so alpha ends on the
                // target; a 250 ms fade from 0 to 1 after 100 ms gives t = 0.4 and alpha 0.4.
                fadeElapsed = Math.Min(fadeElapsed + elapsed, fadeDuration);
                float t = fadeElapsed / (float)fadeDuration;
                alpha = MathHelper.Lerp(alphaFrom, alphaTo, t);
                slideOffset = MathHelper.Lerp(slideFrom, slideTo, t);
                if (fadeElapsed >= fadeDuration)
                {
                    fadeDuration = 0;
                    if (dieAfterFade)
                    {
                        // Only the deleted flag is set; nothing here removes the entity.
                        State.deleteMe(true);
                    }
                }
            }

            if (scaleDuration > 0)
            {
                scaleElapsed = Math.Min(scaleElapsed + elapsed, scaleDuration);
                scale = MathHelper.Lerp(scaleFrom, scaleTo, scaleElapsed / (float)scaleDuration);
                if (scaleElapsed >= scaleDuration)
                {
                    scaleDuration = 0;
                }
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
            // Alpha at or below 0, or a pending delay, skips the whole draw, text and button
            // included.
            if (!State.CanDraw || UiState == UiState.Hidden || alpha <= 0 || fadeDelay > 0)
            {
                return;
            }
            // Slide offset and vibration shake only move the entity along X.
            Vector2 position = Position + new Vector2(slideOffset, 0) + GameDrawOffset();

            if (isButton)
            {
                DrawButton(spriteBatch, position);
            }
            else if (Texture != null)
            {
                if (DropShadowOffset != 0)
                {
                    // Shadow first, so it lies under the sprite, shifted equally in X and Y, in
                    // black at half the entity's alpha.
                    spriteBatch.Draw(Texture, position + new Vector2(DropShadowOffset), SourceRectangle, Color.Black * (alpha * 0.5f), Rotation, Origin, scale, SpriteEffects.None, 0);
                }
                // GameDrawColor lays the infection and hit flashes over Color.
                spriteBatch.Draw(Texture, position, SourceRectangle, GameDrawColor() * alpha, Rotation, Origin, scale, SpriteEffects.None, 0);
            }
            if (text != null && !isButton)
            {
                DrawText(spriteBatch, position);
            }
        }

        void DrawText(SpriteBatch spriteBatch, Vector2 position)
        {
            SpriteFont spriteFont = GameBase.ptr.FontManager.Get(font);
            string shown = VisibleText();
            // Measures the full text and not the revealed part, so centred timed text doesn't
            // shift as characters appear and its background spans the whole line from the start.
            Vector2 size = spriteFont.MeasureString(text);
            Vector2 origin = Origin;
            if ((textProperties & TextProperties.Centered) != 0)
            {
                // Half the text size is added to Origin, so a non-zero Origin still shifts centred
                // text.
                origin += size / 2;
            }
            if (textBackground)
            {
                if (pixel == null)
                {
                    pixel = TextureHelper.CreateTexture(spriteBatch.GraphicsDevice, 1, 1, Color.White);
                }
                // Pads the scaled text by 4 pixels on each side and 2 above and below; 100x20 text
                // at scale 1 gives a 108x24 box.
                Rectangle back = new Rectangle((int)(position.X - origin.X * scale) - 4, (int)(position.Y - origin.Y * scale) - 2, (int)(size.X * scale) + 8, (int)(size.Y * scale) + 4);
                spriteBatch.Draw(pixel, back, Color.Black * (alpha * 0.8f));
            }
            if ((textProperties & TextProperties.ShadowLeftAligned) != 0)
            {
                // This flag draws a black copy 2 pixels down and right under the text; it doesn't
                // change the alignment.
                spriteBatch.DrawString(spriteFont, shown, position + new Vector2(2, 2), Color.Black * alpha, Rotation, origin, scale, SpriteEffects.None, 0);
            }
            spriteBatch.DrawString(spriteFont, shown, position, Color * alpha, Rotation, origin, scale, SpriteEffects.None, 0);
        }

        void DrawButton(SpriteBatch spriteBatch, Vector2 position)
        {
            // Buttons ignore Rotation, Origin, scale and the drop shadow: the optional icon is
            // drawn at the position, and the text sits to its right.
            float textX = position.X;
            float iconHeight = 0;
            if (!string.IsNullOrEmpty(buttonSpriteName))
            {
                SpriteSheetDB db = GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB;
                SpriteSheet sheet = db.GetSpriteSheetFromTextureName(buttonSpriteName);
                Rectangle source = sheet.SourceRectangle(buttonSpriteName);
                // The icon tint depends on UiState through the game's UI colours.
                spriteBatch.Draw(sheet.Texture, position, source, GameBase.ptr.GetColor(UiComponent.iconOnText, UiState) * alpha);
                textX += source.Width + UIHelper.ButtonIconSpacing;
                iconHeight = source.Height;
            }
            if (!string.IsNullOrEmpty(text))
            {
                SpriteFont spriteFont = GameBase.ptr.FontManager.Get(font);
                Vector2 size = spriteFont.MeasureString(text);
                // The text is centred on the icon's height. With no icon that height is 0, so
                // 20-pixel text starts 10 pixels above position.Y.
                Vector2 textPosition = new Vector2(textX, position.Y + (iconHeight - size.Y) / 2);
                spriteBatch.DrawString(spriteFont, text, textPosition + new Vector2(2, 2), Color.Black * alpha);
                spriteBatch.DrawString(spriteFont, text, textPosition, Color * alpha);
            }
        }

        #region Game

        /// <summary>
        /// Empty until InitGame, so UI entities pass none of the kind tests.
        /// </summary>
        string kind = string.Empty;
        VariantContainer variant;
        ItemCarrierComponent itemCarrier;
        WeaponsComponent weapons;
        AwarenessComponent awareness;
        bool doorOpen;
        /// <summary>
        /// Records whether the entity was an ally before it became a corpse, or comes from the
        /// variant's was_ally key.
        /// </summary>
        bool wasAlly;
        Vector2 moveTarget;
        /// <summary>
        /// Cleared whenever the move target changes or movement stops.
        /// </summary>
        List<Point> path = new List<Point>();
        List<Vector2> patrol = new List<Vector2>();
        int patrolIndex;
        float spinSpeed;
        /// <summary>
        /// Milliseconds of hit flashing left; counted down in UpdateGame.
        /// </summary>
        int flashTime;
        /// <summary>
        /// Grows without limit; only its parity in 150 ms steps is read.
        /// </summary>
        int infectedFlash;
        TimerRandom vibration;
        string vibrationSound;
        /// <summary>
        /// Milliseconds of horizontal shake left after a vibration tick.
        /// </summary>
        int vibrationShake;

        /// <summary>
        /// Defaults to pointing down the screen (+Y).
        /// </summary>
        public Vector2 Facing = new Vector2(0, 1);
        public int AttackCooldown;
        public int RepathTime;
        public bool MovedThisFrame;
        public AnimType UpperBodyAnimation;
        public Entity Follows;

        /// <summary>
        /// Makes a game entity of the kind and values of its EntityDB entry.
        /// </summary>
        public void InitGame(string templateKey, VariantContainer _variant)
        {
            // From here on DbKey returns the template key instead of the name.
            dbKey = templateKey;
            variant = _variant;
            kind = variant.GetString(VariantCommonNames.kind);
            string value;
            // Precedence makes this "sprite, or (kind and item)": a sprite entry wins; otherwise
            // an item uses the string "item" itself as its sprite name.
            if (variant.Values.TryGetValue("sprite", out value) || variant.Values.TryGetValue("kind", out value) && value == "item")
            {
                SpriteSheetDB db = GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB;
                SpriteSheet sheet = db.GetSpriteSheetFromTextureName(value);
                Texture = sheet.Texture;
                SourceRectangle = sheet.SourceRectangle(value);
                SetOriginCentreOfTexture();
            }
            if (variant.Values.TryGetValue("HitPoints", out value))
            {
                // int.Parse throws FormatException when the value isn't a whole number.
                awareness = new AwarenessComponent(int.Parse(value));
            }
            if (variant.Values.TryGetValue("Speed", out value))
            {
                // The raw key is used only to check that it exists; the value itself is read
                // through GetFloat.
                Speed = variant.GetFloat(VariantCommonNames.Speed);
            }
            if (variant.Values.TryGetValue("weapon", out value))
            {
                weapons = new WeaponsComponent(this, value);
                // Database weapons start with 1000 rounds, the same amount that Add gives NPCs.
                weapons.AddAmmo(1000);
            }
            // Only the key's presence counts; its value isn't read.
            wasAlly = variant.Values.ContainsKey("was_ally");
            // Every game entity gets an empty inventory, whatever its kind.
            itemCarrier = new ItemCarrierComponent();
            // Tint by kind; any other kind, such as vehicle or item, is grey.
            Color = kind == "zombie" ? Color.LightGreen : kind == "door" ? Color.SaddleBrown : kind == "corpse" ? Color.DarkRed : kind == "player" ? Color.CornflowerBlue : kind == "npc" ? Color.Khaki : Color.Gray;
        }

        public string Kind
        {
            get { return kind; }
        }

        public VariantContainer VariantsDB
        {
            get { return variant; }
        }

        public Vector2 PositionToMoveTo
        {
            get { return moveTarget; }
            set
            {
                // A new target clears the old path and zeroes RepathTime, so no route toward the
                // previous target remains.
                moveTarget = value;
                path.Clear();
                RepathTime = 0;
            }
        }

        public List<Point> Path
        {
            get { return path; }
        }

        public List<Vector2> Patrol
        {
            get { return patrol; }
        }

        public int PatrolIndex
        {
            get { return patrolIndex; }
            set { patrolIndex = value; }
        }

        public ItemCarrierComponent ItemCarrierComponentLookup
        {
            get { return itemCarrier; }
        }

        public WeaponsComponent WeaponsComponentLookup
        {
            get { return weapons; }
        }

        public AwarenessComponent AwarenessComponentLookup
        {
            get { return awareness; }
        }

        /// <summary>
        /// A weapon handed to an NPC by a script comes with the same rounds as one from the database; the player's own ammo is his to find.
        /// </summary>
        public void Add(WeaponsComponent component)
        {
            weapons = component;
            if (!IsPlayer())
            {
                weapons.AddAmmo(1000);
            }
        }

        public bool IsPlayer()
        {
            return kind == "player";
        }

        public bool IsAlly()
        {
            // The player is always an ally; an NPC is one unless Flags.IsSetFalse reports the Ally
            // flag.
            return IsPlayer() || (kind == "npc" && !Flags.IsSetFalse(EntityFlag.Ally));
        }

        public bool IsEnemy()
        {
            return kind == "zombie";
        }

        public bool IsAlive()
        {
            // Needs a living kind, an awareness component and positive hit points, so a template
            // without HitPoints is never alive.
            return (kind == "player" || kind == "npc" || kind == "zombie") && awareness != null && awareness.HitPoints > 0 && !State.IsDeleted;
        }

        public bool IsCorpse()
        {
            return kind == "corpse";
        }

        public bool WasAlly()
        {
            return wasAlly;
        }

        public bool IsVehicle()
        {
            return kind == "vehicle";
        }

        public bool IsDoor()
        {
            return kind == "door";
        }

        public bool IsMoving()
        {
            return MovedThisFrame;
        }

        public bool IsWeaponUser()
        {
            return weapons != null;
        }

        /// <summary>
        /// A door that only a script or explosives open.
        /// </summary>
        public bool IsLockedByTemplate()
        {
            // Only the locked key's presence counts.
            return variant != null && variant.Values.ContainsKey("locked");
        }

        public bool IsDoorClosed()
        {
            // False for anything that isn't a door.
            return kind == "door" && !doorOpen;
        }

        public void OpenDoor()
        {
            doorOpen = true;
            // Alpha 0.35 also cancels any running fade; the kind stays door.
            Alpha = 0.35f;
        }

        /// <summary>
        /// The entity dies and stays as a corpse, out of the lists of the living.
        /// </summary>
        public void BecomeCorpse()
        {
            // Ally status is read before kind changes, because IsAlly depends on the kind being
            // player or npc; afterwards IsAlive is false.
            wasAlly = IsAlly();
            kind = "corpse";
            path.Clear();
            moveTarget = Vector2.Zero;
            Color = Color.DarkRed;
            // Turned a quarter turn, lying down.
            Rotation = MathHelper.PiOver2;
        }

        /// <summary>
        /// An infected human turns into a zombie.
        /// </summary>
        public void BecomeZombie()
        {
            kind = "zombie";
            AIOrder = AIOrder.Attack;
            path.Clear();
            moveTarget = Vector2.Zero;
            Color = Color.LightGreen;
            // Requires an awareness component; clearing the infection stops the flashing and the
            // countdown.
            awareness.IsInfected = false;
            awareness.TimeUntilChangeIntoZombie = -1;
        }

        public void StopMoving()
        {
            path.Clear();
            moveTarget = Vector2.Zero;
            MovedThisFrame = false;
        }

        public void AddPatrol(List<Vector2> worldPoints)
        {
            // Copies the list, so later changes to the caller's list don't change the route.
            patrol = new List<Vector2>(worldPoints);
            patrolIndex = 0;
            AIOrder = AIOrder.Patrol;
        }

        public void Spin(float speed, int n)
        {
            // Added to Rotation once per Update, not scaled by elapsed time; 0 stops the spin.
            spinSpeed = speed;
        }

        public void SetAnimationUpperBody(AnimType anim)
        {
            UpperBodyAnimation = anim;
        }

        public void PlayVoice(VoiceEvent voiceEvent)
        {
            // The sound name is "voice_" followed by the enum value's name as ToString gives it.
            GameBase.ptr.AudioManager.PlayVoice("voice_" + voiceEvent);
        }

        public void StartFlashing(int ms)
        {
            flashTime = ms;
        }

        public void AddRandomVibration(int minMs, int maxMs, string soundName)
        {
            // Replaces any earlier vibration timer.
            vibration = new TimerRandom(minMs, maxMs);
            vibrationSound = soundName;
        }

        public void StopVibrating()
        {
            vibration = null;
            vibrationShake = 0;
        }

        void UpdateGame(int elapsed, GameTime gameTime)
        {
            Rotation += spinSpeed;
            if (flashTime > 0)
            {
                flashTime = Math.Max(0, flashTime - elapsed);
            }
            infectedFlash += elapsed;
            if (vibrationShake > 0)
            {
                vibrationShake = Math.Max(0, vibrationShake - elapsed);
            }
            // Each time the random timer fires, a 200 ms shake starts and the sound plays.
            if (vibration != null && vibration.Update(gameTime))
            {
                vibrationShake = 200;
                GameBase.ptr.AudioManager.PlaySound(vibrationSound, Position);
            }
        }

        Vector2 GameDrawOffset()
        {
            // Shakes X between −2 and +2 pixels, switching every 20 ms: 200 ms left gives 10 % 2 =
            // 0, so −2; 180 gives 9 % 2 = 1, so +2.
            return vibrationShake > 0 ? new Vector2((vibrationShake / 20 % 2) * 4 - 2, 0) : Vector2.Zero;
        }

        /// <summary>
        /// An infected human flashes, and is green in the last seconds before he changes.
        /// </summary>
        internal Color GameDrawColor()
        {
            if (kind == "npc" && awareness != null && awareness.IsInfected)
            {
                // Green during the last 5000 ms; before that, or while the countdown is negative,
                // it switches every 150 ms between orange-red and Color, with infectedFlash 160
                // giving 1 and so Color.
                return awareness.TimeUntilChangeIntoZombie >= 0 && awareness.TimeUntilChangeIntoZombie < TurningTime ? Color.LightGreen : infectedFlash / 150 % 2 == 0 ? Color.OrangeRed : Color;
            }
            // Other entities flash white in 150 ms steps while flashTime runs: 300 left gives 2,
            // so white; 200 gives 1, so the normal colour.
            return flashTime > 0 && flashTime / 150 % 2 == 0 ? Color.White : Color;
        }

        #endregion
    }
}

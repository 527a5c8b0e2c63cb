/*
 * Tracks the keyboard and up to four gamepads over two frames, so presses are found by comparing
 * this frame with the last. The key table lets one button query answer for either device. Update
 * must run once per frame before any query: it moves current state to last, reads new state, then
 * advances the repeat timers. A repeat timer starts only when IsRepeatableButtonPress is asked
 * about a button, so auto-repeat works for the buttons a screen polls every frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace _Core
{
    /// <summary>
    /// Keyboard and gamepad state of this frame and the last. The keyboard plays as a pad:
    /// Enter is A and Start, Escape is B and Back, X and Y are themselves, the arrows are the D-pad.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Pads are read as PlayerIndex 0 to 3, cast from the loop index.
        /// </summary>
        public const int MaxInputs = 4;
        /// <summary>
        /// Milliseconds: the first repeat comes after 400 ms of holding, then one every 100 ms.
        /// </summary>
        const int RepeatDelay = 400;
        const int RepeatInterval = 100;

        public KeyboardState CurrentKeyboardState;
        public KeyboardState LastKeyboardState;
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];

        PlayerIndex activePlayerIndex = PlayerIndex.One;
        /// <summary>
        /// Milliseconds each polled button has been held; an entry lives only while the button
        /// stays down.
        /// </summary>
        Dictionary<Buttons, int> heldTime = new Dictionary<Buttons, int>();
        /// <summary>
        /// Rebuilt by every UpdateRepeats, so a repeat is reported for exactly one frame.
        /// </summary>
        HashSet<Buttons> repeatedThisFrame = new HashSet<Buttons>();

        static readonly Dictionary<Buttons, Keys[]> buttonKeys = new Dictionary<Buttons, Keys[]>
        {
            { Buttons.A, new[] { Keys.Enter } },
            { Buttons.Start, new[] { Keys.Enter } },
            { Buttons.B, new[] { Keys.Escape } },
            { Buttons.Back, new[] { Keys.Escape } },
            { Buttons.X, new[] { Keys.X } },
            { Buttons.Y, new[] { Keys.Y } },
            { Buttons.DPadUp, new[] { Keys.Up } },
            { Buttons.DPadDown, new[] { Keys.Down } },
            { Buttons.DPadLeft, new[] { Keys.Left } },
            { Buttons.DPadRight, new[] { Keys.Right } },
        };

        public static Keys[] KeysForButton(Buttons button)
        {
            Keys[] keys;
            // Buttons with no key, such as the thumbstick directions, get an empty array, so only
            // a pad can press them.
            return buttonKeys.TryGetValue(button, out keys) ? keys : new Keys[0];
        }

        public void Update(GameTime gameTime)
        {
            LastKeyboardState = CurrentKeyboardState;
            CurrentKeyboardState = Keyboard.GetState();
            for (int i = 0; i < MaxInputs; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
            // The elapsed time is truncated to whole milliseconds.
            UpdateRepeats((int)gameTime.ElapsedGameTime.TotalMilliseconds);
        }

        /// <summary>
        /// Advances the hold timers of the repeatable buttons by the given time.
        /// </summary>
        public void UpdateRepeats(int elapsedMilliseconds)
        {
            repeatedThisFrame.Clear();
            // The keys are copied because entries are removed or reassigned inside the loop.
            foreach (Buttons button in new List<Buttons>(heldTime.Keys))
            {
                // A released button drops its timer; the next poll of it starts again from zero.
                if (!IsButtonDown(button))
                {
                    heldTime.Remove(button);
                    continue;
                }
                int before = heldTime[button];
                int after = before + elapsedMilliseconds;
                heldTime[button] = after;
                // Fires when the held time crosses 400, then each time it crosses another 100.
                // With 16 ms frames: 390 to 406 fires; 490 to 506 fires, since 106/100 = 1 >
                // 90/100 = 0; 406 to 422 does not.
                if (after >= RepeatDelay && (before < RepeatDelay || (after - RepeatDelay) / RepeatInterval > (before - RepeatDelay) / RepeatInterval))
                {
                    repeatedThisFrame.Add(button);
                }
            }
        }

        public PlayerIndex ActivePlayerIndex()
        {
            return activePlayerIndex;
        }

        public void SetActivePlayerIndex(PlayerIndex index)
        {
            activePlayerIndex = index;
        }

        /// <summary>
        /// The keyboard is a controller on the desktop, so one is always connected.
        /// </summary>
        public bool AnyControllersConnected
        {
            get { return true; }
        }

        public bool IsKeyDown(Keys key)
        {
            return CurrentKeyboardState.IsKeyDown(key);
        }

        public bool IsKeyPress(Keys key)
        {
            return CurrentKeyboardState.IsKeyDown(key) && LastKeyboardState.IsKeyUp(key);
        }

        bool IsButtonDown(Buttons button)
        {
            // Any key or any of the four pads counts, whatever the active player.
            foreach (Keys key in KeysForButton(button))
            {
                if (CurrentKeyboardState.IsKeyDown(key))
                {
                    return true;
                }
            }
            for (int i = 0; i < MaxInputs; i++)
            {
                if (CurrentGamePadStates[i].IsButtonDown(button))
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // A keyboard press returns this value: the given player, or the active one when none
            // is given.
            playerIndex = controllingPlayer ?? activePlayerIndex;
            foreach (Keys key in KeysForButton(button))
            {
                // The keyboard is checked first, so it wins even when a pad is also pressed this
                // frame.
                if (IsKeyPress(key))
                {
                    return true;
                }
            }
            for (int i = 0; i < MaxInputs; i++)
            {
                // With a controlling player, only that pad counts; with null, the first pad found
                // pressed is reported.
                if (controllingPlayer.HasValue && (int)controllingPlayer.Value != i)
                {
                    continue;
                }
                if (CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }
            return false;
        }

        public bool IsNewButtonPress(Buttons button)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(button, null, out playerIndex);
        }

        /// <summary>
        /// True when the button is newly pressed, then again at intervals while it is held.
        /// </summary>
        public bool IsRepeatableButtonPress(Buttons button)
        {
            if (IsNewButtonPress(button))
            {
                // A fresh press restarts the timer, so the first repeat comes 400 ms after this
                // press.
                heldTime[button] = 0;
                return true;
            }
            // Starts the timer for a button that was already down when first polled, so it still
            // repeats.
            if (!heldTime.ContainsKey(button) && IsButtonDown(button))
            {
                heldTime[button] = 0;
            }
            return repeatedThisFrame.Contains(button);
        }

        public bool IsSelectA()
        {
            return IsNewButtonPress(Buttons.A);
        }

        public bool IsSelectB()
        {
            return IsNewButtonPress(Buttons.B);
        }

        public bool IsSelectStart()
        {
            return IsNewButtonPress(Buttons.Start);
        }

        public bool IsSelectBack()
        {
            return IsNewButtonPress(Buttons.Back);
        }

        public bool IsRepeatableLeft()
        {
            // When the D-pad reports a press, the thumbstick is not queried in that call.
            return IsRepeatableButtonPress(Buttons.DPadLeft) || IsRepeatableButtonPress(Buttons.LeftThumbstickLeft);
        }

        public bool IsRepeatableRight()
        {
            return IsRepeatableButtonPress(Buttons.DPadRight) || IsRepeatableButtonPress(Buttons.LeftThumbstickRight);
        }

        public bool IsRepeatableUp()
        {
            return IsRepeatableButtonPress(Buttons.DPadUp) || IsRepeatableButtonPress(Buttons.LeftThumbstickUp);
        }

        public bool IsRepeatableDown()
        {
            return IsRepeatableButtonPress(Buttons.DPadDown) || IsRepeatableButtonPress(Buttons.LeftThumbstickDown);
        }
    }
}

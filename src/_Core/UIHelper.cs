/*
 * Holds shared menu colours and helpers that tie pad buttons to their icons and keyboard keys; the
 * colour fields are static and writable, so a change affects every later reader.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Core
{
    public static class UIHelper
    {
        public static Color MenuBackGroundColor = new Color(30, 30, 30);
        public static Color panelColor = new Color(40, 40, 40);
        public static Color screenBackgroundColor = Color.Black;
        public static float entityBackGroundAlpha = 0.7f;
        public static Color panelTextColor = Color.White;

        public const int ButtonIconSpacing = 8;

        /// <summary>
        /// Size of a button: its pad icon followed by its text.
        /// </summary>
        public static Vector2 GetTextSize(string text, FontType font, Buttons button)
        {
            Vector2 size = GameBase.ptr.FontManager.Get(font).MeasureString(text);
            string iconName = GameBase.ptr.ButtonToTextureName(button);
            // An empty icon name means the button has no icon, and the size is the text's alone.
            if (iconName != string.Empty)
            {
                SpriteSheetDB db = GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB;
                Rectangle icon = db.GetSpriteSheetFromTextureName(iconName).SourceRectangle(iconName);
                // Text measuring 100x20 with a 32x32 icon gives 140x32.
                size.X += icon.Width + ButtonIconSpacing;
                size.Y = MathHelper.Max(size.Y, icon.Height);
            }
            return size;
        }

        public static UIKeyboardKey ButtonToKey(Buttons button)
        {
            Keys[] keys = InputState.KeysForButton(button);
            // A button with no mapped key gives Keys.None; with several keys, the first one listed
            // is used.
            return new UIKeyboardKey(keys.Length > 0 ? keys[0] : Keys.None);
        }
    }
}

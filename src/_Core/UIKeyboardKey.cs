using Microsoft.Xna.Framework.Input;

namespace _Core
{
    /// <summary>
    /// The keyboard key that stands for a pad button.
    /// </summary>
    public struct UIKeyboardKey
    {
        public Keys Key;

        public UIKeyboardKey(Keys key)
        {
            Key = key;
        }

        public static implicit operator Keys(UIKeyboardKey key)
        {
            return key.Key;
        }
    }
}

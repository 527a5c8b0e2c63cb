/*
 * Holds the fixed virtual screen size and values derived from it, plus a per-instance background
 * colour.
 */
using Microsoft.Xna.Framework;

namespace _Core
{
    /// <summary>
    /// The virtual screen the layouts are written for.
    /// </summary>
    public class Resolution
    {
        public static int Width = 1280;
        public static int Height = 720;
        /// <summary>
        /// These are computed once at type setup: 1280 and 720 give halves 640 and 360 and
        /// safe-area offsets 64 and 36. Changing Width or Height later leaves them unchanged.
        /// </summary>
        public static int WidthHalf = Width / 2;
        public static int HeightHalf = Height / 2;
        public static int SafeAreaXOffset = Width / 20;
        public static int SafeAreaYOffset = Height / 20;

        public Color BackgroundColor = Color.Black;

        public static Vector2 Centre()
        {
            return new Vector2(WidthHalf, HeightHalf);
        }

        public void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }
    }
}

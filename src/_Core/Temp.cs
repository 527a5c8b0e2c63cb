/*
 * Static factories that each return a new XNA Vector2, Point or Rectangle built straight from the
 * given components.
 */
using Microsoft.Xna.Framework;

namespace _Core
{
    public static class Temp
    {
        public static Vector2 Vector2(float x, float y)
        {
            return new Vector2(x, y);
        }

        public static Point Point(int x, int y)
        {
            return new Point(x, y);
        }

        public static Rectangle Rectangle(int x, int y, int width, int height)
        {
            return new Rectangle(x, y, width, height);
        }
    }
}

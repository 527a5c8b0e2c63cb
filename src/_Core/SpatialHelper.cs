using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace _Core
{
    /// <summary>
    /// Tile and geometry helpers.
    /// </summary>
    public static class SpatialHelper
    {
        /// <summary>
        /// Appends every tile of the rectangle, row by row from the top-left.
        /// </summary>
        public static void RectangleAsPoints(Rectangle rect, List<Point> result)
        {
            for (int y = rect.Y; y < rect.Y + rect.Height; y++)
            {
                for (int x = rect.X; x < rect.X + rect.Width; x++)
                {
                    result.Add(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// Rotates a point about an origin by an angle in radians.
        /// </summary>
        public static Vector2 Rotated(Vector2 point, Vector2 origin, float angle)
        {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            Vector2 offset = point - origin;
            return new Vector2(
                origin.X + offset.X * cos - offset.Y * sin,
                origin.Y + offset.X * sin + offset.Y * cos);
        }
    }
}

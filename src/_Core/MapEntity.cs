using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace _Core
{
    /// <summary>
    /// An entity placed in a map's data: its key, its EntityDB template and its tile.
    /// </summary>
    public class MapEntity
    {
        public string Key;
        public string Template;
        public Point Tile;

        [ContentSerializer(Optional = true)]
        public float Rotation;
    }
}

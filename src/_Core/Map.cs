/*
 * Holds one level's tile grid and placed entities as loaded content, plus run-time state that the
 * content serializer skips. That state is the scene render target, particles, the script that
 * registers itself through MapEventManager, and the darkness fade. Walls come from the tile rows;
 * IsBlocked adds closed doors read from the shared door list, and the movement and path code call
 * these. Tile and world coordinates convert at 32 units per tile, with MapToWorld giving tile
 * centres.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// One level: a grid of tiles with the entities placed on it, loaded through the content pipeline,
    /// and its run-time state (its script, its doors, its darkness).
    /// </summary>
    public class Map
    {
        /// <summary>
        /// Read as the name of the next map to load; the script's OnExitMap sets it to
        /// ChapterCompleted when a map names no next map.
        /// </summary>
        public static string mapToLoad = string.Empty;
        public static string ChapterCompleted = "ChapterCompleted";
        public const int MapTileSize = 32;

        const int DarknessFadeTime = 2000;

        public string spriteSheetName;
        public Point playerStartTile;

        /// <summary>Rows of tiles: '#' is a wall, anything else is floor.</summary>
        public List<string> Tiles = new List<string>();
        public List<MapEntity> Entities = new List<MapEntity>();

        [ContentSerializerIgnore]
        public RenderTarget2D mainSceneRenderTarget;

        [ContentSerializerIgnore]
        public ParticleEmitterManager particleEmitterManager = new ParticleEmitterManager();

        [ContentSerializerIgnore]
        public string Name { get; set; }

        [ContentSerializerIgnore]
        public MapEventManager MapEventManager { get; set; }

        [ContentSerializerIgnore]
        public bool LightMaskActive { get; private set; }

        [ContentSerializerIgnore]
        public float Darkness { get; private set; }

        float darknessTarget;

        public Map()
        {
        }

        [ContentSerializerIgnore]
        public int NumTilesX
        {
            // Width comes from the first row alone, so rows are read as if all had its length; a
            // map with no rows is 0 by 0.
            get { return Tiles.Count == 0 ? 0 : Tiles[0].Length; }
        }

        [ContentSerializerIgnore]
        public int NumTilesY
        {
            get { return Tiles.Count; }
        }

        /// <summary>1 is dark, 0 is light.</summary>
        [ContentSerializerIgnore]
        public float DarknessLevel
        {
            // Setting the level moves the target with it, so the darkness jumps there at once
            // instead of fading.
            set
            {
                Darkness = value;
                darknessTarget = value;
            }
        }

        public bool IsWall(Point tile)
        {
            // Any tile outside the grid counts as a wall, so callers can probe neighbours, such as
            // (-1, 0), without their own bounds checks.
            return tile.X < 0 || tile.Y < 0 || tile.X >= NumTilesX || tile.Y >= NumTilesY || Tiles[tile.Y][tile.X] == '#';
        }

        /// <summary>
        /// Walls and closed doors block walking.
        /// </summary>
        public bool IsBlocked(Point tile)
        {
            if (IsWall(tile))
            {
                return true;
            }
            // Doors come from the shared entity container rather than from this map's Entities, so
            // only doors created for the map being played count.
            foreach (Entity door in GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.DOOR])
            {
                if (door.IsDoorClosed() && door.PositionTile == tile)
                {
                    return true;
                }
            }
            return false;
        }

        public void ActivateLightMask()
        {
            LightMaskActive = true;
            // Starts fully dark; FadeDownDarkness then lowers only the target, and Update fades
            // Darkness towards it.
            Darkness = 1;
            darknessTarget = 1;
        }

        public void FadeDownDarkness()
        {
            darknessTarget = 0;
        }

        public void Update(GameTime gameTime)
        {
            // The fraction of full darkness removed this frame: at 16 ms a frame, 16 / 2000 =
            // 0.008, so a fade from 1 to 0 takes 2 seconds.
            float step = (float)gameTime.ElapsedGameTime.TotalMilliseconds / DarknessFadeTime;
            // Only fades downwards; a higher target is reached at once through DarknessLevel or
            // ActivateLightMask, never here.
            if (Darkness > darknessTarget)
            {
                Darkness = Math.Max(darknessTarget, Darkness - step);
            }
            particleEmitterManager.Update(gameTime);
        }

        /// <summary>
        /// The world position of a tile's centre.
        /// </summary>
        public Vector2 MapToWorld(Point tile)
        {
            // Tile (2, 3) gives (2*32+16, 3*32+16) = (80, 112).
            return new Vector2(tile.X * MapTileSize + MapTileSize / 2, tile.Y * MapTileSize + MapTileSize / 2);
        }

        public void MapToWorld(List<Point> tiles, List<Vector2> worldOut, bool b)
        {
            foreach (Point tile in tiles)
            {
                worldOut.Add(MapToWorld(tile));
            }
        }

        public void MapTilesFromRectangle(Point corner1, Point corner2, List<Point> result)
        {
            // Corners may come in either order and both ends are inclusive: (1,1) and (0,2) add 2
            // by 2 = 4 points, row by row.
            for (int y = Math.Min(corner1.Y, corner2.Y); y <= Math.Max(corner1.Y, corner2.Y); y++)
            {
                for (int x = Math.Min(corner1.X, corner2.X); x <= Math.Max(corner1.X, corner2.X); x++)
                {
                    result.Add(new Point(x, y));
                }
            }
        }

        /// <summary>
        /// Opens a door whatever its lock.
        /// </summary>
        public void OpenDoor(Entity door)
        {
            door.OpenDoor();
        }

        public void OpenDoor(Entity door, Entity opener)
        {
            OpenDoor(door);
        }
    }
}

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace _Core
{
    /// <summary>
    /// One level: tile data loaded through the content pipeline, plus its run-time state.
    /// </summary>
    public class Map
    {
        public static string mapToLoad = string.Empty;
        public static string ChapterCompleted = "ChapterCompleted";
        public const int MapTileSize = 32;

        public string spriteSheetName;
        public Point playerStartTile;

        [ContentSerializerIgnore]
        public RenderTarget2D mainSceneRenderTarget;

        [ContentSerializerIgnore]
        public ParticleEmitterManager particleEmmiterManager;

        public Map()
        {
        }

        [ContentSerializerIgnore]
        public string Name
        {
            get { throw new NotImplementedException("Map.Name"); }
            set { throw new NotImplementedException("Map.Name"); }
        }

        [ContentSerializerIgnore]
        public MapEventManager MapEventManager
        {
            get { throw new NotImplementedException("Map.MapEventManager"); }
            set { throw new NotImplementedException("Map.MapEventManager"); }
        }

        [ContentSerializerIgnore]
        public int NumTilesX
        {
            get { throw new NotImplementedException("Map.NumTilesX"); }
        }

        [ContentSerializerIgnore]
        public int NumTilesY
        {
            get { throw new NotImplementedException("Map.NumTilesY"); }
        }

        [ContentSerializerIgnore]
        public float DarknessLevel
        {
            set { throw new NotImplementedException("Map.DarknessLevel"); }
        }

        public void FadeDownDarkness()
        {
            throw new NotImplementedException("Map.FadeDownDarkness");
        }

        public void ActivateLightMask()
        {
            throw new NotImplementedException("Map.ActivateLightMask");
        }

        public Vector2 MapToWorld(Point tile)
        {
            throw new NotImplementedException("Map.MapToWorld");
        }

        public void MapToWorld(List<Point> tiles, List<Vector2> worldOut, bool b)
        {
            throw new NotImplementedException("Map.MapToWorld");
        }

        public void MapTilesFromRectangle(Point corner1, Point corner2, List<Point> result)
        {
            throw new NotImplementedException("Map.MapTilesFromRectangle");
        }

        public void OpenDoor(Entity door)
        {
            throw new NotImplementedException("Map.OpenDoor");
        }

        public void OpenDoor(Entity door, Entity opener)
        {
            throw new NotImplementedException("Map.OpenDoor");
        }
    }
}

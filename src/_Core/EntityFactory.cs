using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Core
{
    public static class EntityFactory
    {
        public static Entity CreateSprite(string name, Texture2D texture)
        {
            return CreateSprite(name, texture, Vector2.Zero, Vector2.Zero);
        }

        public static Entity CreateSprite(string name, Texture2D texture, Vector2 position)
        {
            return CreateSprite(name, texture, position, Vector2.Zero);
        }

        public static Entity CreateSprite(string name, Texture2D texture, Vector2 position, Vector2 origin)
        {
            Entity entity = new Entity(name);
            entity.Texture = texture;
            entity.Position = position;
            entity.Origin = origin;
            return entity;
        }

        /// <summary>
        /// A sprite looked up by name in the sprite sheets.
        /// </summary>
        public static Entity CreateSprite(string name, string spriteName, Vector2 position, float rotation)
        {
            SpriteSheetDB db = GameBase.ptr.Database.Get(SpriteSheetDB.key) as SpriteSheetDB;
            SpriteSheet sheet = db.GetSpriteSheetFromTextureName(spriteName);
            Entity entity = CreateSprite(name, sheet.Texture, position, Vector2.Zero);
            entity.SourceRectangle = sheet.SourceRectangle(spriteName);
            entity.Rotation = rotation;
            return entity;
        }

        public static Entity CreateSpriteCentreOrigin(string name, Texture2D texture, Vector2 position)
        {
            Entity entity = CreateSprite(name, texture, position);
            entity.SetOriginCentreOfTexture();
            return entity;
        }

        public static Entity CreateSpriteCentreOrigin(string name, string spriteName, Vector2 position)
        {
            Entity entity = CreateSprite(name, spriteName, position, 0f);
            entity.SetOriginCentreOfTexture();
            return entity;
        }

        public static Entity CreateText(string name, FontType font, Vector2 position, string text, Color color)
        {
            return CreateText(name, font, position, text, color, Vector2.Zero, TextProperties.Regular);
        }

        public static Entity CreateText(string name, FontType font, Vector2 position, string text, Color color, Vector2 origin, TextProperties properties)
        {
            Entity entity = new Entity(name);
            entity.Position = position;
            entity.Origin = origin;
            entity.Color = color;
            entity.InitText(font, text, properties);
            return entity;
        }

        public static Entity CreateTextWithBackground(string name, FontType font, Vector2 position, string text, Color color)
        {
            Entity entity = CreateText(name, font, position, text, color);
            entity.InitTextBackground();
            return entity;
        }

        /// <summary>
        /// Text that types itself out, msPerCharacter a letter.
        /// </summary>
        public static Entity CreateTimedText(string name, FontType font, Vector2 position, string text, Color color, Vector2 origin, TextProperties properties, int msPerCharacter)
        {
            Entity entity = CreateText(name, font, position, text, color, origin, properties);
            entity.InitTimedText(msPerCharacter);
            return entity;
        }

        /// <summary>
        /// A button that fires onPressed when its pad button or its key is pressed and its manager handles input.
        /// </summary>
        public static Entity CreateUIButton(string name, string buttonSpriteName, Vector2 position, string text, Buttons padButton, Keys key, EventHandler onPressed, bool b, FontType font, Vector2 v, PlayerIndex player, Vector2 size)
        {
            Entity entity = new Entity(name);
            entity.Position = position;
            entity.InitText(font, text, TextProperties.Regular);
            entity.InitButton(buttonSpriteName, padButton, key, onPressed);
            return entity;
        }

        public static Entity Create(string templateName, string key, Vector2 worldPosition)
        {
            throw new NotImplementedException("EntityFactory.Create");
        }

        public static Entity CreateZombie(List<Point> spawnTiles)
        {
            throw new NotImplementedException("EntityFactory.CreateZombie");
        }

        public static Entity CreateZombie(List<Point> spawnTiles, int n)
        {
            throw new NotImplementedException("EntityFactory.CreateZombie");
        }

        public static Entity CreateZombie(Point tile, int n)
        {
            throw new NotImplementedException("EntityFactory.CreateZombie");
        }

        public static Entity CreatePrisoner(List<Point> spawnTiles, List<Point> escapeTiles)
        {
            throw new NotImplementedException("EntityFactory.CreatePrisoner");
        }

        public static Entity CreateVisualIndicator(Entity target)
        {
            throw new NotImplementedException("EntityFactory.CreateVisualIndicator");
        }

        public static Entity CreateVisualIndicator(Vector2 worldPosition)
        {
            throw new NotImplementedException("EntityFactory.CreateVisualIndicator");
        }

        public static void CreateSmokeParticle(object sender, EventArgs args)
        {
            throw new NotImplementedException("EntityFactory.CreateSmokeParticle");
        }
    }
}

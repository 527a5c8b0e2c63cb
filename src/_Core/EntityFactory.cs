/*
 * Static builders for entities: plain and sprite-sheet sprites, text, timed text, buttons, map
 * entities, zombies, escaping prisoners, flashing indicators and smoke puffs. Overloads fill in
 * defaults and chain to the fullest form, and the centre-origin versions build first and then
 * re-centre. Map entities and tile positions come from the MapManager currently held by
 * GameBase.ptr, so a map must be loaded before those calls. Random tiles come from the game's
 * Rand. Indicators and smoke are also added to the effects layer list, while the sprite and text
 * builders only return the entity.
 */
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
            // Zero position and zero origin, so the texture's top-left corner sits at the world
            // origin.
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
            // The sheet is found from the sprite's name, and that sprite's rectangle within the
            // sheet becomes the source rectangle.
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
            // Centred after creation, because the centre depends on the texture assigned there.
            entity.SetOriginCentreOfTexture();
            return entity;
        }

        public static Entity CreateSpriteCentreOrigin(string name, string spriteName, Vector2 position)
        {
            // Always unrotated.
            Entity entity = CreateSprite(name, spriteName, position, 0f);
            entity.SetOriginCentreOfTexture();
            return entity;
        }

        public static Entity CreateText(string name, FontType font, Vector2 position, string text, Color color)
        {
            // The defaults are a top-left origin and regular text.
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
            // The text is built in full first; timing is layered on afterwards.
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

        static MapManager MapManager
        {
            // Read on every use, so the factory follows whichever MapManager the game holds at the
            // time.
            get { return GameBase.ptr.MapManager; }
        }

        static Point RandomTile(List<Point> tiles)
        {
            // The index comes from the game's Rand, bounded by the list's count. An empty list has
            // no tile to return.
            return tiles[GameBase.ptr.Rand.GetInt(tiles.Count)];
        }

        /// <summary>
        /// An entity of a template in its list, not yet drawn or updated.
        /// </summary>
        public static Entity Create(string templateName, string key, Vector2 worldPosition)
        {
            Entity entity = MapManager.CreateEntity(templateName, key, worldPosition);
            // The entity stays hidden and frozen until the caller turns drawing and updating back
            // on.
            entity.State.canDraw(false);
            entity.State.canUpdate(false);
            return entity;
        }

        public static Entity CreateZombie(List<Point> spawnTiles)
        {
            // Uses n = 0.
            return CreateZombie(RandomTile(spawnTiles), 0);
        }

        public static Entity CreateZombie(List<Point> spawnTiles, int n)
        {
            return CreateZombie(RandomTile(spawnTiles), n);
        }

        /// <summary>
        /// A zombie that already knows where the player is.
        /// </summary>
        public static Entity CreateZombie(Point tile, int n)
        {
            // Both the template and the key are "zombie". The tile is converted to a world
            // position through the current map.
            Entity zombie = MapManager.CreateEntity("zombie", "zombie", MapManager.CurrentMap.MapToWorld(tile));
            // Starts with the Attack order and with awareness already on, then fades in.
            zombie.AIOrder = AIOrder.Attack;
            zombie.AwarenessComponentLookup.IsAware = true;
            zombie.FadeIn();
            return zombie;
        }

        /// <summary>
        /// A prisoner named "escapee" running for one of the escape tiles.
        /// </summary>
        public static Entity CreatePrisoner(List<Point> spawnTiles, List<Point> escapeTiles)
        {
            // Spawn and escape tiles are drawn independently, so a tile present in both lists can
            // put the prisoner on its goal from the start.
            Entity prisoner = MapManager.CreateEntity("npc", "escapee", MapManager.CurrentMap.MapToWorld(RandomTile(spawnTiles)));
            prisoner.AIOrder = AIOrder.RunToPosition;
            prisoner.PositionToMoveTo = MapManager.CurrentMap.MapToWorld(RandomTile(escapeTiles));
            prisoner.FadeIn();
            return prisoner;
        }

        public static Entity CreateVisualIndicator(Entity target)
        {
            // Placed one map tile above the target. With a tile size of, say, 32, a target at
            // (100, 200) gives (100, 168). It then follows the target.
            Entity indicator = CreateVisualIndicator(target.Position - new Vector2(0, Map.MapTileSize));
            indicator.Follows = target;
            return indicator;
        }

        /// <summary>
        /// A marker over a place or an entity: "talk to me", "go here".
        /// </summary>
        public static Entity CreateVisualIndicator(Vector2 worldPosition)
        {
            Entity indicator = CreateSpriteCentreOrigin("indicator", "indicator", worldPosition);
            indicator.Color = Color.Yellow;
            // int.MaxValue as the flash argument keeps it flashing for all practical purposes
            // until it is removed.
            indicator.StartFlashing(int.MaxValue);
            GameBase.ptr.EntityManagerContainer[MapManager.LayerEffects].Add(indicator);
            return indicator;
        }

        /// <summary>
        /// One puff of smoke that grows and fades away (SmokeParticleEventArgs says where and how).
        /// </summary>
        public static void CreateSmokeParticle(object sender, EventArgs args)
        {
            // args must be a SmokeParticleEventArgs, or the cast throws InvalidCastException.
            SmokeParticleEventArgs smoke = (SmokeParticleEventArgs)args;
            Entity particle = CreateSpriteCentreOrigin("smoke", "smoke", smoke.position);
            particle.Color = Color.Gray;
            particle.Scale = smoke.startScale;
            // Scaling and fading share lifeTime, so the puff reaches endScale as it disappears,
            // starting from 0.6 alpha.
            particle.ScaleTo(smoke.lifeTime, smoke.endScale);
            particle.Alpha = 0.6f;
            particle.FadeAndDie(smoke.lifeTime);
            GameBase.ptr.EntityManagerContainer[MapManager.LayerEffects].Add(particle);
        }
    }
}

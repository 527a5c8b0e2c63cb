/*
 * Runs a subway map with a locked exit. A sleeping zombie holds the street-level key, and a group
 * of zombies patrols a column of the track. Light grows as the player moves down the map.
 * Interacting with the key zombie gives the key and changes the exit door's Locked flag. Opening
 * that door afterwards takes the key back, may advance an achievement, and completes the chapter.
 */
using _Core;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace _Game
{
    public class DwMapEventManagerCh5Map4 : MapEventManager
    {
        /// <summary>
        /// Item key shared by the pickup in OnInteract and the removal in OnOpenDoor, so both must
        /// use this same string.
        /// </summary>
        const string KeyToExitMap = "KeyToExitMap";

        Entity entityDoorExit;
        /// <summary>
        /// Set to null once its key is taken, so a later interaction can no longer match it.
        /// </summary>
        Entity entityzombieWithExitKey;
        private float darknessYPos = 0;               // The Y position at which the lighting layer starts to disappear and show the world behind it.
        private float darknessYPosMultiplier = 0;

        /// <summary>
        /// Filled in the constructor with every enemy registered under the key
        /// "entityZombiePatrol".
        /// </summary>
        private List<Entity> entityZombiePatrol = new List<Entity>();

        public DwMapEventManagerCh5Map4(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            map.ActivateLightMask();
            map.DarknessLevel = 0;

            // Light reaches full level 20 tiles down the map. At tile 10, diff is 10 tiles and the
            // level is 1 - 10/20 = 0.5.
            darknessYPos = (Map.MapTileSize * 20);
            darknessYPosMultiplier = 1.0f / darknessYPos;


            missionTextTitle = "Continue along the subway track";
            missionTextInventory = missionTextTitle;

            entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
            // The Locked flag starts false here and is set true in OnInteract when the key is
            // taken.
            entityDoorExit.Flags.Set(EntityFlag.Locked, false);
            entityDoorExit.Description = "STREET LEVEL";

            entityzombieWithExitKey = GameBase.ptr.EntityManagerContainer.FromKey("entityzombieWithExitKey");
            entityzombieWithExitKey.Flags.Set(EntityFlag.Static, true); //sleeping, does not have to update when hes asleep!
            GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Enemy].FromKey("entityZombiePatrol", entityZombiePatrol);

            // The two ends of the patrol route, tiles (5,2) and (5,82), are converted to world
            // positions and given to every patrol zombie.
            List<Point> patrolPoints = new List<Point>();
            patrolPoints.Add(new Point(5, 2));
            patrolPoints.Add(new Point(5, 82));
            List<Vector2> worldpos = new List<Vector2>();
            map.MapToWorld(patrolPoints, worldpos, true);

            foreach (Entity entity in entityZombiePatrol)
            {
                entity.Speed = entity.VariantsDB.GetFloat(VariantCommonNames.EntityDefaultPatrolSpeed);
                entity.Flags.Set(EntityFlag.Wander, true);
                entity.AddPatrol(worldpos);
            }

        }

        private void UpdateMapDarknessLevel()
        {
            if (player.Position.Y >= darknessYPos)
            {
                map.DarknessLevel = 1;
            }
            else
            {
                float diff = darknessYPos - player.Position.Y;
                map.DarknessLevel = 1 - (diff * darknessYPosMultiplier);
            }
        }

        public override void OnOpenDoor(Entity entity)
        {
            if (entityDoorExit == entity)
            {
                // Counts the whole Ally manager, so five or more entities in it advance the
                // achievement.
                if (GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally].Count > 4)
                {
                    GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.Ch5MapXPass);
                }
                // The key is removed before OnExitMap, so it does not leave the map in the
                // inventory.
                player.ItemCarrierComponentLookup.Remove(KeyToExitMap);
                OnExitMap();
            }
        }

        public override bool OnChangeTile(Entity entity)
        {
            return base.OnChangeTile(entity);
        }

        public override void OnInteract(Entity entity)
        {
            if (entityzombieWithExitKey == entity)
            {
                entityzombieWithExitKey = null;

                // Taking the key is what sets the exit door's Locked flag to true.
                entityDoorExit.Flags.Set(EntityFlag.Locked, true);
                string description = "Key to street level";
                player.ItemCarrierComponentLookup.Add(KeyToExitMap, "Key", description, "ui_icon_key");
                // Lets the map manager announce the new key, using the same description as the
                // inventory entry.
                mapManager.OnPlayerReceivedKey(description);

                RemoveEntityFromInteractionManager(entity);

                return;
            }

            base.OnInteract(entity);
        }

        public override void OnKilledEntity(Entity entity)
        {
            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            return "ZodiacLabs_Ambient";
        }

        public override Vector2 CameraPosition()
        {
            return Temp.Vector2(player.Position.X, player.Position.Y - Map.MapTileSize);
        }

        public override void Update(GameTime gameTime)
        {
            // Darkness is updated before base.Update here, which is the opposite order from the
            // tunnel map.
            UpdateMapDarknessLevel();
            base.Update(gameTime);
        }

        public override void OnExitMap()
        {
            Map.mapToLoad = Map.ChapterCompleted;
        }
    }
}

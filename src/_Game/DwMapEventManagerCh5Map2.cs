/*
 * Event handler for a subway map. The constructor switches on the light mask and sets a darkness
 * band over the last 25 tile rows. It looks up keyed entities, locking the exit door until the key
 * zombie is searched, and freezes the infected survivors with a very long turn timer. Opening the
 * trigger door starts timed spawning of five zombies on three tiles. Opening the exit door takes
 * the key and loads Ch5Map3. The first vaccinated survivor starts walking to the player's start
 * tile and puts the others on short timers. Survivors reaching that tile fade out and are dropped
 * from the list.
 */
using System;
using System.Collections.Generic;
using _Core;
using Microsoft.Xna.Framework;

namespace _Game
{
    public class DwMapEventManagerCh5Map2 : MapEventManager
    {
        /// <summary>
        /// Item key under which the exit key is added on pickup and removed on use.
        /// </summary>
        private const string KeyToExitMap = "KeyToExitMap";
        private List<Point> spawnTiles = new List<Point>();
        /// <summary>
        /// Survivors still on the map; an entry is removed when it reaches the start tile.
        /// </summary>
        private List<Entity> entitySurvivors = new List<Entity>();

        private Entity entityDoorExit;
        private Entity entityDoorTriggerZombiesSpawn;
        /// <summary>
        /// Cleared after its key is taken, so later interactions with it go to the base handler.
        /// </summary>
        private Entity entityzombieWithExitKey;
        /// <summary>
        /// Null while no spawning is due; it is created by the trigger door and cleared when the
        /// count runs out.
        /// </summary>
        private TimerRandom timeZombieSpawn;
        private int numZombiesToSpawn;

        private float darknessYPos;
        private float darknessYPosMultiplier;
        /// <summary>
        /// The first survivor vaccinated; once set, the first-vaccination effects do not run again.
        /// </summary>
        private Entity entitySurvivorVaccinated;
        /// <summary>
        /// Ensures the flashlight voice line plays once.
        /// </summary>
        private bool triggeredVo;
        
        public DwMapEventManagerCh5Map2(Map _map, Chapter _chapter) :
            base(_map, _chapter)
        {
            // Unlike the tunnel map, the band is set up here in the constructor rather than
            // deferred to Update.
            map.ActivateLightMask();

            map.DarknessLevel = 0.0f;
            darknessYPos = Map.MapTileSize * (map.NumTilesY - 25);
            float size = (Map.MapTileSize*map.NumTilesY) - darknessYPos;
            darknessYPosMultiplier = 1.0f / size;

            missionTextTitle = "Get to the end of subway";
            missionTextInventory = missionTextTitle;

            // The trigger door refills this list with the same three tiles.
            spawnTiles.Add(Temp.Point(15, 4));
            spawnTiles.Add(Temp.Point(15, 5));
            spawnTiles.Add(Temp.Point(15, 6));

            entityDoorTriggerZombiesSpawn = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorTriggerZombiesSpawn");

            entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("openDoor0");
            // The exit door cannot be used until the key is taken from the key zombie.
            entityDoorExit.Flags.Set(EntityFlag.CanBeInteractedWith, false);
            entityDoorExit.Description = "MAINTENANCE ROOMS";

            // there should be one zombie with the key to the next map
            entityzombieWithExitKey = GameBase.ptr.EntityManagerContainer.FromKey("entityzombieWithExitKey");
            entityzombieWithExitKey.Flags.Set(EntityFlag.WanderOnce, true);

            // The survivors are infected and will turn into zombies if not vaccinated.
            GameBase.ptr.EntityManagerContainer[(int)EntityType.Player].FromKey("entitySurvivor", entitySurvivors);
            foreach (var entity in entitySurvivors)
            {
                entity.Flags.Set(EntityFlag.Immobile, true);
                entity.Flags.Set(EntityFlag.CannotDie, true);
                entity.AwarenessComponentLookup.IsInfected = true;
                entity.AIOrder = AIOrder.DoNothing;
                // A very large delay, so survivors do not turn until OnVaccinated replaces it.
                entity.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 60000000;
            }

            GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_its_so_dark");
        }

        private void UpdateMapDarknessLevel()
        {
            // I've put this back in as I only want the darkness to
            // apply to the subway station and not the start. It's
            // a bit of a cheat, but qickest way I could think of to
            // achieve this.
            if (player.Position.Y <= darknessYPos)
            {
                // Above the band is fully dark, and the first entry also plays the flashlight
                // voice line.
                map.DarknessLevel = 1.0f;

                if (!triggeredVo)
                {
                    triggeredVo = true;
                    GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_use_your_flashlights");
                }
            }
            else
            {
                // For example, a player halfway down the 25-row band gets DarknessLevel 0.5.
                float height = player.Position.Y - darknessYPos;
                
                // 1 is dark, 0 is light.
                map.DarknessLevel = 1.0f - (height * darknessYPosMultiplier);
            }
        }

        public override bool OnChangeTile(Entity entity)
        {
            // survivors that reach the start tile leave the map
            if (entitySurvivors.Contains(entity) && entity.PositionTile == map.playerStartTile)
            {
                // Removing it from the list keeps later vaccinations and timer changes from
                // touching it; returning true skips base handling.
                entity.FadeAndDie();
                entitySurvivors.Remove(entity);
                return true;
            }

            return base.OnChangeTile(entity);
        }

        public override void OnInteract(Entity entity)
        {
            // Matches only once, because the field is nulled below.
            if (entity == entityzombieWithExitKey)
            {
                // allow map exit
                entityzombieWithExitKey = null;
                entityDoorExit.Flags.Set(EntityFlag.CanBeInteractedWith, true);
                var description = "Key to enter subway building";
                // Stored under KeyToExitMap so OnOpenDoor can remove it when the exit door opens.
                player.ItemCarrierComponentLookup.Add(KeyToExitMap, "Key", description, "ui_icon_key");
                mapManager.OnPlayerReceivedKey(description);
                base.RemoveEntityFromInteractionManager(entity);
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

        public override void OnOpenDoor(Entity entity)
        {
            // The exit door takes the key and leaves the map, returning before the trigger-door
            // check.
            if (entityDoorExit == entity)
            {
                player.ItemCarrierComponentLookup.Remove(KeyToExitMap);
                OnExitMap();

                return;
            }
            
            if (entityDoorTriggerZombiesSpawn == entity)
            {
                // Nulled so that opening the door again does not restart the spawning.
                entityDoorTriggerZombiesSpawn = null;

                numZombiesToSpawn = 5;
                // Five zombies, spawned at random intervals with bounds 500 and 2000.
                timeZombieSpawn = new TimerRandom(500, 2000);

                // Resets the spawn list to the same three tiles set in the constructor.
                spawnTiles.Clear();
                spawnTiles.Add(new Point(15, 4));
                spawnTiles.Add(new Point(15, 5));
                spawnTiles.Add(new Point(15, 6));
            }
        }

        public override void OnVaccinated(Entity entity)
        {
            // vaccinate allies who are being turned
            if (entitySurvivors.Contains(entity) && entity.IsAlly())
            {
                // The survivor can now move and die, and heads for the start tile, where
                // OnChangeTile removes it.
                entity.Flags.Set(EntityFlag.Immobile, false);
                entity.Flags.Set(EntityFlag.CannotDie, false);
                entity.Flags.Set(EntityFlag.NoBlood, true);
                entity.PositionToMoveTo = map.MapToWorld(map.playerStartTile);

                // Only the first vaccination reports found health and speeds up the others.
                if (entitySurvivorVaccinated == null)
                {
                    mapManager.OnPlayerFoundHealth();
                    entitySurvivorVaccinated = entity;

                    // the other infected survivors turn shortly afterwards
                    foreach (var entitySurvivor in entitySurvivors)
                    {
                        // Survivors whose IsInfected is false are skipped.
                        if (entitySurvivor.AwarenessComponentLookup.IsInfected)
                        {
                            // GetInt(2, 4) times 1000, so a roll of 3 gives 3000.
                            entitySurvivor.AwarenessComponentLookup.TimeUntilChangeIntoZombie =
                                GameBase.ptr.Rand.GetInt(2, 4)*1000;
                        }
                    }
                }
            }
        }

        public override Vector2 CameraPosition()
        {
            return Temp.Vector2(player.Position.X, player.Position.Y - Map.MapTileSize);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Darkness is updated every frame, after the base update.
            UpdateMapDarknessLevel();

            if (timeZombieSpawn != null)
            {
                if (timeZombieSpawn.Update(gameTime))
                {
                    // spawn zombie
                    if (GameBase.ptr.CanSpawnEntity() &&
                        GameBase.ptr.EntityManagerContainer[(int)EntityType.Enemy].Count < 30)
                    {
                        EntityFactory.CreateZombie(spawnTiles, 5);

                        numZombiesToSpawn--;
                        // After the fifth spawn the timer is cleared and spawning stops.
                        if (numZombiesToSpawn < 1)
                        {
                            timeZombieSpawn = null;
                        }
                    }
                }
            }
        }

        public override void OnExitMap()
        {
            // Opening the exit door leads here and loads Ch5Map3.
            Map.mapToLoad = "Ch5Map3";
        }
    }
}

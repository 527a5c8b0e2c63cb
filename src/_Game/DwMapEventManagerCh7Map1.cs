/*
 * Runs a street defence map in front of a university. The player and armed survivors face a fixed
 * number of zombies that spawn on a random timer. The timer speeds up once the player moves north
 * past a set row. Once every zombie has spawned and died, the survivors idle until the player
 * talks to one. That conversation opens the university door and adds the exit tiles. The player
 * reaching those tiles loads "Ch7Map2", and a survivor reaching them fades away.
 * entityDoorUniversityEntrance stays non-null until the conversation ends, which is what gates the
 * conversation and the all-killed check.
 */
using _Core;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace _Game
{
    public class DwMapEventManagerCh7Map1 : MapEventManager
    {
        /// <summary>
        /// A tile row. When the player's tile Y drops below it, the spawn interval tightens.
        /// </summary>
        const int changeZombieSpawnTimeYPosition = 30;

        Entity entityDoorUniversityEntrance;
        List<Point> spawnTiles = new System.Collections.Generic.List<Point>();
        /// <summary>
        /// Random spawn delay, between 500 and 4000 at first and between 250 and 1000 later. Update
        /// sets it to null after the last spawn, which stops spawning and also the tightening check
        /// in OnChangeTile.
        /// </summary>
        TimerRandom timeZombieSpawn = new TimerRandom(500, 4000);
        /// <summary>
        /// Counts down only when a zombie is actually created, so a tick that CanSpawnEntity
        /// refuses does not use up a spawn.
        /// </summary>
        int numZombiesToSpawn = 25;
        string musicName = "ZodiacCore_Combat";
        bool zombieSpawnTimeChanged = false;


        public DwMapEventManagerCh7Map1(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            missionTextTitle = "Get to the university";
            missionTextInventory = missionTextTitle;

            spawnTiles.Add(new Point(12, 70));
            spawnTiles.Add(new Point(15, 70));
            spawnTiles.Add(new Point(18, 70));

            entityDoorUniversityEntrance = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorUniversityEntrance");
            entityDoorUniversityEntrance.Flags.Set(EntityFlag.Locked, false);
            entityDoorUniversityEntrance.Description = "UNIVERSITY ENTRANCE";

            foreach (Entity entity in GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally])
            {
                if (!entity.IsPlayer())
                {
                    entity.AIOrder = AIOrder.Attack;

                    // Picked for every non-player ally, but only given to allies that have no
                    // weapons component yet.
                    var weaponGiven = GameBase.ptr.Rand.GetBool() ? "weapon_mp5" : "weapon_shotgun";

                    if (!entity.IsWeaponUser())
                    {
                        entity.Add(new WeaponsComponent(entity, weaponGiven));
                    }
                }
            }

            EquipPlayerInventory();
        }

        protected override void EquipPlayerInventory()
        {
            base.EquipPlayerInventory();
            player.ItemCarrierComponentLookup.Add("item_health", 2);
            player.WeaponsComponentLookup.AddWeapon("weapon_m16");
            AddSilencer();
            // Selects the last weapon in the player's list.
            player.WeaponsComponentLookup.ChangeWeaponByIndex(player.WeaponsComponentLookup.NumWeapons() - 1);
            GameBase.ptr.MapManager.weaponPanel.OnChangeWeapon(0);
        }

        public override bool OnChangeTile(Entity entity)
        {
            // exitTiles stays empty until OnSurvivorFirstMeetingEnd adds them, so nothing exits
            // before the talk.
            if (exitTiles.Count > 0 && exitTiles.Contains(entity.PositionTile))
            {
                if (entity.IsPlayer())
                {
                    Map.mapToLoad = "Ch7Map2";
                }
                else if (entity.IsAlly())
                {
                    entity.FadeAndDie();
                }
            }

            // Runs once. zombieSpawnTimeChanged latches it, and a null timer means spawning has
            // already finished.
            if (entity.IsPlayer() && !zombieSpawnTimeChanged && timeZombieSpawn != null)
            {
                if (entity.PositionTile.Y < changeZombieSpawnTimeYPosition)
                {
                    timeZombieSpawn.Set(250, 1000);
                    zombieSpawnTimeChanged = true;
                }
            }

            return base.OnChangeTile(entity);
        }
        public override void OnInteract(Entity entity)
        {
            base.OnInteract(entity);
        }

        public override void OnStartConversation(Entity entity)
        {
            // Only offered while the door field is set. The meeting end handler clears it, so the
            // talk happens once.
            if (entity.IsAlly() && entityDoorUniversityEntrance != null)
            {
                conversation.Add(entity, "Get inside before more of them get get here!");
                // The same handler is passed for both conversation callbacks, so either way the
                // survivors are sent on.
                conversation.Start(entity, OnSurvivorFirstMeetingEnd, OnSurvivorFirstMeetingEnd);
            }

            base.OnStartConversation(entity);
        }

        public void OnSurvivorFirstMeetingEnd(object sender, EventArgs args)
        {
            missionTextTitle = "Enter the university";
            missionTextInventory = missionTextTitle;

            //send survivors to attack university
            exitTiles.Add(Temp.Point(14, 1));
            exitTiles.Add(Temp.Point(15, 1));

            foreach (Entity entity in GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally])
            {
                if (!entity.IsPlayer())
                {
                    entity.Flags.Set(EntityFlag.Guard, false);
                    entity.Flags.Set(EntityFlag.Idle, false);
                    entity.Flags.Set(EntityFlag.Wander, true);
                    // Every survivor heads to the first exit tile, (14,1). Reaching an exit tile
                    // makes it fade out in OnChangeTile.
                    entity.PositionToMoveTo = map.MapToWorld(exitTiles[0]);
                }
            }

            entityDoorUniversityEntrance.Flags.Set(EntityFlag.Locked, true);
            map.OpenDoor(entityDoorUniversityEntrance);
            // Clearing this blocks another conversation and the all-killed branch in
            // OnKilledEntity.
            entityDoorUniversityEntrance = null;

            missionTextTitle = "Enter the university";
            missionTextInventory = missionTextTitle;
        }

        public override void OnKilledEntity(Entity entity)
        {
            if (entity.IsEnemy() && // entity is zombie
                GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Enemy].Count == 0 && // all target zombie are killed
                numZombiesToSpawn == 0 && //all to be spawned zombies are spawned and killed
                entityDoorUniversityEntrance != null) // the survivors have not yet been sent in
            {

                foreach (Entity ent in GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally])
                {
                    if (!ent.IsPlayer())
                    {
                        ent.Flags.Set(EntityFlag.Guard, true);
                        ent.Flags.Set(EntityFlag.Idle, true);
                    }
                }

                missionTextTitle = "Talk to survivors";
                missionTextInventory = missionTextTitle;
                // MusicName returns this field, so the track changes as soon as the wave is
                // cleared.
                musicName = "ZodiacBridemex_Conversation";
            }
            else if (entity.IsAlly() && //ent is ally
                !entity.IsPlayer() && //ent is not player
                GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Ally].Count == 1) // all survivors are killed
            {
                GameBase.ptr.MapManager.OnFailedObjective("Survivors have died!");
            }

            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            return musicName;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            //update enemy spawn
            if (timeZombieSpawn != null)
            {
                if (timeZombieSpawn.Update(gameTime))
                {
                    if (GameBase.ptr.CanSpawnEntity())
                    {
                        EntityFactory.CreateZombie(spawnTiles);
                        numZombiesToSpawn--;

                        if (numZombiesToSpawn == 0)
                        {
                            // Setting the timer to null both ends spawning and skips this block on
                            // later frames.
                            timeZombieSpawn = null;
                        }
                    }
                }
            }

            foreach (Entity entity in GameBase.ptr.EntityManagerContainer[EntityManagerContainer.EntityManagerType.Enemy])
            {
                //do this once to set the zombie target to the player
                if (entity.Target == null)
                {
                    entity.Target = player;
                }
            }
        }

        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            OnExitMap();
        }

        public override void OnExitMap()
        {
            Map.mapToLoad = "Ch7Map2";
        }
    }
}

/*
 * Runs the scripted events of the car-park map. The constructor flags both doors as unopenable,
 * makes the pilot and soldiers invincible and equips the player, and nothing hostile happens until
 * the player talks to a soldier. Ending that briefing opens the exit door, sets spawn tiles and
 * starts a random timer, and Update uses that timer to spawn zombies until a fixed count runs out.
 * Once the count is spent and no zombies remain, a kill sets the exit tiles, brings back ambient
 * music and lets the soldiers offer ammo or a medpack. Stepping on the exit tiles queues the next
 * map.
 */
using System;
using Microsoft.Xna.Framework;
using _Core;
using System.Collections.Generic;

namespace _Game
{
    public class DwMapEventManagerCh4Map1 : MapEventManager
    {
        /// <summary>
        /// Compared against each killed entity in OnKilledEntity, and set to null after its death
        /// so that branch can only run once.
        /// </summary>
        Entity entityPilot;
        /// <summary>
        /// Stays non-null until the 30th timed spawn; Update then opens this door, adds its tiles
        /// and clears the field.
        /// </summary>
        Entity entityDoorZombieSpawn;
        /// <summary>
        /// Also works as a one-shot flag: OnSpokenToSoldiers1 opens this door and nulls the field,
        /// which stops OnStartConversation from replaying the briefing.
        /// </summary>
        Entity entityDoorExit;
        /// <summary>
        /// Null until the briefing ends and null again once every zombie has spawned; Update spawns
        /// only while it is set.
        /// </summary>
        TimerRandom timeZombieSpawn;
        /// <summary>
        /// Starts empty, gets three tiles at x 36 after the briefing, and gets two more at x 32
        /// when the side door opens.
        /// </summary>
        List<Point> spawnTiles = new List<Point>();
        /// <summary>
        /// Drops by one for each timed spawn in Update; the two extra zombies at the side door are
        /// not counted. Example: the 30th spawn takes it from 16 to 15 and opens the door, and the
        /// 45th takes it to 0 and stops the timer.
        /// </summary>
        int numZombiesLeftToSpawn = 45;
        /// <summary>
        /// Read by MusicName; true from the end of the briefing until the last zombie dies.
        /// </summary>
        bool playCombatMusic;
        /// <summary>
        /// Set once in OnKilledEntity; it switches soldier conversations from the briefing to the
        /// supply offer.
        /// </summary>
        bool killedAllZombies;
        /// <summary>
        /// Filled in the constructor from the talkable-survivor group by key; OnStartConversation
        /// uses membership in it to tell soldiers from other NPCs.
        /// </summary>
        List<Entity> entitySoldiers = new List<Entity>();

        public DwMapEventManagerCh4Map1(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            // mission text
            missionTextTitle = "Find a way out of the car park";
            missionTextInventory = missionTextTitle;

            // pilot
            entityPilot = GameBase.ptr.EntityManagerContainer.FromKey("ally_pilot_human");
            entityPilot.Flags.Set(EntityFlag.IsPassive, true);
            entityPilot.AIOrder = AIOrder.Stop;
            entityPilot.Flags.Set(EntityFlag.IsInvincible, true);
            entityPilot.Flags.Set(EntityFlag.CanBeExecuted, false);
            
            // hide exit door
            entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
            entityDoorExit.Flags.Set(EntityFlag.NoBarricade, false); // can't open door
            entityDoorExit.Description = "EXIT TO STREET";
            // The exit door rattles at random from the start; the spawn door only starts rattling
            // once the briefing ends.
            entityDoorExit.AddRandomVibration(500, 3000, "door_rattle_wood");

            // hide zombie spawn door
            entityDoorZombieSpawn = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorZombieSpawn");
            entityDoorZombieSpawn.Flags.Set(EntityFlag.NoBarricade, false); // can't open door

            // helicopter rotor
            Entity entity = GameBase.ptr.EntityManagerContainer.FromKey("prop_helicopter_rotor");
            entity.Flags.Set(EntityFlag.StayAwakeOffScreen, true);

            // equip player
            EquipPlayerInventory();

            // set soldiers
            GameBase.ptr.EntityManagerContainer[(int)EntityGroup.SurvivorCanTalkTo].FromKey("ally_soldier_human", entitySoldiers);
            // Soldiers start out dropping items, flash-immune, invincible and patrolling; the
            // later handlers toggle only the first two flags.
            foreach (Entity soldier in entitySoldiers)
            {
                soldier.Flags.Set(EntityFlag.DropsItem, true);
                soldier.Flags.Set(EntityFlag.IsImmuneFromFlash, true);
                soldier.Flags.Set(EntityFlag.IsInvincible, true);
                soldier.Flags.Set(EntityFlag.CanBeExecuted, false);
                soldier.AIOrder = AIOrder.Patrol;
            }
        }

        /// <summary>
        /// Runs after the base kit is given. It adds two health items and an MP5 with a silencer,
        /// then selects the last weapon slot, NumWeapons() - 1, so with three weapons index 2 is
        /// chosen.
        /// </summary>
        protected override void EquipPlayerInventory()
        {
            // items
            base.EquipPlayerInventory();

            // set mp5
            player.ItemCarrierComponentLookup.Add("item_health", 2);
            player.WeaponsComponentLookup.AddWeapon("weapon_mp5");
            AddSilencer();
            player.WeaponsComponentLookup.ChangeWeaponByIndex(player.WeaponsComponentLookup.NumWeapons() - 1);
            GameBase.ptr.MapManager.weaponPanel.OnChangeWeapon(0);
        }

        /// <summary>
        /// Adds nothing to the base tile handling.
        /// </summary>
        public override bool OnChangeTile(Entity entity)
        {
            return base.OnChangeTile(entity);
        }

        public override void OnInteract(Entity entity)
        {
            // interact with object
            base.OnInteract(entity);
        }

        /// <summary>
        /// Soldiers get one of two scripts: the supply offer once all zombies are dead, or the
        /// briefing while the exit door is still shut. Between those two points the conversation is
        /// cleared and nothing is added. The base handler runs for every entity afterwards.
        /// </summary>
        public override void OnStartConversation(Entity entity)
        {
            // interact with NPC
            if (entitySoldiers.Contains(entity))
            {
                conversation.Clear();

                // usual
                if (killedAllZombies)
                {
                    conversation.Add(entity, "I am going to stay here and wait for evac. I have some supplies, which do you need?", "Take Ammo", new EventHandler(OnGiveAmmo), "Take Medpack", new EventHandler(OnGiveHealth));
                    // Start gets no handler as its second argument and OnGiveAmmo as its third.
                    conversation.Start(entity, null, new EventHandler(OnGiveAmmo));
                }
                else if (entityDoorExit != null)
                {
                    conversation.Add(entityPilot, "Can you tell me the situation here? We need to get to the forward command base");
                    conversation.Add(entity, "The situation is... bad. We thought we had control of things a couple of hours ago.");
                    conversation.Add(entity, "Problem is we were rescuing civilians only for them to change and infect other people afterwards");
                    conversation.Add(entity, "The army has pretty much abandoned this city, though we have kept a base open to the east for any survivors.");
                    conversation.Add(player, "We need to get going!");
                    conversation.Add(entity, "Don't be so impatient, lady. Things are worse than you realize.");
                    conversation.Add(player, "You're not hearing me. I need to get into the city. I need to find my son.");
                    conversation.Add(entity, "Wait! I can hear them coming, they must have been attracted by the noise of the helicopter. Get Ready!");
                    // Both handler arguments are OnSpokenToSoldiers1, so the fight starts through
                    // that method whichever one Start invokes.
                    conversation.Start(entity, new EventHandler(OnSpokenToSoldiers1), new EventHandler(OnSpokenToSoldiers1));
                }
            }

            base.OnStartConversation(entity);
        }

        /// <summary>
        /// Calls the ammo pickup three times for a single choice, then shares the closing step with
        /// the medpack choice.
        /// </summary>
        void OnGiveAmmo(object sender, EventArgs e)
        {
            for (int i = 0; i < 3; i++ )
            {
                mapManager.OnPlayerReceivedAmmo();
            }
            OnSpokenToSoldiers2();
        }
        /// <summary>
        /// Gives one health pickup, then closes the conversation the same way as the ammo choice.
        /// </summary>
        void OnGiveHealth(object sender, EventArgs e)
        {
            mapManager.OnPlayerFoundHealth();
            OnSpokenToSoldiers2();
        }
        /// <summary>
        /// Clears DropsItem on every soldier, then ends the conversation by calling its OnFinish
        /// directly with a null sender.
        /// </summary>
        void OnSpokenToSoldiers2()
        {
            foreach (Entity soldier in entitySoldiers)
            {
                soldier.Flags.Set(EntityFlag.DropsItem, false);
            }
            conversation.OnFinish(null, EventArgs.Empty);
        }
        /// <summary>
        /// Starts the fight. It clears the soldiers' item and flash flags, changes the mission text
        /// and seeds three spawn tiles. It also starts the spawn timer with 250 and 2000, opens the
        /// exit door and switches on combat music.
        /// </summary>
        void OnSpokenToSoldiers1(object sender, EventArgs e)
        {
            foreach (Entity soldier in entitySoldiers)
            {
                soldier.Flags.Set(EntityFlag.DropsItem, false);
                soldier.Flags.Set(EntityFlag.IsImmuneFromFlash, false);
            }
            // mission text
            missionTextTitle = "Kill all zombies; pilot must survive";
            missionTextInventory = missionTextTitle;

            // zombies
            spawnTiles.Add(new Point(36, 50));
            spawnTiles.Add(new Point(36, 51));
            spawnTiles.Add(new Point(36, 52));
            entityDoorZombieSpawn.AddRandomVibration(500, 3000, "door_rattle_wood");
            timeZombieSpawn = new TimerRandom(250, 2000);

            // sort out doors
            map.OpenDoor(entityDoorExit);
            // Nulling the field marks the briefing as done for OnStartConversation.
            entityDoorExit = null;

            // music
            playCombatMusic = true;
        }

        /// <summary>
        /// A pilot death fails the objective. Otherwise an enemy kill ends the wave only when the
        /// spawn count is spent and the zombie group is empty.
        /// </summary>
        public override void OnKilledEntity(Entity entity)
        {
            // when enemy killed
            if (entityPilot == entity)
            {
                GameBase.ptr.MapManager.OnFailedObjective("Pilot has died!", entityPilot.Position);
                portraitManager.Remove(entityPilot);
                entityPilot = null;
            }
            else if (entity.IsEnemy() && numZombiesLeftToSpawn <= 0 && GameBase.ptr.EntityManagerContainer[(int)EntityGroup.EnemyZombie].Count < 1)
            {
                // mission text
                missionTextTitle = "Exit the car park";
                missionTextInventory = missionTextTitle;
                // exit tiles
                exitTiles.Add(Temp.Point(37, 50));
                exitTiles.Add(Temp.Point(37, 51));
                exitTiles.Add(Temp.Point(37, 52));
                playCombatMusic = false;
                foreach (Entity soldier in entitySoldiers)
                {
                    // Turns the soldiers' flags back on for the supply offer; OnSpokenToSoldiers2
                    // clears DropsItem again after a single pick.
                    soldier.Flags.Set(EntityFlag.DropsItem, true);
                    soldier.Flags.Set(EntityFlag.IsImmuneFromFlash, true);
                }
                killedAllZombies = true;
            }
            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            return playCombatMusic ? ("ZodiacPage_Combat") : ("ZodiacHQ_Ambient");
        }

        /// <summary>
        /// Spawns at most one zombie per frame. The timer is checked last, so it only advances
        /// while spawning is allowed and there are fewer than 30 zombies.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // zombies
            if (timeZombieSpawn != null && GameBase.ptr.CanSpawnEntity() && GameBase.ptr.EntityManagerContainer[(int)EntityGroup.EnemyZombie].Count < 30 && timeZombieSpawn.Update(gameTime))
            {
                EntityFactory.CreateZombie(spawnTiles, 3);
                numZombiesLeftToSpawn --;
                // Fires on the 30th timed spawn. It opens the side door, widens the spawn tiles to
                // five and adds two zombies at the door. It then tightens the timer range to 250
                // and 1000.
                if (numZombiesLeftToSpawn == 15)
                {
                    map.OpenDoor(entityDoorZombieSpawn);
                    spawnTiles.Add(new Point(32, 45));
                    spawnTiles.Add(new Point(32, 46));
                    entityDoorZombieSpawn = null;

                    EntityFactory.CreateZombie(new Point(32, 45), 5);
                    EntityFactory.CreateZombie(new Point(32, 45), 5);
                    timeZombieSpawn.Set(250, 1000);
                }

                // With the timer null, the first check in Update fails and spawning ends for good.
                if (numZombiesLeftToSpawn <= 0)
                {
                    timeZombieSpawn = null;
                }
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Map exit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            // Routes tile exits through OnExitMap, so both paths set the same next map.
            OnExitMap();
        }
        public override void OnExitMap()
        {
            Map.mapToLoad = "Ch4Map2";
        }
    }
}

/*
 * Runs a defend-the-pilot sequence on a helicopter map. The pilot's conversation advances through
 * ConversationPilot. The first talk starts timed spawns of 15 zombies from six tiles and switches
 * to combat music. After all have spawned and the enemy manager is empty, an enemy kill enables a
 * second talk, which marks a helicopter rectangle as exit tiles and sends the pilot toward it.
 * Reaching an exit tile removes the pilot and spins the rotor; a dead pilot fails the objective,
 * and leaving through the exit tiles completes the chapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
    public class DwMapEventManagerCh3Map5 : MapEventManager
    {
        /// <summary>
        /// The pilot's next conversation; it starts at FirstMeeting and moves to AllZombiesDead
        /// only in OnKilledEntity.
        /// </summary>
        enum ConversationPilot
        {
            FirstMeeting,
            AllZombiesDead,
            Max,
        }

        Entity entityPilot;
        Entity entityRotor;
        List<Point> spawnTiles = new List<Point>();
        ConversationPilot conversationPilot;
        /// <summary>
        /// Drops by one per spawned zombie; at 0 spawning stops, and 0 is also required before the
        /// AllZombiesDead switch.
        /// </summary>
        int numZombiesLeftToSpawn = 15;
        /// <summary>
        /// Null until the first talk and reset to null after the last spawn, so Update spawns only
        /// between those points.
        /// </summary>
        TimerRandom timeZombieSpawn;
        bool playCombatMusic;

        public DwMapEventManagerCh3Map5(Map _map, Chapter _chapter)
            : base(_map, _chapter)
        {
            // instructions
            missionTextTitle = "Speak to helicopter pilot";
            missionTextInventory = missionTextTitle;

            // Looked up by key; the flags below let the player talk to the pilot from the start.
            entityPilot = GameBase.ptr.EntityManagerContainer.FromKey("entityPilot");
            entityPilot.Flags.Set(EntityFlag.AllowAIUpdate, true);
            entityPilot.Flags.Set(EntityFlag.AllowPathfind, false);
            entityPilot.Flags.Set(EntityFlag.AllowInteract, true);
            entityPilot.Flags.Set(EntityFlag.AllowConversation, true);
            entityPilot.Description = "PILOT";

            entityRotor = GameBase.ptr.EntityManagerContainer.FromKey("prop_helicopter_rotor");
            entityRotor.Flags.Set(EntityFlag.AllowRender, true);

            // The player gets three health items on entering this map.
            player.ItemCarrierComponentLookup.Add("item_health", 3);
        }

        public override void OnStartConversation(Entity entity)
        {
            // Only the pilot gets scripted lines; every entity, pilot or not, then reaches
            // base.OnStartConversation.
            if (entityPilot == entity)
            {
                switch (conversationPilot)
                {
                    case ConversationPilot.FirstMeeting:
                        {
                            portraitManager.Add(entityPilot);

                            conversation.Add(entityPilot, "You arrived just in time, I was just about to leave.");
                            conversation.Add(player, "There's nobody left alive in the hospital, we may as well go.");
                            conversation.Add(entityPilot, "Take this ammo. I can hear those things coming this way; I can't take off until they've all been dealt with!");

                            // OnSpokenToPilotFirst is given in both callback positions of Start.
                            conversation.Start(entityPilot, OnSpokenToPilotFirst, OnSpokenToPilotFirst);
                        }
                        break;

                    case ConversationPilot.AllZombiesDead:
                        {
                            conversation.Add(entityPilot, "Thank god they're all dead. We can leave now.");
                            conversation.Add(entityPilot, "We'll be headed to the army forward command post. That's if it hasn't been overrun by now...");
                            conversation.Add(player, "I can't believe the virus is spreading so fast.");
                            conversation.Add(entityPilot, "Reinforcements are on their way to contain the pandemic. I just hope we don't have to go nuclear...");
                            conversation.Add(entityPilot, "Okay we'll leave as soon as you're ready to get on board.");

                            conversation.Start(entityPilot, OnSpokenToPilotSecond, OnSpokenToPilotSecond);
                        }
                        break;
                }
            }

            base.OnStartConversation(entity);
        }

        /// <summary>
        /// Runs after the first talk: sets the combat objective, stops further talks until the kill
        /// handler allows them, defines the spawn tiles, creates the spawn timer and turns on
        /// combat music.
        /// </summary>
        void OnSpokenToPilotFirst(object sender, EventArgs args)
        {
            missionTextTitle = "Kill all zombies; pilot must survive";
            missionTextInventory = missionTextTitle;

            entityPilot.Flags.Set(EntityFlag.AllowInteract, false);
            entityPilot.Flags.Set(EntityFlag.AllowConversation, false);

            // Six spawn tiles, in pairs at rows 1 and 18 of columns 8 and 10, plus column 27 on
            // both rows.
            spawnTiles.Add(new Point(8, 1));
            spawnTiles.Add(new Point(10, 1));
            spawnTiles.Add(new Point(8, 18));
            spawnTiles.Add(new Point(10, 18));
            spawnTiles.Add(new Point(27, 18));
            spawnTiles.Add(new Point(27, 1));

            // Creating the timer is what starts spawning in Update; 250 and 2000 are the timer's
            // bounds.
            timeZombieSpawn = new TimerRandom(250, 2000);

            playCombatMusic = true;

            // Calls the ammo notification five times, matching the ammo the pilot hands over in
            // the dialogue.
            for (int i = 0; i < 5; i++)
            {
                mapManager.OnPlayerReceivedAmmo();
            }
        }

        /// <summary>
        /// Runs after the second talk: fills exitTiles, stops further talks, sends the pilot to the
        /// helicopter and drops his portrait.
        /// </summary>
        void OnSpokenToPilotSecond(object sender, EventArgs args)
        {
            // open helicopter collider
            SpatialHelper.RectangleAsPoints(Temp.Rectangle(24, 10, 6, 4), exitTiles);

            entityPilot.Flags.Set(EntityFlag.AllowInteract, false);
            entityPilot.Flags.Set(EntityFlag.AllowConversation, false);
            // The pilot heads for exitTiles[0], the first tile the helper added.
            entityPilot.PositionToMoveTo = map.MapToWorld(exitTiles[0]);

            portraitManager.Remove(entityPilot);

            // instructions
            missionTextTitle = "board the helicopter";
            missionTextInventory = missionTextTitle;
        }

        public override bool OnChangeTile(Entity entity)
        {
            if (entityPilot == entity)
            {
                // When the pilot steps onto any exit tile, he is removed, the rotor spins and its
                // sound plays.
                if (exitTiles.Contains(entity.PositionTile))
                {
                    portraitManager.Remove(entityPilot);
                    entityPilot.FadeAndDie();
                    // Clearing the reference makes every later pilot comparison in this class
                    // false.
                    entityPilot = null;
                    entityRotor.Spin(0.4f, 5);
                    GameBase.ptr.AudioManager.PlaySound("rotor_blades", entityRotor.Position);
                    // Returning true skips base.OnChangeTile for this step.
                    return true;
                }
            }
            return base.OnChangeTile(entity);
        }

        public override void OnInteract(Entity entity)
        {
            base.OnInteract(entity);
        }

        public override void OnKilledEntity(Entity entity)
        {
            if (entityPilot == entity)
            {
                // The pilot's death fails the objective at his position, and the reference is
                // cleared.
                GameBase.ptr.MapManager.OnFailedObjective("Pilot has died!", entityPilot.Position);
                portraitManager.Remove(entityPilot);
                entityPilot = null;
            }
            else if (entity.IsEnemy() && numZombiesLeftToSpawn <= 0 && conversationPilot == ConversationPilot.FirstMeeting && GameBase.ptr.EntityManagerContainer[(int)_EntityManager.ENEMIES].Count < 1)
            {
                // Reached only when an enemy dies after all 15 spawns, with the pilot still on
                // FirstMeeting and ENEMIES holding no entity; for example, with
                // numZombiesLeftToSpawn at 0 and the manager empty, that kill moves the state to
                // AllZombiesDead.
                entityPilot.Flags.Set(EntityFlag.AllowInteract, true);
                entityPilot.Flags.Set(EntityFlag.AllowConversation, true);
                conversationPilot = ConversationPilot.AllZombiesDead;

                // instructions
                missionTextTitle = "speak to the pilot";
                missionTextInventory = missionTextTitle;

                // Switching this flag back makes MusicName return the conversation track again.
                playCombatMusic = false;
            }
            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            if (!playCombatMusic)
            {
                return "ZodiacPage_Conv";
            }

            return "ZodiacPage_Combat";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (timeZombieSpawn != null)
            {
                // Spawning pauses while CanSpawnEntity is false or 30 or more enemies exist; the
                // timer is not advanced during the pause, so the delay resumes where it stopped.
                if (GameBase.ptr.CanSpawnEntity() && GameBase.ptr.EntityManagerContainer[(int)_EntityManager.ENEMIES].Count < 30)
                {
                    if (timeZombieSpawn.Update(gameTime))
                    {
                        // One zombie per timer tick, placed using spawnTiles; 5 is passed as
                        // given.
                        EntityFactory.CreateZombie(spawnTiles, 5);

                        // After the fifteenth tick the counter reaches 0 and the timer is dropped,
                        // which ends spawning for good.
                        numZombiesLeftToSpawn--;
                        if (numZombiesLeftToSpawn <= 0)
                        {
                            timeZombieSpawn = null;
                        }
                    }
                }
            }
        }

        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            OnExitMap();
        }

        /// <summary>
        /// Entering the exit tiles ends the chapter rather than naming another map.
        /// </summary>
        public override void OnExitMap()
        {
            Map.mapToLoad = Map.ChapterCompleted;
        }
    }
}

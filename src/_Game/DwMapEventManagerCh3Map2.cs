/*
 * Scripts a level where the player meets a policeman, leads survivors to an escape tile, and takes
 * an exit key from a zombie in the morgue. The conversationStage field drives the flow. Each talk
 * with the policeman ends in OnSpokenToPoliceman, which moves the stage forward, changes his AI
 * order and can add enemies to entityEnemiesCombatMusic. OnKilledEntity removes enemies from that
 * list, and once it is empty the music returns to ambient and the policeman's next step unlocks.
 * OnChangeTile reacts to the player leaving the lobby and to allies reaching the escape area.
 * Taking the key enables the exit door, and the exit tiles then set the next map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
    public class DwMapEventManagerCh3Map2 : MapEventManager
    {
        /// <summary>
        /// Named for the conversation the policeman will give next, not for what has already
        /// happened: KilledAllZombies is set as soon as the morgue door is opened, while the morgue
        /// zombies are still alive.
        /// </summary>
        private enum ConversationStage
        {
            FirstMeeting,
            OutsideMorgue,
            KilledAllZombies
        };

        private const string EventNamePolicemanGoToMorgue = "EventNamePolicemanGoToMorgue";
        /// <summary>
        /// Item key in the player's inventory. OnInteract checks it so the exit key is given only
        /// once, and OnExitMapTiles removes it when the player leaves.
        /// </summary>
        private const string KeyToMapExit = "KeyToMapExit";

        /// <summary>
        /// Holds at most one marker over the policeman; DeleteVisualIndicator is always called
        /// before a new one is made.
        /// </summary>
        private Entity entityVisualIndicator = null;
        /// <summary>
        /// Set to null once the policeman is sent through it, so OnOpenDoor sends him only once and
        /// OnKilledEntity no longer unlocks it.
        /// </summary>
        private Entity entityDoorPolicemanWalksToMorgue = null;
        private Entity entityDoorMorgue = null;
        private Entity entityDoorExit = null;
        private Entity entityPoliceman = null;
        /// <summary>
        /// Set to null after the key is taken, so later interactions with this zombie go to the
        /// base handler.
        /// </summary>
        private Entity entityZombieWithExitKey = null;

        private readonly Point morgueDoorTile = new Point(35, 4);
        private readonly Point survivorEscapeTile = new Point(20, 22);
        /// <summary>
        /// Rectangle(x, y, width, height) covers tiles X 19 to 21 and Y 13 to 18, because Contains
        /// excludes the right and bottom edges. The escape tile (20, 22) lies outside it, so an
        /// ally at (20, 15) is caught here and sent on to (20, 22).
        /// </summary>
        private readonly Rectangle rectangleAllyEscape = new Rectangle(19, 13, 3, 6);
       
        /// <summary>
        /// Not set in the constructor, so it starts at the enum default, FirstMeeting.
        /// </summary>
        private ConversationStage conversationStage;

        /// <summary>
        /// Doors that all swing open together the first time the player leaves the lobby; the list
        /// is cleared then, so this happens only once.
        /// </summary>
        List<Entity> entityDoorsOpenedByZombies = new List<Entity>();
        /// <summary>
        /// While this list holds any entity, MusicName returns the combat track.
        /// </summary>
        List<Entity> entityEnemiesCombatMusic = new List<Entity>();

        public DwMapEventManagerCh3Map2(_Core.Map _map,_Core.Chapter _chapter) 
            : base(_map,_chapter)
        {
            // Exit tiles form a 3 by 2 block, X 23 to 25 and Y 22 to 23.
            mapManager.CanAddMap = true;

            this.missionTextTitle = "Get to the next floor";
            this.missionTextInventory = missionTextTitle;
            this.exitTiles.Add(Temp.Point(23, 22));
            this.exitTiles.Add(Temp.Point(24, 22));
            this.exitTiles.Add(Temp.Point(25, 22));
            this.exitTiles.Add(Temp.Point(23, 23));
            this.exitTiles.Add(Temp.Point(24, 23));
            this.exitTiles.Add(Temp.Point(25, 23));

            // One list is reused for every event, cleared before each one so that each event is
            // given only its own single tile.
            List<Point> tilesEvent = new List<Point>();

            tilesEvent.Clear();
            tilesEvent.Add(Temp.Point(28, 19));
            this.AddEventOnEnteredTile("computer1", "USE COMPUTER",
                new EventHandler(this.OnUseComputer1), tilesEvent);

            tilesEvent.Clear();
            tilesEvent.Add(Temp.Point(36, 21));
            this.AddEventOnEnteredTile("computer2", "USE COMPUTER",
                new EventHandler(this.OnUseComputer2), tilesEvent);

            tilesEvent.Clear();
            tilesEvent.Add(Temp.Point(10, 3));
            this.AddEventOnEnteredTile("tv1", "WATCH TV",
                new EventHandler(this.OnWatchTv), tilesEvent);

            entityDoorPolicemanWalksToMorgue = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorPolicemanWalksToMorgue");
            // Each door starts with OpenByKeyPad cleared. Later steps set it again: OnKilledEntity
            // for the lobby door and OnInteract for the exit door.
            entityDoorPolicemanWalksToMorgue.Flags.Set(EntityFlag.OpenByKeyPad, false);
            entityDoorPolicemanWalksToMorgue.Description = "MORGUE LOBBY";

            entityDoorMorgue = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorMorgue");
            entityDoorMorgue.Flags.Set(EntityFlag.OpenByKeyPad, false);
            entityDoorMorgue.Description = "MORGUE";

            entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
            entityDoorExit.Flags.Set(EntityFlag.OpenByKeyPad, false);
            entityDoorExit.Description = "SECOND FLOOR";
            
            entityZombieWithExitKey = GameBase.ptr.EntityManagerContainer.FromKey("entityZombieWithExitKey");
            // Marks this zombie as carrying a unique item, which OnInteract hands over as the exit
            // key.
            entityZombieWithExitKey.Flags.Set(EntityFlag.UniqueItemToPickup, true);
          
            entityPoliceman = GameBase.ptr.EntityManagerContainer.FromKey("entityPoliceman");
            entityPoliceman.Flags.Set(EntityFlag.SoundEnabled, true);
            entityPoliceman.Flags.Set(EntityFlag.SendOpenDoorMessages, false);
            entityPoliceman.Flags.Set(EntityFlag.AttackForever, true);
            entityPoliceman.Flags.Set(EntityFlag.CanSquelchItem, true);
            entityPoliceman.Flags.Set(EntityFlag.FriendlyFire, false);
            // The policeman cannot be infected; his death ends the level as a failed objective in
            // OnKilledEntity.
            entityPoliceman.AwarenessComponentLookup.CanBeInfected = false;
            
            // Fetches the doors keyed entityDoorOpenByZombies_0, _1 and _2, keeps them shut, and
            // makes each rattle at random intervals between 500 and 3000 until OnChangeTile opens
            // them.
            for (int i = 0; i < 3; i++)
            {
                Entity entityDoorTemp = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorOpenByZombies_" + i.ToString());
                entityDoorTemp.Flags.Set(EntityFlag.OpenByKeyPad, false);
                entityDoorTemp.AddRandomVibration(500, 3000, "door_rattle_wood");
                entityDoorsOpenedByZombies.Add(entityDoorTemp);
            }
        }
        
        public override Boolean OnChangeTile(Entity entity)
        {
            // The player triggers the zombie doors; allies are steered to safety. The base handler
            // runs after either branch.
            if (entity.IsPlayer())
            {
                //open doors after player has left the safe confines of morgue lobby
                if (conversationStage != ConversationStage.FirstMeeting &&
                    entityDoorsOpenedByZombies.Count > 0 &&
                    entity.PositionTile.X > 14)
                {
                    foreach (Entity entityTemp in entityDoorsOpenedByZombies)
                    {
                        map.OpenDoor(entityTemp);
                    }

                    entityDoorsOpenedByZombies.Clear();

                    //add zombie that's hiding behind a door to zombie enemies for which
                    //combat music will be played until all killed
                    GameBase.ptr.EntityManagerContainer[(int)EntityManagerContainer.Type.Zombies].FromKey("zombieHidingBehindDoor", entityEnemiesCombatMusic);

                    this.missionTextTitle = "Kill all the zombies!";
                    this.missionTextInventory = missionTextTitle;
                }
            }
            else if (entity.IsAlly())
            {
                if (!ReferenceEquals(entity, entityPoliceman))
                {
                    if (this.rectangleAllyEscape.Contains(entity.PositionTile))
                    {
                        // Takes the survivor out of follow mode and sends it walking to the escape
                        // tile, with conversation and friendly fire turned off.
                        entity.AIOrder = AIOrder.MoveToPosition;
                        entity.Flags.Set(EntityFlag.SendOpenDoorMessages, false);
                        entity.Flags.Set(EntityFlag.CanSquelchItem, true);
                        entity.Flags.Set(EntityFlag.FriendlyFire, false);
                        entity.Flags.Set(EntityFlag.CanConverse, false);
                        entity.PositionToMoveTo = this.map.MapToWorld(this.survivorEscapeTile);

                        // VoicePlayed makes the line play only once per survivor. If the audio
                        // manager returns null for the player voice line, the survivor's own voice
                        // event plays instead.
                        if (!entity.Flags.Get(EntityFlag.VoicePlayed))
                        {
                            entity.Flags.Set(EntityFlag.VoicePlayed, true);

                            if (GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_survivor_heading_to_safety") == null)
                            {
                                entity.PlayVoice(VoiceEvent.AllySeesBody);
                            }
                        }
                    }
                }

                // Any ally on the escape tile vanishes. The policeman does so only at the
                // KilledAllZombies stage, so he cannot leave before the morgue has been opened.
                if (entity.PositionTile == this.survivorEscapeTile)
                {
                    if (!ReferenceEquals(entityPoliceman, entity) || this.conversationStage == ConversationStage.KilledAllZombies)
                    {
                        entity.FadeAndDie();

                        if (ReferenceEquals(entityPoliceman, entity))
                        {
                            // Clearing the reference stops later handlers, such as OnKilledEntity
                            // reporting a failed objective, from treating him as present.
                            this.entityPoliceman = null;
                        }

                        // Both achievement counters move forward on every ally who escapes.
                        GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.TeamForthrightSavesAllSurvivors);
                        GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.TeamForthrightSavesASurvivor);
                    }
                }
                else if (ReferenceEquals(entity, entityPoliceman))
                {
                    // when the policeman reaches the morgue entrance, wait there for the player
                    if (entityPoliceman.PositionTile == this.morgueDoorTile && this.conversationStage == ConversationStage.OutsideMorgue)
                    {
                        // The policeman turns sound and attacking back on and gets a marker, which
                        // shows the player where to talk to him.
                        entityPoliceman.Flags.Set(EntityFlag.SoundEnabled, true);
                        entityPoliceman.Flags.Set(EntityFlag.AttackForever, true);

                        this.DeleteVisualIndicator();
                        this.entityVisualIndicator = EntityFactory.CreateVisualIndicator(entityPoliceman);
                    }
                }
            }

            return base.OnChangeTile(entity);
        }

        public override void OnInteract(Entity entity)
        {
            // The key is given only if the player doesn't already hold it and the entity is the
            // key-carrying zombie; anything else goes to the base handler.
            if (!player.ItemCarrierComponentLookup.ContainsKey(KeyToMapExit) && 
                ReferenceEquals(this.entityZombieWithExitKey, entity))
            {
                string keyToMapExitText = "Key to second floor";

                player.ItemCarrierComponentLookup.Add(KeyToMapExit, "Key", keyToMapExitText, "ui_icon_key");
                // Picking up the key is what enables the exit door, which was locked in the
                // constructor.
                this.entityDoorExit.Flags.Set(EntityFlag.OpenByKeyPad, true);
                this.mapManager.OnPlayerReceivedKey(keyToMapExitText);
                this.missionTextTitle = "Go to next floor";
                this.missionTextInventory = missionTextTitle;
                this.entityZombieWithExitKey = null;
                this.RemoveEntityFromInteractionManager(entity);
            }
            else
            {
                base.OnInteract(entity);
            }
        }

        public override void OnStartConversation(Entity entity)
        {
            // The policeman's conversation is set up first, then the base handler runs for every
            // entity, including him.
            if (ReferenceEquals(entity, entityPoliceman))
            {
                this.StartConversationPoliceman();
            }


            base.OnStartConversation(entity);
        }

        /// <summary>
        /// Does nothing when no indicator exists, so it can be called at any stage.
        /// </summary>
        private void DeleteVisualIndicator()
        {
            if(this.entityVisualIndicator!=null)
            {
                this.entityVisualIndicator.State.deleteMe(true);
                this.entityVisualIndicator = null;
            }
        }

        private void StartConversationPoliceman()
        {
            // Each stage fills the shared conversation with its lines. OnSpokenToPoliceman is
            // passed as both callbacks, so either outcome runs the same stage change.
            switch (conversationStage)
            {
                case ConversationStage.FirstMeeting:
                    conversation.Clear();
                    conversation.Add(this.entityPoliceman, "We've been hiding in here. Is it safe to leave the building yet?");
                    conversation.Add(player, "Yes, the ground floor is clear. Listen, I need to get to the next floor, can you help?");
                    conversation.Add(this.entityPoliceman, "One of the doctors had a key. He died early on though, we put him in the morgue.");
                    conversation.Add(player, "I need to find that key");
                    conversation.Add(this.entityPoliceman, "Okay, I can unlock the morgue for you.");
                    conversation.Add(player, "Everyone follow me! I will lead you to the stairs so you can escape.");

                    conversation.Start(this.entityPoliceman,
                            new EventHandler(OnSpokenToPoliceman), new EventHandler(OnSpokenToPoliceman));
                    break;

                case ConversationStage.OutsideMorgue:
                    // Removes the marker placed when the policeman reached the morgue door.
                    this.DeleteVisualIndicator();

                    conversation.Clear();
                    conversation.Add(this.entityPoliceman, "I'm going to open this door now. Get ready...");

                    conversation.Start(this.entityPoliceman,
                            new EventHandler(OnSpokenToPoliceman), new EventHandler(OnSpokenToPoliceman));
                    break;

                case ConversationStage.KilledAllZombies:
                    conversation.Clear();
                    conversation.Add(entityPoliceman, "I'm going to make a break for it now. You're on your own!");

                    conversation.Start(this.entityPoliceman,
                            new EventHandler(OnSpokenToPoliceman), new EventHandler(OnSpokenToPoliceman));
                    break;
            }

        }
        
        public void OnDeclinedMorgueOpenDoor(object sender, EventArgs args)
        {
        }

        public override void OnOpenDoor(Entity entity)
        {
            // Runs only for the lobby door and only while the policeman is alive; nulling the door
            // makes it a one-time trigger.
            if (ReferenceEquals(this.entityDoorPolicemanWalksToMorgue, entity) && this.entityPoliceman != null && this.entityPoliceman.IsAlive())
            {
                this.entityDoorPolicemanWalksToMorgue = null;
                this.entityPoliceman.AIOrder = AIOrder.MoveToPosition;
                // He walks to the morgue door tile, where OnChangeTile gives him a marker if the
                // stage is OutsideMorgue.
                this.entityPoliceman.PositionToMoveTo = this.map.MapToWorld(this.morgueDoorTile);
                this.missionTextTitle = "Talk to policeman at morgue entrance";
                this.missionTextInventory = missionTextTitle;
                this.DeleteVisualIndicator();
            }
        }

        public void OnSpokenToPoliceman(object sender, EventArgs args)
        {
            // Advances the stage after each conversation: FirstMeeting to OutsideMorgue to
            // KilledAllZombies. The last stage sends the policeman toward the escape tile.
            switch (conversationStage)
            {
                case ConversationStage.FirstMeeting:
                    // Turning off sound and attacking keeps the policeman quiet while he follows
                    // the player.
                    this.entityPoliceman.Flags.Set(EntityFlag.SoundEnabled,false);
                    this.entityPoliceman.Flags.Set(EntityFlag.AttackForever, false);
                    this.entityPoliceman.AIOrder =  AIOrder.FollowMe;

                    // Survivors already heading out, flagged DispearOnReachedDestination, keep
                    // their orders; every other ally starts following.
                    foreach (Entity entityTemp in GameBase.ptr.EntityManagerContainer[(int)EntityManagerContainer.Type.Allies])
                    {
                        //note that player is an ally
                        if (!entityTemp.IsPlayer() && !entityTemp.Flags.Get(EntityFlag.DispearOnReachedDestination))
                        {
                            entityTemp.AIOrder = AIOrder.FollowMe;
                        }
                    }

                    this.conversationStage = ConversationStage.OutsideMorgue;
                    this.missionTextTitle = "Lead the survivors to the exit";
                    this.missionTextInventory = missionTextTitle;

                    break;

                case ConversationStage.OutsideMorgue:
                    // The door is opened with the policeman named as the entity opening it.
                    this.map.OpenDoor(this.entityDoorMorgue, this.entityPoliceman);

                    //make Policeman follow you into the morgue to save him from inappropriate attacks 
                    this.entityPoliceman.AIOrder = AIOrder.FollowMe;
                    this.entityPoliceman.Flags.Set(EntityFlag.SoundEnabled, false);
                    this.entityPoliceman.Flags.Set(EntityFlag.AttackForever, false);

                    this.conversationStage = ConversationStage.KilledAllZombies;
                    this.missionTextTitle = "Find key; policeman must survive!";
                    this.missionTextInventory = missionTextTitle;

                    //add zombies in morgue for music to play
                    GameBase.ptr.EntityManagerContainer[(int)EntityManagerContainer.Type.Zombies].FromKey("zombieInMorgue", entityEnemiesCombatMusic);

                    //add zombie with key to keep combat music playing
                    this.entityEnemiesCombatMusic.Add(entityZombieWithExitKey);

                    break;

                case ConversationStage.KilledAllZombies:
                    // Once he runs onto the escape tile, the stage check in OnChangeTile lets him
                    // fade out.
                    this.entityPoliceman.AIOrder = AIOrder.RunToPosition;
                    this.entityPoliceman.PositionToMoveTo = this.map.MapToWorld(this.survivorEscapeTile);
                    this.entityPoliceman.Flags.Set(EntityFlag.SoundEnabled, false);

                    this.missionTextTitle = "Find key to next floor";
                    this.missionTextInventory = missionTextTitle;
                    
                    break;
            }
        }

        /// <summary>
        /// Makes the policeman stop and wait with sound and attacking on, and tells the player to
        /// speak to him.
        /// </summary>
        public void OnPolicemanReachedMorgue(object sender, EventArgs args)
        {
            this.entityPoliceman.Flags.Set(EntityFlag.SoundEnabled, true);
            this.entityPoliceman.Flags.Set(EntityFlag.AttackForever, true);
            this.entityPoliceman.AIOrder = AIOrder.Wait;
 
            this.missionTextTitle = "Speak to the policeman";
            this.missionTextInventory = missionTextTitle;
        }

        public override void OnKilledEntity(Entity entity)
        {
            // The policeman's position is read for the failure message before his reference is
            // cleared; the order matters, since the field is null afterwards.
            if (ReferenceEquals(entityPoliceman, entity))
            {
                // game over
                GameBase.ptr.MapManager.OnFailedObjective("Policeman has died!", entityPoliceman.Position);
                this.entityPoliceman = null;
                this.DeleteVisualIndicator();

            }
            else if (this.entityEnemiesCombatMusic.Contains(entity))
            {
                entityEnemiesCombatMusic.Remove(entity);

                // Runs once the last tracked enemy dies. It unlocks the lobby door if it hasn't
                // been used yet, then acts by stage.
                if (entityEnemiesCombatMusic.Count == 0)
                {
                    //unlock policeman entrance to morgue door
                    if (entityDoorPolicemanWalksToMorgue != null)
                    {
                        entityDoorPolicemanWalksToMorgue.Flags.Set(EntityFlag.OpenByKeyPad, true);
                    }

                    // With no policeman left, nothing more is done here.
                    if (entityPoliceman == null)
                    {
                    }
                    else if (conversationStage == ConversationStage.KilledAllZombies)
                    {
                        // After the morgue fight he stops and waits with sound and attacking back
                        // on, ready for the last conversation.
                        entityPoliceman.AIOrder = AIOrder.Wait;
                        entityPoliceman.Flags.Set(EntityFlag.SoundEnabled, true);
                        entityPoliceman.Flags.Set(EntityFlag.AttackForever, true);
                    }
                    else if (conversationStage == ConversationStage.OutsideMorgue)
                    {
                        // At OutsideMorgue he is pointed back at the morgue door, and the player
                        // is asked to lead him there.
                        entityPoliceman.PositionToMoveTo = this.map.MapToWorld(this.morgueDoorTile);

                        this.missionTextTitle = "Lead policeman to morgue";
                        this.missionTextInventory = missionTextTitle;
                    }
                }
            }

            // The base handler runs for every kill, whatever branch was taken.
            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            //combat music 
            if (this.entityEnemiesCombatMusic.Count > 0)
            {
                return "ZodiacPage_Combat";
            }
            else
            {
                return "ZodiacPage_Ambient";
            }
        }

        public void OnUseComputer1(object sender, EventArgs args)
        {
            mapManager.AddComputerPanel("Medical notes by Dr G. Chesterton.\n\nWe are seeing an unusual number of admissions. Patients are beginning to exhibit strange symptoms including dizziness, loss of motor functions and memory loss. Neither myself nor any of my colleagues have any idea what is causing this. We are monitoring the situation closely." );
        }

        public void OnUseComputer2(object sender, EventArgs args)
        {
            mapManager.AddEmailPanel("TO : State health department\n\nSir, Please respond to our request for morphine and painkillers, we are in short supply and they are urgently needed");

        }

        public void OnWatchTv(object sender, EventArgs args)
        {
            mapManager.AddTvPanel("textures/panels/tv_news_1", "A state of emergency has been declared. The authorities have declared that the army has been mobilized to enforce martial law. All citizens are advised to stay indoors and not leave their houses or places of work until further notice.");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// The exit key is removed so it doesn't carry into the next map, then the next map is
        /// named.
        /// </summary>
        public override void OnExitMapTiles(Object sender, EventArgs args)
        {
            player.ItemCarrierComponentLookup.Remove(KeyToMapExit);
            this.OnExitMap();
        }

        public override void OnExitMap()
        {
            // Only records the next map's name in the static field.
            _Core.Map.mapToLoad = "Ch3Map3";            
        }
    }
}

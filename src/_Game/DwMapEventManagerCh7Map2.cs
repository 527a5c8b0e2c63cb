/*
 * Scripts chapter 7's second map around a chain of conversations and a locked door. The
 * constructor draws a random passcode, registers tile events for three TVs and a computer, labels
 * three doors and two survivors, and flags every survivor that matches the survivor prefix.
 * Talking to the captain first moves conversationSurvivor past FirstMeeting, hands out the map and
 * moves the visual indicator to the janitor. Only after that does the janitor give a keycard whose
 * name carries the passcode. Entering that code on the teaching-block keypad and opening the door
 * removes the keycard and sets Ch7Map3 as the next map.
 */
using System;
using Microsoft.Xna.Framework;
using _Core;
using System.Collections.Generic;

namespace _Game
{
    //------------------------------------------------------------------------------
    //-- Chapter 7, Map 2
    //------------------------------------------------------------------------------

    public class DwMapEventManagerCh7Map2 : MapEventManager
    {
        /// <summary>
        /// Tracks progress with the captain. The field starts at FirstMeeting, the enum's default
        /// value, and only OnSurvivorFirstMeetingEnd moves it to Max.
        /// </summary>
        private enum ConversationSurvivor
        {
            FirstMeeting,
            Max
        }

        #region Variables
        /// <summary>
        /// Key prefix of the talkable survivors. The captain is fetched with suffix 0 and the
        /// janitor with suffix 1, and the bare prefix selects the survivors in the constructor's
        /// flag loop.
        /// </summary>
        private const string entitySurvivorCanTalkToName = "entitySurvivorCanTalkTo_";
        /// <summary>
        /// Key of the keycard in the player's item carrier. It is used to add the card, check for
        /// it and remove it.
        /// </summary>
        private const string keycardName = "keycardName";
        /// <summary>
        /// Read by both the captain branch and the janitor branch of OnStartConversation.
        /// </summary>
        ConversationSurvivor conversationSurvivor;
        Entity entityDoorTeachingBlock;
        Entity entityDoorStudentAccommodationBlock;
        Entity entityDoorSportsFields;
        Entity entityPoliceCaptain;
        Entity entityJanitor;
        /// <summary>
        /// Marks one NPC at a time: the captain at first, then the janitor after the first meeting.
        /// Each branch that fades it also sets it to null.
        /// </summary>
        Entity entityVisualIndicator;
        /// <summary>
        /// Overwritten in the constructor before any handler reads it.
        /// </summary>
        int passCode = 9999;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public DwMapEventManagerCh7Map2(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            // GetRandomPasscode asks GameBase.ptr.Rand.GetInt for a value with bounds 1000 and
            // 10000. The keypad panel is later given this same number, and it is printed in the
            // keycard's item name.
            passCode = UIKeyPadPanel.GetRandomPasscode();

            // mission text
            missionTextTitle = "Speak to the police captain";
            missionTextInventory = missionTextTitle;

            // events 
            List<Point> tiles = new List<Point>();

            // One list is cleared and refilled before each registration, so every event is given a
            // single tile.
            tiles.Clear(); tiles.Add(Temp.Point(30, 12));
            AddEventOnEnteredTile("tv1", "WATCH TV", new EventHandler(OnWatchTv1), tiles);
            tiles.Clear(); tiles.Add(Temp.Point(23, 12));
            AddEventOnEnteredTile("tv2", "WATCH TV", new EventHandler(OnWatchTv2), tiles);
            tiles.Clear(); tiles.Add(Temp.Point(62, 9));
            AddEventOnEnteredTile("tv3", "WATCH TV", new EventHandler(OnWatchTv3), tiles);

            tiles.Clear(); tiles.Add(Temp.Point(27, 28));
            // Standing on this tile offers the police e-mail shown by OnUseComputer.
            AddEventOnEnteredTile("computer", "USE COMPUTER", new EventHandler(OnUseComputer), tiles);

            // teaching block
            entityDoorTeachingBlock = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorTeachingBlock");
            // NoBarricade stays false on this door until OnUseKeyPadSuccess sets it to true.
            entityDoorTeachingBlock.Flags.Set(EntityFlag.NoBarricade, false);
            // Only this door is marked locked, and it is the only door OnOpenKeyPad answers.
            entityDoorTeachingBlock.Flags.Set(EntityFlag.IsLocked, true);
            entityDoorTeachingBlock.Description = "LECTURE THEATRES";

            // student accommodation block
            entityDoorStudentAccommodationBlock = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorStudentAccommodationBlock");
            // Gets the same NoBarricade setting as the teaching block but no lock flag; the
            // sports-fields door below is set up the same way.
            entityDoorStudentAccommodationBlock.Flags.Set(EntityFlag.NoBarricade, false);
            entityDoorStudentAccommodationBlock.Description = "STUDENT ACCOMMODATION";

            // sports fields
            entityDoorSportsFields = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorSportsFields");
            entityDoorSportsFields.Flags.Set(EntityFlag.NoBarricade, false);
            entityDoorSportsFields.Description = "SPORTS FIELDS";

            // this contains an integer that defines the conversation lines
            entityPoliceCaptain = GameBase.ptr.EntityManagerContainer.FromKey(entitySurvivorCanTalkToName + "0");
            // The conversation is chosen from this entity's Name, not its key: OnStartConversation
            // reads the last character of entity.Name.
            entityPoliceCaptain.Description = "POLICE CAPTAIN";
            // The indicator starts on the captain, and the first-meeting branch fades it.
            entityVisualIndicator = EntityFactory.CreateVisualIndicator(entityPoliceCaptain);

            // this contains an integer that defines the conversation lines
            entityJanitor = GameBase.ptr.EntityManagerContainer.FromKey(entitySurvivorCanTalkToName + "1");
            // The janitor's lines come from case 1 of OnStartConversation, provided his name ends
            // in 1.
            entityJanitor.Description = "JANITOR";

            // set all survivors
            List<Entity> entities = new List<Entity>();
            // Collects into entities the entries of the SurvivorCanTalkTo group that match the
            // prefix.
            GameBase.ptr.EntityManagerContainer[(int)EntityGroup.SurvivorCanTalkTo].ContainsKey(entitySurvivorCanTalkToName, entities);
            foreach (Entity entity in entities)
            {
                // Each collected survivor gets both the drop-item flag and immunity from flash.
                entity.Flags.Set(EntityFlag.DropsItem, true);
                entity.Flags.Set(EntityFlag.IsImmuneFromFlash, true);
            }
        }

        /// <summary>
        /// Adds nothing to the base tile handling.
        /// </summary>
        public override bool OnChangeTile(Entity entity)
        {
            // when enter a tile
            return base.OnChangeTile(entity);
        }

        public override void OnInteract(Entity entity)
        {
            // interact with object
            base.OnInteract(entity);
        }

        public override void OnKilledEntity(Entity entity)
        {
            // when enemy killed
            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            // One fixed ambient track plays for the whole map.
            return ("ZodiacBA_Ambient");
        }

        public override void OnOpenKeyPad(Entity entity)
        {
            // handcrafted
            if (entity == entityDoorTeachingBlock)
            {
                // Only the teaching-block door opens a keypad. The panel is given passCode, with
                // OnUseKeyPadSuccess as its first handler and null as the second; any other entity
                // shows nothing.
                mapManager.AddKeyPadPanel(passCode, new EventHandler(OnUseKeyPadSuccess), null);
            }
        }

        public override void OnOpenDoor(Entity entity)
        {
            // Opening the teaching-block door takes the keycard away and leaves the map through
            // OnExitMap. Other doors do nothing here.
            if (entityDoorTeachingBlock == entity)
            {
                player.ItemCarrierComponentLookup.Remove(keycardName);
                OnExitMap();
            }
        }

        public void OnUseKeyPadSuccess(object sender, EventArgs args)
        {
            mapManager.RemoveFloatingEntity();
            // The door's NoBarricade flag, set to false in the constructor, turns true only here.
            entityDoorTeachingBlock.Flags.Set(EntityFlag.NoBarricade, true);
        }
        
        public override void OnStartConversation(Entity entity)
        {
            // interact with NPC
            int num = 10;
            // Only the last character of the name is parsed, as a single digit. A name ending in
            // _12 gives 2, and endings of 8 or 9 reach the default case. A non-digit ending makes
            // TryParse set num to 0 and return false, so no lines are added.
            bool result = int.TryParse(entity.Name[entity.Name.Length - 1].ToString(), out num);
            if (result)
            {
                // Lines from any earlier talk are cleared before this talk's lines are added.
                conversation.Clear();
                switch (num)
                {
                    case 0:
                        {
                            // The long captain talk runs only while conversationSurvivor is still
                            // FirstMeeting. Once it is Max, the captain repeats one line.
                            if (conversationSurvivor == ConversationSurvivor.FirstMeeting)
                            {
                                // The captain's indicator is faded and the reference dropped here;
                                // the janitor's indicator is created when this talk ends.
                                entityVisualIndicator.FadeAndDie();
                                entityVisualIndicator = null;
                                // start
                                conversation.Add(entity, "You are lucky to be alive. We saw your truck coming and decided to see if we could help.");
                                conversation.Add(player, "Are there many of you holding out?");
                                conversation.Add(entity, "A lot fewer than we were. The undead keep attacking so we're trying to keep a low profile.");
                                conversation.Add(entity, "The government seemed to have abandoned us. The search helicopters have stopped coming over.");
                                conversation.Add(player, "They don't know you're here. If I could send a message to them they may be able to send some help.");
                                conversation.Add(entity, "We already thought of that. The city power grid isn't working and the cell-phone network is down.");
                                conversation.Add(player, "If I could find a way to bring the power back up I will be able to radio for a helicopter.");
                                conversation.Add(entity, "Hmm... there may be another power source somewhere. The janitor may know, if he's still alive.");
                                conversation.Add(player, "One more thing, I'm looking for my son. He's called Joseph Denton. He's 8 year's old. Brown hair and eyes.");
                                conversation.Add(entity, "Joseph Denton? I think I remember that name. If he's not here he may be in the student wing.");
                                conversation.Add(entity, "I remember he was in there with his father. I'm sorry but that part of the campus was overrun.");
                                conversation.Add(entity, "They may still be there. But if none of us can escape there's no point in finding them...?");
                                conversation.Add(player, "Don't give up now; I'll get us out of here. I'll be back later.");
                                conversation.Add(entity, "Well be careful, I think the lights are off in many parts of the building. Here's a map. Go find the janitor.");
                                // The same handler is passed for both callbacks, so
                                // OnSurvivorFirstMeetingEnd runs whichever one conversation.Start
                                // invokes.
                                conversation.Start(entity, new EventHandler(OnSurvivorFirstMeetingEnd), new EventHandler(OnSurvivorFirstMeetingEnd));
                            }
                            else
                            {
                                // usual initial conversation
                                conversation.Add(entity, "Speak to the janitor, he may know how to bring the power back on.");
                                conversation.Start(entity);
                            }
                            break;
                        }
                    case 1:
                        {
                            // The janitor gives one short line both before the captain has been
                            // met and while the player holds the keycard. Only between those two
                            // points does he hand the card over.
                            if (player.ItemCarrierComponentLookup.ContainsKey(keycardName) || conversationSurvivor == ConversationSurvivor.FirstMeeting)
                            {
                                conversation.Add(entity, "Be careful in there...");
                                conversation.Start(entity);
                            }
                            else
                            {
                                // JANITOR
                                entityVisualIndicator.FadeAndDie();
                                // Fades the janitor indicator created in OnSurvivorFirstMeetingEnd
                                // and drops the reference.
                                entityVisualIndicator = null;
                                conversation.Add(player, "Are you the janitor? I need to find a way to bring the power back up.");
                                conversation.Add(entity, "Yes I am, and you're out of luck. The only working generator is at the back of the lecture theatres.");
                                conversation.Add(entity, "However the place is crawling with zombies. There's no way we would be able to get past them.");
                                conversation.Add(player, "I am willing to try. The only other choice is to die in here.");
                                conversation.Add(entity, "Okay if you're crazy enough to try I'm not going to stop you. Take this keycard, and god be with you.");
                                // Both callbacks lead to OnSurvivorGiveLectureTheatreKey, which
                                // adds the card and updates the mission.
                                conversation.Start(entity, new EventHandler(OnSurvivorGiveLectureTheatreKey), new EventHandler(OnSurvivorGiveLectureTheatreKey));
                            }
                            break;
                        }
                    // Cases 2 to 7 each give one fixed line. Any other digit, 8 or 9, uses the
                    // default line.
                    case 2:
                        {
                            conversation.Add(entity, "First we had a lot of survivors coming here, then a trickle. You're the first one to come by in hours...");
                            conversation.Start(entity);
                            break;
                        }
                    case 3:
                        {
                            conversation.Add(entity, "I've seen so much death in one day...");
                            conversation.Start(entity);
                            break;
                        }
                    case 4:
                        {
                            conversation.Add(entity, "I wish either the army would come or the zombies would come... either way I can't bear this waiting...");
                            conversation.Start(entity);
                            break;
                        }
                    case 5:
                        {
                            conversation.Add(entity, "My partner fought them to give me a chance to escape... I haven't seen them in hours...");
                            conversation.Start(entity);
                            break;
                        }
                    case 6:
                        {
                            conversation.Add(entity, "We were lucky to have police here when the outbreak came but our ammunition won't last forever...");
                            conversation.Start(entity);
                            break;
                        }
                    case 7:
                        {
                            conversation.Add(entity, "This is all just a nightmare, isn't it? Will I wake up soon? Please can I wake up soon...");
                            conversation.Start(entity);
                            break;
                        }
                    default:
                        {
                            conversation.Add(entity, "There were many of us defending this place at first but those things just kept on coming...");
                            conversation.Start(entity);
                            break;
                        }
                }
            }

            // Called for every entity, whether or not its name parsed, after any conversation has
            // been started.
            base.OnStartConversation(entity);
        }

        public void OnSurvivorFirstMeetingEnd(object sender, EventArgs args)
        {
            // first meeting with police captain over
            OnReceivedMap();

            // mission text
            missionTextTitle = "Speak to the janitor";
            missionTextInventory = missionTextTitle;

            // Moving past FirstMeeting switches the captain to his short line and opens the
            // janitor's keycard branch.
            conversationSurvivor = ConversationSurvivor.Max;
            // highlight janitor
            entityVisualIndicator = EntityFactory.CreateVisualIndicator(entityJanitor);
            // allow map update
            mapManager.CanAddMap = true;
            // refresh
            AddMap();
        }
        
        /// <summary>
        /// Both end callbacks of the janitor's talk arrive here.
        /// </summary>
        public void OnSurvivorGiveLectureTheatreKey(object sender, EventArgs args)
        {
            // The passcode is written into the item name: with passCode 4821 the name reads
            // KEYCARD (passcode : 4821).
            string itemName = "KEYCARD (passcode : " + passCode.ToString() + ")";
            string itemSprite = "ui_icon_keycard";
            // Stored under keycardName, the key that case 1 and OnOpenDoor look up.
            player.ItemCarrierComponentLookup.Add(keycardName, "Keycard", itemName, itemSprite);
            // Announces the new item using the same sprite and name that were stored.
            mapManager.OnPlayerReceivedItem(itemSprite, itemName);

            missionTextTitle = "Investigate the lecture theatres";
            missionTextInventory = missionTextTitle;
        }

        /// <summary>
        /// TV panels
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnWatchTv1(object sender, EventArgs args)
        {
            // Opens a TV panel with a single caption; OnWatchTv3 uses the overload that takes a
            // list of captions.
            mapManager.AddTvPanel("textures/panels/tv_news_4", "Although the city has been declared a disaster zone by the army, there are reports of survivors at the university...");
        }
        public void OnWatchTv2(object sender, EventArgs args)
        {
            mapManager.AddTvPanel("textures/panels/tv_military", "Civilians are advised to stay indoors. Do not leave your homes or offices. Do not open the door for anyone. Stay calm and wait for the government to intervene, we are bringing the situation under control.");
        }
        public void OnWatchTv3(object sender, EventArgs args)
        {
            // Five captions go in one list for the religious-channel panel.
            List<string> subject = new List<string>();
            subject.Add(@"Wail, for the day of the Lord is near; as destruction from the Almighty it will come!");
            subject.Add(@"For then there will be great tribulation, such as has not been from the beginning of the world until now, no, and never will be.");
            subject.Add(@"They will make war on the Lamb, and the Lamb will conquer them, for he is Lord of lords and King of kings, and those with him are called and chosen and faithful.");
            subject.Add(@"And the great dragon was thrown down, that ancient serpent, who is called the devil and Satan, the deceiver of the whole world, he was thrown down to the earth, and his angels were thrown down with him.");
            subject.Add(@"That day is the day of the Lord God of hosts, a day of vengeance, to avenge himself on his foes. The sword shall devour and be sated and drink its fill of their blood.");
            mapManager.AddTvPanel("textures/panels/tv_religious", subject);
        }

        public void OnUseComputer(object sender, EventArgs args)
        {
            // Shows a single e-mail text as a panel.
            mapManager.AddEmailPanel(@"To : University
From : Police department

We are being overrun down here. Yours is the most defensible building in the area, we are sending survivors there. Please begin erecting defenses"); 
        }

        public override void Update(GameTime gameTime)
        {
            // per frame
            base.Update(gameTime);
        }

        /// <summary>
        /// Map exit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void OnExitMapTiles(object sender, EventArgs args)
        {
        }
        /// <summary>
        /// Reached from OnOpenDoor for the teaching-block door. OnExitMapTiles above is empty, so
        /// the exit tiles do not change the map.
        /// </summary>
        public override void OnExitMap()
        {
            // Only records the next map; OnOpenDoor has already removed the keycard.
            Map.mapToLoad = "Ch7Map3";
        }
    }
}

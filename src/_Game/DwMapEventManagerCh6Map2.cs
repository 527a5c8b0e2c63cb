/*
 * Scripts a warehouse level with three locked doors. Two of them open with keys picked up from
 * entities, and the exit opens with a random passcode on a keypad. The constructor fetches and
 * locks the doors, registers a computer on four tiles, and sets two zombie patrol routes.
 * OnInteract hands out each item once and enables the matching door. Only the exit keycard enables
 * nothing: its description reveals the passcode, and OnUseKeyPadSuccess is what unlocks the exit.
 * OnOpenDoor takes the used item away, and opening the exit door names the next map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Core;
using Microsoft.Xna.Framework;

namespace _Game
{
    public class DwMapEventManagerCh6Map2 : MapEventManager 
    {
        /// <summary>
        /// Item keys used to add each item to the player's inventory and to remove it again when
        /// its door is opened.
        /// </summary>
        private const string itemNameExitKeyCard = "itemNameExitKeyCard"; 
        private const string itemNameMainOfficeKey = "itemNameMainOfficeKey";
        private const string itemNameStaffRoomKey = "itemNameStaffRoomKey";

        private Entity entityDoorExit = null;
        private Entity entityWithExitMapKeyCard = null;

        private Entity entityDoorMainOffice = null;
        private Entity entityWithMainOfficeKey = null;

        private Entity entityDoorStaffRoom = null;
        private Entity entityWithStaffRoomKey = null;
        
        /// <summary>
        /// Replaced in the constructor by a random passcode, so the field's starting value is never
        /// used in play.
        /// </summary>
        private int passCode = 9999;

        public DwMapEventManagerCh6Map2(_Core.Map _map,_Core.Chapter _chapter) 
            : base(_map,_chapter)
        {
            mapManager.CanAddMap = true;
            // The same code is checked by the keypad and shown in the keycard's description, which
            // links the two.
            passCode = UIKeyPadPanel.GetRandomPasscode();
            
            this.missionTextTitle = "Make your way through the warehouse";
            this.missionTextInventory = missionTextTitle;

            entityDoorExit = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorExit");
            entityDoorExit.Flags.Set(EntityFlag.OpenByKeyPad, false);
            // The exit door's description can be read until the keypad is solved, when this flag
            // is cleared.
            entityDoorExit.Flags.Set(EntityFlag.PlayerCanReadDescription, true);
            entityDoorExit.Description = "WAREHOUSE B";

             entityWithExitMapKeyCard = GameBase.ptr.EntityManagerContainer.FromKey("entityWithExitMapKeyCard");
            entityWithExitMapKeyCard.Flags.Set(EntityFlag.UniqueItemToPickup,true);

            entityDoorMainOffice = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorMainOffice");
            entityDoorMainOffice.Flags.Set(EntityFlag.OpenByKeyPad, false);
            entityDoorMainOffice.Description = "MAIN OFFICE";

            entityWithMainOfficeKey = GameBase.ptr.EntityManagerContainer.FromKey("entityWithMainOfficeKey");
            entityWithMainOfficeKey.Flags.Set(EntityFlag.UniqueItemToPickup, true);

            entityDoorStaffRoom = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorStaffRoom");
            entityDoorStaffRoom.Flags.Set(EntityFlag.OpenByKeyPad, false);
            entityDoorStaffRoom.Description = "STAFF ROOM";

            entityWithStaffRoomKey = GameBase.ptr.EntityManagerContainer.FromKey("entityWithStaffRoomKey");
            entityWithStaffRoomKey.Flags.Set(EntityFlag.UniqueItemToPickup, true);

            List<Point> tilesEvent = new List<Point>();

            tilesEvent.Clear();
            // The same computer handler is triggered from any of four tiles.
            tilesEvent.Add(Temp.Point(38, 41));
            tilesEvent.Add(Temp.Point(40, 40));
            tilesEvent.Add(Temp.Point(38, 43));
            tilesEvent.Add(Temp.Point(40, 42));
            this.AddEventOnEnteredTile("computer1", "USE COMPUTER",
                new EventHandler(this.OnUseComputer), tilesEvent);
         
            // Create a zombie patrol for the first set of zombies
            List<Vector2> patrolDestinations = new List<Vector2>();

            tilesEvent.Clear();
            tilesEvent.Add(new Point(9, 5));
            tilesEvent.Add(new Point(19, 5));
            tilesEvent.Add(new Point(19, 50));
            tilesEvent.Add(new Point(9, 50));
            
            patrolDestinations.Clear();
            this.map.MapToWorld(tilesEvent, patrolDestinations, true);
            
            List<Entity> listEntityZombie = new List<Entity>();
            GameBase.ptr.EntityManagerContainer[(int)EntityManagerContainer.Type.Zombies].
                FromKey("zombiePatrol_route_1", listEntityZombie);

            foreach (Entity _zombie in listEntityZombie)
            {
                // Route 1 zombies take their speed from their variant data and can squelch items;
                // route 2 zombies only get a patrol.
                _zombie.Speed = _zombie.VariantsDB.GetFloat(VariantCommonNames.Speed);

                _zombie.Flags.Set(EntityFlag.CanSquelchItem, true);
                
                _zombie.AddPatrol(patrolDestinations);
            }
            
            // Create a zombie patrol for the second set of zombies
            patrolDestinations.Clear();

            tilesEvent.Clear();
            tilesEvent.Add(new Point(34, 21));
            tilesEvent.Add(new Point(34, 36));
            tilesEvent.Add(new Point(9, 36));
            tilesEvent.Add(new Point(9, 21));
            this.map.MapToWorld(tilesEvent, patrolDestinations, true);
            
            listEntityZombie.Clear();
            GameBase.ptr.EntityManagerContainer[(int)EntityManagerContainer.Type.Zombies].
                FromKey("zombiePatrol_route_2", listEntityZombie);

            foreach (Entity _zombie in listEntityZombie)
            {
               _zombie.AddPatrol(patrolDestinations);
            }
        }
        
        public override void OnOpenKeyPad(Entity entity)
        {
            // Only the exit door has a keypad panel here; its success handler unlocks the door,
            // and no failure handler is given.
            if (ReferenceEquals(entity,this.entityDoorExit))
            {
                mapManager.AddKeyPadPanel(this.passCode,
                    new EventHandler(this.OnUseKeyPadSuccess), null);
            }
        }
        
        public void OnUseKeyPadSuccess(object sender, EventArgs args)
        {
            // After the correct code is entered, the door is enabled and its description is
            // hidden.
            mapManager.RemoveFloatingEntity();
            this.entityDoorExit.Flags.Set(EntityFlag.OpenByKeyPad, true);
            this.entityDoorExit.Flags.Set(EntityFlag.PlayerCanReadDescription, false);
        }

        public void OnUseComputer(object sender, EventArgs args)
        {
            // Results 0 to 3 pick a fixed email; any other result falls through to the default
            // message.
            switch (GameBase.ptr.Rand.GetInt(5))
            {
                case 0:
                    mapManager.AddEmailPanel("To : Warehouse manager\nFrom : Night watchman\n\n" +
                        "I don't know if you're aware of this, but every morning as I'm leaving work a group of your workers jump in their "
                        + "fork-lift trucks and have races all around the site. Their ringleader is a new employee; some Japanese guy. He almost ran me over the other day! Sort it out!");
                    break;
                case 1:
                    mapManager.AddEmailPanel("To : Warehouse manager\nFrom : Night watchman\n\n" +
                        "That Japanese guy you hired. He's beaten all our Hang On and Space Harrier high scores. " +
                        "The man's a gaming machine!");
                    break;
                case 2:
                    mapManager.AddEmailPanel("To : Warehouse manager\nFrom : Night watchman\n\n" +
                        "The new guy seems to spend a lot of time emptying the soda machine. " +
                        "He can also drink a can of soda in two gulps!");
                    break;
                case 3:
                    mapManager.AddEmailPanel("To : Warehouse manager\nFrom : Night watchman\n\n" +
                        "There's a Japanese man who's been asking around for sailors. Do you know anything about this?");
                    break;
                default:
                    mapManager.AddEmailPanel("To : Warehouse manager\nFrom : Night watchman\n\n" +
                        "We hired some new staff a short time ago, including someone from Japan. He has cleared out all our vending machines of capsules." );
                    break;
            }
        }
        public override bool OnChangeTile(Entity entity)
        {
            // Returns true only when the base handler reports that it handled the tile change.
            if (base.OnChangeTile(entity))
                return true;

            return false;
        }

        public override void OnKilledEntity(Entity entity)
        {
            base.OnKilledEntity(entity);
        }
        
        public override void OnInteract(Entity entity)
        {
            // Each pickup nulls its field and leaves the interaction manager, so it can happen
            // only once. Any other entity goes to the base handler.
            if (ReferenceEquals(this.entityWithExitMapKeyCard,entity))
            {
                // The passcode is printed in the item's text, which is how the player learns the
                // keypad code.
                string itemDescription = "KEYCARD (passcode : " + this.passCode.ToString() + ")";
                String iconKey = "ui_icon_keycard";
                player.ItemCarrierComponentLookup.Add(itemNameExitKeyCard, "Keycard", itemDescription, iconKey);
                mapManager.OnPlayerReceivedItem(iconKey, itemDescription);
                this.entityWithExitMapKeyCard = null;
                this.RemoveEntityFromInteractionManager(entity);
            }
            else if (ReferenceEquals(this.entityWithMainOfficeKey,entity))
            {
                this.entityWithMainOfficeKey = null;
                // The key enables its door at once, unlike the keycard, which still needs the
                // keypad.
                this.entityDoorMainOffice.Flags.Set(EntityFlag.OpenByKeyPad, true);
                String itemDescription = "Key to main office";

                player.ItemCarrierComponentLookup.Add(itemNameMainOfficeKey, "Key", itemDescription, "ui_icon_key");
                this.mapManager.OnPlayerReceivedKey(itemDescription);
                this.RemoveEntityFromInteractionManager(entity);
            }
            else if (ReferenceEquals(this.entityWithStaffRoomKey, entity))
            {
                this.entityWithStaffRoomKey = null;
                this.entityDoorStaffRoom.Flags.Set(EntityFlag.OpenByKeyPad, true);
                String itemDescription = "Key to staff room";

                player.ItemCarrierComponentLookup.Add(itemNameStaffRoomKey, "Key", itemDescription, "ui_icon_key");
                this.mapManager.OnPlayerReceivedKey(itemDescription);
                this.RemoveEntityFromInteractionManager(entity);
            }
            else
            {
                base.OnInteract(entity);
            }
        }

        public override void OnOpenDoor(Entity entity)
        {
            // The used item is removed and the door's field nulled, so each door is handled only
            // once.
            if (ReferenceEquals(this.entityDoorExit, entity))
            {
                player.ItemCarrierComponentLookup.Remove(itemNameExitKeyCard);
                this.entityDoorExit = null;
                // Opening the exit door ends the level directly; there are no exit tiles on this
                // map.
                OnExitMap();
            }
            else if (ReferenceEquals(this.entityDoorMainOffice, entity))
            {
                player.ItemCarrierComponentLookup.Remove(itemNameMainOfficeKey);
                this.entityDoorMainOffice = null;
            }
            else if (ReferenceEquals(this.entityDoorStaffRoom, entity))
            {
                player.ItemCarrierComponentLookup.Remove(itemNameStaffRoomKey);
                this.entityDoorStaffRoom = null;
            }
        }
        
        public override string MusicName()
        {
                  // This map always plays the same ambient track, whatever the combat state.
                  return "ZodiacEgypt_Ambient";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        
        public override void OnExitMap()
        {
            // Only records the next map's name in the static field; the caller loads it.
            _Core.Map.mapToLoad = "Ch6Map3";
        }
    }
}

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace _Core
{
    /// <summary>
    /// The script of one map: its tile events and exit tiles, and what happens when the player
    /// interacts, talks, opens doors or kills. Each map's script derives from it.
    /// </summary>
    public class MapEventManager
    {
        public static string allySquadName = "ally_squad";

        // Each map names the same roles with its own flags.
        public static readonly EntityFlag[] LockFlags = { EntityFlag.Locked, EntityFlag.LOCKED, EntityFlag.Lock, EntityFlag.DO_TILE_BLOCKING, EntityFlag.MapPassable, EntityFlag.OpenByKeyPad, EntityFlag.InteractsWithKeys, EntityFlag.Open, EntityFlag.CanOpen, EntityFlag.CanBeInteractedWith, EntityFlag.NoBarricade, EntityFlag.CANT_INTERACT, EntityFlag.CanInteractWithButton, EntityFlag.Ignored, EntityFlag.IsLocked, EntityFlag.Visible };
        public static readonly EntityFlag[] KeypadFlags = { EntityFlag.KEYPAD, EntityFlag.KeyPad, EntityFlag.Keypad, EntityFlag.Door_KeyPad, EntityFlag.SHOW_INTERACTION_SYMBOL, EntityFlag.CanInteractWithKeypad, EntityFlag.PlayerCanReadDescription, EntityFlag.IsLocked };
        public static readonly EntityFlag[] InteractFlags = { EntityFlag.ALLOW_INTERACTION, EntityFlag.Interactive, EntityFlag.InteractsWithEnter, EntityFlag.UniqueItemToPickup, EntityFlag.DONT_USE_EFFECT, EntityFlag.Inspectable, EntityFlag.InteractWith, EntityFlag.CanInteract, EntityFlag.Enabled, EntityFlag.DisableEntityCollision };
        public static readonly EntityFlag[] ConverseFlags = { EntityFlag.CAN_CONVERSE, EntityFlag.Conversation, EntityFlag.CanConverse, EntityFlag.DisableConversation, EntityFlag.AttackForever, EntityFlag.Passive, EntityFlag.CONVERSATION, EntityFlag.AwakeCheckIncludeEnemy };
        // these talk only together with their partner flag
        public static readonly EntityFlag[,] ConversePairs = { { EntityFlag.SPEAKABLE, EntityFlag.VIEWABLE }, { EntityFlag.SPEAKABLE, EntityFlag.CHECK_MAP_TILES }, { EntityFlag.Input, EntityFlag.Visible }, { EntityFlag.ConversationListener, EntityFlag.Popup }, { EntityFlag.AllowConversation, EntityFlag.AllowInteract }, { EntityFlag.DropsItem, EntityFlag.IsImmuneFromFlash } };
        public static readonly EntityFlag[] HoldFlags = { EntityFlag.IGNORE_PLAYER, EntityFlag.InvinceableUntilQuestGiven, EntityFlag.AI_IgnoreLineOfSight, EntityFlag.SoundEnabled, EntityFlag.Sway, EntityFlag.IsWounded, EntityFlag.Stubborn, EntityFlag.Guard, EntityFlag.Idle };

        public class TileEvent
        {
            /// <summary>
            /// Prompt null runs the event on entering a tile; Who null means the event is for the
            /// player.
            /// </summary>
            public string Name;
            public string Prompt;
            public EventHandler Handler;
            public List<Point> Tiles;
            public Entity Who;
        }

        protected Map map;
        protected MapManager mapManager;
        protected Entity player;
        protected Conversation conversation;
        protected PortraitManager portraitManager;
        protected List<Point> exitTiles = new List<Point>();
        protected string missionTextTitle = string.Empty;
        protected string missionTextInventory = string.Empty;

        public bool runningCutscene;
        public Entity entityCutsceneText;
        public Entity entityCutsceneButton;
        public Entity entityCutsceneBackground;

        public List<TileEvent> TileEvents = new List<TileEvent>();
        public List<Entity> NotInteractive = new List<Entity>();

        public MapEventManager(Map _map, Chapter chapter)
        {
            map = _map;
            // Registers itself as the map's script; player, conversation and portraits are taken
            // once here, so later changes in MapManager are not seen.
            map.MapEventManager = this;
            mapManager = GameBase.ptr.MapManager;
            player = mapManager.Player;
            conversation = mapManager.Conversation;
            portraitManager = mapManager.PortraitManager;
        }

        public string MissionTextTitle
        {
            get { return missionTextTitle; }
        }

        public string MissionTextInventory
        {
            get { return missionTextInventory; }
        }

        public List<Point> ExitTiles
        {
            get { return exitTiles; }
        }

        #region Tile events

        void AddTileEvent(string eventName, string prompt, Entity who, EventHandler handler, List<Point> tiles)
        {
            TileEvent tileEvent = new TileEvent();
            tileEvent.Name = eventName;
            tileEvent.Prompt = prompt;
            tileEvent.Who = who;
            tileEvent.Handler = handler;
            // The tiles are copied, so the caller may reuse its list.
            tileEvent.Tiles = new List<Point>(tiles);
            TileEvents.Add(tileEvent);
        }

        /// <summary>
        /// The prompt shows while the player stands on one of the tiles; interacting runs the handler.
        /// </summary>
        public void AddEventOnEnteredTile(string eventName, string prompt, EventHandler handler, List<Point> tiles)
        {
            AddTileEvent(eventName, prompt, null, handler, tiles);
        }

        /// <summary>
        /// Runs the handler whenever the player enters one of the tiles.
        /// </summary>
        public void AddEventOnEnteredTile(string eventName, EventHandler handler, List<Point> tiles)
        {
            AddTileEvent(eventName, null, null, handler, tiles);
        }

        /// <summary>
        /// Runs the handler once, when that entity enters one of the tiles.
        /// </summary>
        public void AddEventOnEnteredTile(string eventName, Entity who, EventHandler handler, List<Point> tiles)
        {
            AddTileEvent(eventName, null, who, handler, tiles);
        }

        public void RemoveEventOnEnteredTile(string eventName)
        {
            // Removes every event with that name; names need not be unique.
            TileEvents.RemoveAll(e => e.Name == eventName);
        }

        /// <summary>
        /// The prompted event of the tile the player stands on, or null.
        /// </summary>
        public TileEvent PromptEventAt(Point tile)
        {
            // When several prompted events cover a tile, the first registered wins.
            return TileEvents.Find(e => e.Prompt != null && e.Tiles.Contains(tile));
        }

        #endregion

        #region Interaction

        public void RemoveEntityFromInteractionManager(Entity e)
        {
            NotInteractive.Add(e);
        }

        public bool IsLocked(Entity door)
        {
            // Locked by any lock flag set false, or by a "locked" entry in the template.
            return door.Flags.AnySetFalse(LockFlags) || door.IsLockedByTemplate();
        }

        /// <summary>
        /// An NPC can be talked to when it is flagged to talk, or waiting where the script put it.
        /// </summary>
        public bool CanConverse(Entity npc)
        {
            // Only living NPCs talk.
            if (npc.Kind != "npc" || !npc.IsAlive())
            {
                return false;
            }
            // A pair needs both of its flags set true.
            for (int i = 0; i < ConversePairs.GetLength(0); i++)
            {
                if (npc.Flags.Get(ConversePairs[i, 0]) && npc.Flags.Get(ConversePairs[i, 1]))
                {
                    return true;
                }
            }
            // Any single conversation or hold flag is enough.
            return npc.Flags.AnyTrue(ConverseFlags) || npc.Flags.AnyTrue(HoldFlags);
        }

        /// <summary>
        /// An ally told to wait or to follow can be told the other.
        /// </summary>
        public bool CanTakeOrders(Entity npc)
        {
            return npc.Kind == "npc" && npc.IsAlly() && npc.IsAlive() && (npc.AIOrder == AIOrder.Wait || npc.AIOrder == AIOrder.Follow);
        }

        /// <summary>
        /// Whether the player can interact with the entity now: a closed door, an item, a talker, an ally to order,
        /// a flagged entity, a vehicle, a body placed in the map, or the body of one killed when all corpses are.
        /// </summary>
        public bool CanInteract(Entity e)
        {
            // Entities set aside through RemoveEntityFromInteractionManager stay out for good; the
            // player never interacts with himself.
            if (NotInteractive.Contains(e) || e.IsPlayer() || e.State.IsDeleted)
            {
                return false;
            }
            // A killed entity keeps its template key, so its body counts only when
            // AllCorpsesAreInteractive is on; bodies placed in the map have keys starting with
            // "corpse".
            return e.IsDoorClosed() || e.Kind == "item" || CanConverse(e) || CanTakeOrders(e) || e.Flags.AnyTrue(InteractFlags) || e.IsVehicle() || (e.IsCorpse() && (e.DbKey().StartsWith("corpse") || mapManager.AllCorpsesAreInteractive));
        }

        #endregion

        public void OnReceivedSilencer()
        {
            AddSilencer();
            mapManager.OnPlayerReceivedItem("ui_icon_weapon_pistol_silencer", "SILENCER");
        }

        public void AddSilencer()
        {
            player.ItemCarrierComponentLookup.Add("item_silencer");
        }

        public void OnReceivedFlashlight()
        {
            player.ItemCarrierComponentLookup.Add("item_flashlight");
            mapManager.OnPlayerReceivedItem("ui_icon_laser_sight", "FLASHLIGHT");
        }

        public void OnReceivedMap()
        {
            player.ItemCarrierComponentLookup.Add("item_map");
            mapManager.OnPlayerReceivedItem("ui_icon_map", "MAP");
            AddMap();
        }

        public void AddMap()
        {
            // The minimap shows only when the map manager allows it and the player holds the map.
            if (mapManager.CanAddMap && player.ItemCarrierComponentLookup.ContainsKey("item_map"))
            {
                mapManager.ShowMiniMap = true;
            }
        }

        bool GiveItemToPlayer(string itemName)
        {
            // An item already held gives nothing and no notice; false tells the script.
            if (player.ItemCarrierComponentLookup.ContainsKey(itemName))
            {
                return false;
            }
            AddItem(itemName);
            return true;
        }

        /// <summary>
        /// An item into the player's inventory, with its notice; a melee weapon (the knife, the bat) joins his weapons.
        /// </summary>
        void AddItem(string itemName)
        {
            player.ItemCarrierComponentLookup.Add(itemName);
            // The item must have a VariantDB entry; any "melee" entry makes it a weapon.
            if ((GameBase.ptr.Database.Get(VariantDB.key) as VariantDB).Get(itemName).Values.ContainsKey("melee"))
            {
                if (!player.IsWeaponUser())
                {
                    // A weapon component given to the player comes without ammo.
                    player.Add(new WeaponsComponent(player, itemName));
                }
                player.WeaponsComponentLookup.AddWeapon(itemName);
            }
            // Relies on Add having put the item into Items.
            ItemCarrierComponent.Item item = player.ItemCarrierComponentLookup.Items.Find(i => i.Key == itemName);
            mapManager.OnPlayerReceivedItem(item.Icon, item.Description);
        }

        public bool GiveBaseballBatToPlayer()
        {
            return GiveItemToPlayer("item_baseball_bat");
        }

        public bool GiveLaserSightToPlayer()
        {
            return GiveItemToPlayer("item_laser_sight");
        }

        public bool GiveKnifeToPlayer()
        {
            return GiveItemToPlayer("item_knife");
        }

        public void PanCameraToPosition(Vector2 worldPosition)
        {
            PanCameraToPosition(worldPosition, 2000);
        }

        public void PanCameraToPosition(Vector2 worldPosition, int durationMs)
        {
            mapManager.PanCamera(worldPosition, durationMs);
        }

        /// <summary>
        /// Finds the player's son, "entitySon" in the map data, and gives him his name and portrait.
        /// </summary>
        public Entity InitSon()
        {
            // The map must contain "entitySon"; his name and portrait are set again on every call.
            Entity son = GameBase.ptr.EntityManagerContainer.FromKey("entitySon");
            son.Description = "JOSEPH";
            son.AwarenessComponentLookup.PortraitTextureName = "hud_portrait_son";
            return son;
        }

        public bool CanUpdateGameLogic()
        {
            return mapManager.CanUpdateGameLogic();
        }

        /// <summary>
        /// The kit a chapter starts with: a pistol and some ammo when the player has no weapon.
        /// </summary>
        protected virtual void EquipPlayerInventory()
        {
            if (!player.IsWeaponUser())
            {
                // Only a player with no weapon component gets the pistol and 50 rounds; one
                // holding just a melee weapon from AddItem gets neither.
                player.Add(new WeaponsComponent(player, "weapon_pistol"));
                player.WeaponsComponentLookup.AddAmmo(50);
            }
        }

        /// <summary>
        /// An entity entered a new tile: the player on an exit tile leaves the map (true), and the tile events run.
        /// </summary>
        public virtual bool OnChangeTile(Entity entity)
        {
            // The exit is checked first and returns early, so tile events on exit tiles never run
            // for the player.
            if (entity.IsPlayer() && exitTiles.Contains(entity.PositionTile))
            {
                OnExitMapTiles(this, EventArgs.Empty);
                return true;
            }
            // Iterates a snapshot, because handlers may add or remove events and entity-bound
            // events are removed during the loop.
            foreach (TileEvent tileEvent in TileEvents.ToArray())
            {
                // Prompted events never fire on entering; they run through interaction.
                if (tileEvent.Prompt != null || !tileEvent.Tiles.Contains(entity.PositionTile))
                {
                    continue;
                }
                if (tileEvent.Who == entity)
                {
                    // Removed before the handler runs, so it fires once and the handler may
                    // register it again.
                    TileEvents.Remove(tileEvent);
                    tileEvent.Handler(this, EventArgs.Empty);
                }
                else if (tileEvent.Who == null && entity.IsPlayer())
                {
                    // Player events stay and fire each time he steps onto one of their tiles.
                    tileEvent.Handler(this, EventArgs.Empty);
                }
            }
            return false;
        }

        /// <summary>
        /// The default: a locked keypad door asks for its code, a locked door stays shut, another door opens,
        /// and a corpse is searched for ammo.
        /// </summary>
        public virtual void OnInteract(Entity entity)
        {
            if (entity.IsDoorClosed())
            {
                // A keypad door that is not locked opens like any other.
                if (entity.Flags.AnyTrue(KeypadFlags) && IsLocked(entity))
                {
                    OnOpenKeyPad(entity);
                }
                else if (IsLocked(entity))
                {
                    mapManager.ShowNotice(string.Empty, "LOCKED");
                }
                else
                {
                    // The door is opened before OnOpenDoor, so overrides see it open.
                    map.OpenDoor(entity);
                    OnOpenDoor(entity);
                }
            }
            else if (entity.IsCorpse())
            {
                mapManager.OnPlayerReceivedAmmo();
                // A corpse yields ammo once, then leaves interaction.
                RemoveEntityFromInteractionManager(entity);
            }
            else if (entity.Kind == "item")
            {
                PickUp(entity);
            }
        }

        /// <summary>
        /// An item lying in the map goes into the player's inventory.
        /// </summary>
        void PickUp(Entity item)
        {
            // Deleted and taken off the objects layer before the reward, so it cannot be picked up
            // twice; ammo and health are rewards, not inventory items.
            item.State.deleteMe(true);
            GameBase.ptr.EntityManagerContainer[MapManager.LayerObjects].Remove(item);
            if (item.DbKey() == "item_ammo")
            {
                mapManager.OnPlayerReceivedAmmo();
            }
            else if (item.DbKey() == "item_health")
            {
                mapManager.OnPlayerFoundHealth();
            }
            else
            {
                AddItem(item.DbKey());
            }
        }

        public virtual void OnOpenDoor(Entity door)
        {
            GameBase.ptr.AudioManager.PlaySound("door_open", door.Position);
        }

        public virtual void OnOpenKeyPad(Entity door)
        {
            mapManager.ShowNotice(string.Empty, "LOCKED");
        }

        /// <summary>
        /// Talking to an NPC that has nothing scripted to say.
        /// </summary>
        public virtual void OnStartConversation(Entity npc)
        {
            // Ignored while a conversation runs, so interacting again does not restart it.
            if (!conversation.IsRunning)
            {
                conversation.Clear();
                conversation.Add(npc, "...");
                conversation.Start(npc);
            }
        }

        public virtual void OnKilledEntity(Entity entity)
        {
            if (entity.IsEnemy())
            {
                // Every zombie killed advances all three kill achievements.
                GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.killedZombiesLevel1);
                GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.killedZombiesLevel2);
                GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.killedZombiesLevel3);
            }
        }

        public virtual void OnVaccinated(Entity entity)
        {
            GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.vaccinateOneMember);
            GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.vaccinateFiftyMembers);
        }

        public virtual string MusicName()
        {
            return "Zodiac_MainTheme";
        }

        /// <summary>
        /// Drops the events bound to entities that are gone.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            // Only entity-bound events are dropped; player events stay.
            TileEvents.RemoveAll(e => e.Who != null && e.Who.State.IsDeleted);
        }

        public virtual Vector2 CameraPosition()
        {
            return player.Position;
        }

        public virtual void OnExitMapTiles(object sender, EventArgs args)
        {
            OnExitMap();
        }

        /// <summary>
        /// A map that names no next map completes the chapter.
        /// </summary>
        public virtual void OnExitMap()
        {
            // mapToLoad carries this marker instead of a map name.
            Map.mapToLoad = Map.ChapterCompleted;
        }
    }
}

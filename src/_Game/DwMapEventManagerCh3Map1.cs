/*
 * Scripts chapter 3, map 1: locked doors, key pickups, a survivor who hands over a key and then
 * escapes, and information panels on certain tiles. The constructor fetches the keyed entities
 * from EntityManagerContainer, locks three doors by making them impassable, registers tile-entered
 * events and equips the player. Keys come from a corpse, a zombie and the survivor's conversation;
 * each pickup adds an inventory item and makes its door passable, and opening that door removes
 * the key. Scripted entities are set to null in their fields once handled, so each step runs once,
 * and leaving the map queues Ch3Map2.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace _Game
{
    public class DwMapEventManagerCh3Map1 : MapEventManager
    {
        /// <summary>
        /// Name of the tile event that fires when the survivor reaches the escape area.
        /// </summary>
        private const string EventNameSurvivorEscape = "EventNameSurvivorEscape";
        /// <summary>
        /// Inventory keys for the door keys; OnOpenDoor removes the matching item by these names.
        /// </summary>
        private const string KeyToAmbulanceEntrance = "KeyToAmbulanceEntrance";
        private const string KeyToCafe = "KeyToCafe";
        private const string KeyToMapExit = "KeyToMapExit";
        private const string KeyToHospitalWingEntrance = "KeyToHospitalWingEntrance";

        private Entity entityDoorAmbulanceEntrance;

        private Entity entityDoorCafe;

        private Entity entityDoorHospitalWingEntrance;
        private Entity entitySurvivor;
        private Entity entityZombieWithExitKey;

        private Entity entityCorpseDoctorChesterton;
        private Entity entityCorpseHospitalWingEntranceHospitalEntranceKey;

        /// <summary>
        /// The survivor walks to this tile after the conversation, and a 3x3 area around it
        /// triggers OnSurvivorHasEscaped.
        /// </summary>
        private readonly Point survivorEscapeTile = new Point(33, 39);

        public DwMapEventManagerCh3Map1(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            // Makes every corpse interactive, which the two scripted corpses rely on to reach
            // OnInteract.
            mapManager.AllCorpsesAreInteractive = true;

            // update the mission text
            missionTextTitle = "Gain access to the hospital";
            missionTextInventory = missionTextTitle;

            // map exits
            exitTiles.Add(Temp.Point(13, 1));
            exitTiles.Add(Temp.Point(14, 1));
            exitTiles.Add(Temp.Point(15, 1));

            // One list is reused for every event and cleared before each group of tiles is added.
            var tiles = new List<Point>();

            tiles.Clear();
            // The TV covers two tiles, so either one offers WATCH TV.
            tiles.Add(Temp.Point(22, 22));
            tiles.Add(Temp.Point(23, 22));
            AddEventOnEnteredTile("tv", "WATCH TV", OnWatchTv, tiles);

            tiles.Clear();
            tiles.Add(Temp.Point(23, 23));
            AddEventOnEnteredTile("computer1", "USE COMPUTER", OnUseComputer1, tiles);

            tiles.Clear();
            tiles.Add(Temp.Point(26, 23));
            AddEventOnEnteredTile("computer2", "USE COMPUTER", OnUseComputer2, tiles);

            tiles.Clear();
            tiles.Add(Temp.Point(15, 17));
            AddEventOnEnteredTile("computer3", "USE COMPUTER", OnUseComputer3, tiles);

            tiles.Clear();
            tiles.Add(Temp.Point(13, 27));
            tiles.Add(Temp.Point(14, 27));
            tiles.Add(Temp.Point(15, 27));
            tiles.Add(Temp.Point(16, 27));
            AddEventOnEnteredTile("examine_entrance", "EXAMINE", OnExamineEntrance, tiles);

            entityDoorAmbulanceEntrance = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorAmbulanceEntrance");
            // Doors start locked by being made impassable; picking up the matching key sets
            // MapPassable back to true.
            entityDoorAmbulanceEntrance.Flags.Set(EntityFlag.MapPassable, false);

            entityDoorCafe = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorCafe");
            entityDoorCafe.Flags.Set(EntityFlag.MapPassable, false);

            entityCorpseDoctorChesterton = GameBase.ptr.EntityManagerContainer.FromKey("entityCorpseDoctorChesterton");
            // The scripted corpses and the key-carrying zombie have entity collision disabled.
            entityCorpseDoctorChesterton.Flags.Set(EntityFlag.DisableEntityCollision, true);

            entityCorpseHospitalWingEntranceHospitalEntranceKey =
                GameBase.ptr.EntityManagerContainer.FromKey("entityCorpseHospitalWingEntranceHospitalEntranceKey");
            entityCorpseHospitalWingEntranceHospitalEntranceKey.Flags.Set(EntityFlag.DisableEntityCollision, true);

            entityDoorHospitalWingEntrance = GameBase.ptr.EntityManagerContainer.FromKey("entityDoorHospitalWingEntrance");
            entityDoorHospitalWingEntrance.Flags.Set(EntityFlag.MapPassable, false);
            entityDoorHospitalWingEntrance.Description = "MAIN HOSPITAL WING";

            entitySurvivor = GameBase.ptr.EntityManagerContainer.FromKey("entitySurvivor");
            entitySurvivor.AwarenessComponentLookup.PortraitTextureName = "hud_portrait_female_1";
            entitySurvivor.Description = "HOSPITAL WORKER";
            // The survivor starts wounded and stubborn and is not treated as a zombie; wounded and
            // stubborn are cleared when the conversation ends and the survivor sets off for the
            // escape tile.
            entitySurvivor.Flags.Set(EntityFlag.IsWounded, true);
            entitySurvivor.Flags.Set(EntityFlag.NotPassable, false);
            entitySurvivor.Flags.Set(EntityFlag.Stubborn, true);
            entitySurvivor.Flags.Set(EntityFlag.DoNotTreatAsZombie, true);

            tiles.Clear();
            // For survivorEscapeTile (33,39), this covers the nine tiles from (32,38) to (34,40),
            // and the event is bound to the survivor entity rather than the player.
            map.MapTilesFromRectangle(Temp.Point(survivorEscapeTile.X - 1, survivorEscapeTile.Y - 1),
                Temp.Point(survivorEscapeTile.X + 1, survivorEscapeTile.Y + 1), tiles);
            AddEventOnEnteredTile(EventNameSurvivorEscape, entitySurvivor, OnSurvivorHasEscaped, tiles);

            entityZombieWithExitKey = GameBase.ptr.EntityManagerContainer.FromKey("entityZombieWithExitKey");
            entityZombieWithExitKey.Flags.Set(EntityFlag.DisableEntityCollision, true);

            // Runs last, after every keyed entity has been fetched.
            EquipPlayerInventory();
        }

        /// <summary>
        /// Adds a silencer, an MP5 made the current weapon, and two health packs on top of the base
        /// loadout.
        /// </summary>
        protected override void EquipPlayerInventory()
        {
            base.EquipPlayerInventory();

            AddSilencer();

            // switch to the mp5
            player.WeaponsComponentLookup.AddWeapon("weapon_mp5");
            // Switches to the last weapon index, NumWeapons() - 1; with three weapons, that is
            // index 2.
            player.WeaponsComponentLookup.ChangeWeaponByIndex(player.WeaponsComponentLookup.NumWeapons() - 1);
            GameBase.ptr.MapManager.weaponPanel.OnChangeWeapon(0);
            
            // give the player some health packs
            player.ItemCarrierComponentLookup.Add("item_health");
            player.ItemCarrierComponentLookup.Add("item_health");
        }

        public override bool OnChangeTile(Entity entity)
        {
            return base.OnChangeTile(entity);
        }

        /// <summary>
        /// Compares by reference against each scripted entity. A field set to null after its step
        /// can no longer match, so each step happens once and later interactions fall through to
        /// the base handler.
        /// </summary>
        public override void OnInteract(Entity entity)
        {
            if (entityCorpseDoctorChesterton == entity)
            {
                OnExamineDoctorChesterton();
                entityCorpseDoctorChesterton = null;
                return;
            }

            if (entityCorpseHospitalWingEntranceHospitalEntranceKey == entity)
            {
                // Cleared first, so a repeat interaction cannot hand out a second key.
                entityCorpseHospitalWingEntranceHospitalEntranceKey = null;

                var keyToAmbulanceEntranceText = "Key to ambulance entrance";
                player.ItemCarrierComponentLookup.Add(KeyToAmbulanceEntrance, "Key", keyToAmbulanceEntranceText, "ui_icon_key");

                // unlock the door
                entityDoorAmbulanceEntrance.Flags.Set(EntityFlag.MapPassable, true);

                mapManager.OnPlayerReceivedKey(keyToAmbulanceEntranceText);

                // Once looted, the corpse is taken out of the interaction manager.
                RemoveEntityFromInteractionManager(entity);
                return;
            }

            if (entityZombieWithExitKey == entity)
            {
                // The zombie gives the key to the main hospital wing, handled the same way as the
                // corpse key.
                var keyToHospitalWingEntranceText = "Key to main hospital wing";

                player.ItemCarrierComponentLookup.Add(KeyToHospitalWingEntrance, "Key", keyToHospitalWingEntranceText, "ui_icon_key");

                // unlock the door
                entityDoorHospitalWingEntrance.Flags.Set(EntityFlag.MapPassable, true);

                mapManager.OnPlayerReceivedKey(keyToHospitalWingEntranceText);
                entityZombieWithExitKey = null;

                RemoveEntityFromInteractionManager(entity);
                return;
            }

            base.OnInteract(entity);
        }

        /// <summary>
        /// Opening a scripted door removes its key from the inventory and sets the door field to
        /// null, so reopening it does nothing here; other doors are ignored.
        /// </summary>
        public override void OnOpenDoor(Entity entity)
        {
            if (entityDoorAmbulanceEntrance == entity)
            {
                player.ItemCarrierComponentLookup.Remove(KeyToAmbulanceEntrance);
                entityDoorAmbulanceEntrance = null;
                return;
            }

            if (entityDoorCafe == entity)
            {
                player.ItemCarrierComponentLookup.Remove(KeyToCafe);
                entityDoorCafe = null;
                return;
            }

            if (entityDoorHospitalWingEntrance == entity)
            {
                player.ItemCarrierComponentLookup.Remove(KeyToHospitalWingEntrance);
                entityDoorHospitalWingEntrance = null;
                return;
            }
        }

        public override void OnStartConversation(Entity entity)
        {
            // The survivor's script is set up before the base handler runs.
            if (entity == entitySurvivor)
            {
                StartConversationSurvivor();
            }

            base.OnStartConversation(entity);
        }

        public override void OnKilledEntity(Entity entity)
        {
            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            return "ZodiacPage_Ambient";
        }

        public void OnWatchTv(object sender, EventArgs args)
        {
            var description =
                "An emergency situation is unfolding as the citizens of Denware are evacuated in the face of an unknown pandemic. The army have been called in to quarantine the county. More news as it happens...";
            mapManager.AddTvPanel("textures/panels/tv_news_4", description);
        }

        public void OnUseComputer1(object sender, EventArgs args)
        {
            mapManager.AddEmailPanel("To : Commander, US Military\n" +
                                     "From : S. Brook, Denware hospital\n\n" +
                                     "As requested we are containing all patients and staff that are showing the symptoms. However we're struggling to cope with this; I've instructed all medical personnel to evacuate the building ASAP. You need to send a helicopter to get us out of here!");
        }

        public void OnUseComputer2(object sender, EventArgs args)
        {
            mapManager.AddComputerPanel("Unknown infection, Symptoms :\n\n- Dizziness\n- loss of motor functions\n- memory loss\n- pale and sickly in appearance\n- appears to be contagious\n- virus?");
        }

        public void OnUseComputer3(object sender, EventArgs args)
        {
            mapManager.AddComputerPanel("Unknown infection, Advanced Symptoms :\n\n- Projectile vomiting of toxic fluid\n- Spontaneous combustion\n- Advanced motor functions\n- Extreme levels of aggression");
        }

        public void OnExamineEntrance(object sender, EventArgs args)
        {
            // build some lines of text
            var titles = new List<string>();

            titles.Add(string.Empty);

            var infoText = new List<string>();

            infoText.Add("The entrance has been blocked.\n\nLooks like they didn't want anything getting in... or out.");

            mapManager.AddInformationPanel("textures/panels/ui_blank_panel_very_large", titles, infoText);
        }


        public void OnExamineDoctorChesterton()
        {
            mapManager.AddDeadBodyPanel("Looks like this one didn't make it. The nametag reads \"Dr Gerald Chesterton\"");
            GameBase.ptr.AudioManager.PlayVoice("vo_player_Dw1_damn");
        }


        private void StartConversationSurvivor()
        {
            // Cleared first, so a repeated conversation does not append its lines to the earlier
            // ones.
            conversation.Clear();
            conversation.Add(entitySurvivor, "Thank god, I thought you were one of those things!");
            conversation.Add(player, "I need to get into the main hospital, can you help me?");
            conversation.Add(entitySurvivor, "I'm not sure. I worked in the cafe. I managed to lock some of those things in.");
            conversation.Add(player, "Can you tell me where to find the children's ward? I'm looking for my son.");
            conversation.Add(entitySurvivor, "It's on the top floor. There's a key to the main hospital in the cafe.");
            conversation.Add(player, "Can you let me have the key?");
            conversation.Add(entitySurvivor, "Sure, though you must be crazy to use it!");
            conversation.Add(entitySurvivor, "I'm going to steal a car from outside and get out of here...");
            conversation.Add(player, "Good luck!");

            // The same handler is passed for both callbacks, so either one runs
            // OnSpokenToSurvivor.
            conversation.Start(entitySurvivor, OnSpokenToSurvivor, OnSpokenToSurvivor);
        }

        private void OnSpokenToSurvivor(object sender, EventArgs e)
        {
            // The key is given only while the cafe door is still unopened and the player does not
            // already hold it, so talking again never gives a duplicate.
            if (entityDoorCafe != null && !player.ItemCarrierComponentLookup.ContainsKey(KeyToCafe))
            {
                var text = "Key to Cafe";
                player.ItemCarrierComponentLookup.Add(KeyToCafe, "Key", text, "ui_icon_key");

                // unlock the door
                entityDoorCafe.Flags.Set(EntityFlag.MapPassable, true);

                mapManager.OnPlayerReceivedKey(text);
            }

            entitySurvivor.Flags.Set(EntityFlag.IsWounded, false);
            entitySurvivor.Flags.Set(EntityFlag.Stubborn, false);
            // Clearing the flags lets the survivor move; the destination tile is converted from
            // map to world coordinates.
            entitySurvivor.PositionToMoveTo = map.MapToWorld(survivorEscapeTile);

            // The mission text moves on to searching the cafe.
            missionTextTitle = "Search the cafe for a key";
            missionTextInventory = missionTextTitle;
        }

        public void OnSurvivorHasEscaped(object sender, EventArgs args)
        {
            // Removes the survivor and adds progress to two achievements.
            entitySurvivor.FadeAndDie();
            entitySurvivor = null;

            GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.SaveAFriend);
            GameBase.ptr.AchievementManager.UpdateAchievementProgress(AchievementType.HelpTheHelpless);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Routes the exit tiles through OnExitMap, so both paths queue the same next map, Ch3Map2.
        /// </summary>
        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            OnExitMap();
        }

        public override void OnExitMap()
        {
            Map.mapToLoad = "Ch3Map2";
        }
    }
}

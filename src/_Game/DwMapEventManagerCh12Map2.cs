/*
 * Scripts the events of one chapter 12 map. It keeps a fixed mission text, chooses between an
 * ambient and a combat track, offers a computer panel with two pages of case notes, and on leaving
 * takes a keycard item from the player and names the next map to load. Most event hooks pass
 * straight to MapEventManager or do nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
    public class DwMapEventManagerCh12Map2 : MapEventManager
    {
        bool playCombatMusic;

        public DwMapEventManagerCh12Map2(Map _map, Chapter _chapter)
            : base(_map, _chapter)
        {
            // instructions
            missionTextTitle = "Find out what's going on";
            // The inventory view shows the same objective as the title.
            missionTextInventory = missionTextTitle;
        }

        public override bool OnChangeTile(Entity entity)
        {
            // A true result means the base class handled the tile change, so this override stops
            // and reports it.
            if (base.OnChangeTile(entity))
            {
                return true;
            }

            if (entity.IsPlayer())
            {
            }

            return false;
        }

        public override void OnInteract(Entity entity)
        {
            base.OnInteract(entity);
        }

        public override void OnOpenDoor(Entity entity)
        {
        }

        public override void OnStartConversation(Entity entity)
        {
        }

        public override void OnKilledEntity(Entity entity)
        {
            base.OnKilledEntity(entity);
        }

        /// <summary>
        /// The ambient track plays while playCombatMusic is false, which is its default.
        /// </summary>
        public override string MusicName()
        {
            if (!playCombatMusic)
            {
                return "ZodiacHolloman_Ambient";
            }
            return "ZodiacHolloman_Combat";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Event handler that builds two case-note entries with two matching empty titles and gives
        /// both lists to AddComputerPanel.
        /// </summary>
        public void OnUseComputer1(object sender, EventArgs args)
        {
            List<string> titles = new List<string>();
            titles.Add(string.Empty);
            titles.Add(string.Empty);

            List<string> entries = new List<string>();
            entries.Add("Psychiatrist case notes 1\n\n" +
                        "Name : Dw1 Denton\n" +
                        "Description : Caucasian female, aged 28 years.\n" +
                        "Joint American/British citizenship.\n" +
                        "Crime : homicide\n" +
                        "Trial verdict : death penalty by lethal injection");
            entries.Add("Summary\n\n" +
                        "Ms Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. " +
                        "A former alcoholic, Ms Denton murdered her partner as she claimed he was mistreating her son (although this was not proven in court). " +
                        "Her son has since been placed in the custody of his biological father.");

            mapManager.AddComputerPanel(titles, entries);
        }

        /// <summary>
        /// Removes the keycard item from the player's items, then sets Map.mapToLoad to Ch12Map3.
        /// </summary>
        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            player.ItemCarrierComponentLookup.Remove("Ch1Map1_keycard");
            Map.mapToLoad = "Ch12Map3";
        }
    }
}

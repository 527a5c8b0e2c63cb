/*
 * Event handler for a map whose objective is to find out what is going on. It sets the mission
 * text and picks ambient or combat music by the playCombatMusic flag. When OnUseComputer1 fires,
 * it shows a two-page computer panel. When the player leaves through the exit tiles, it sets
 * Map.mapToLoad to the chapter-completed value. Tile changes, interactions and kills go to the
 * base MapEventManager, and door openings and conversations trigger nothing.
 */
using System;
using System.Collections.Generic;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Game
{
    public class DwMapEventManagerCh12Map4 : MapEventManager
    {
        /// <summary>
        /// Defaults to false, so MusicName gives the ambient track until this is set.
        /// </summary>
        private bool playCombatMusic;

        public DwMapEventManagerCh12Map4(Map _map, Chapter _chapter) :
            base(_map, _chapter)
        {
            missionTextTitle = "Find out what's going on";
            // The inventory screen shows the same objective as the title.
            missionTextInventory = missionTextTitle;
        }

        public override bool OnChangeTile(Entity entity)
        {
            if (base.OnChangeTile(entity))
            {
                return true;
            }

            return false;
        }

        public override void OnInteract(Entity entity)
        {
            base.OnInteract(entity);
        }

        /// <summary>
        /// Empty override, so opening a door triggers no map event here.
        /// </summary>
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
        
        public void OnUseComputer1(object sender, EventArgs args)
        {
            // Holds one title per entry in lines; both pages get an empty title.
            var titles = new List<string>();
            titles.Add("");
            titles.Add("");

            var lines = new List<string>();
            // First page: the case-note header; the verbatim string keeps its line breaks.
            lines.Add(
                @"Psychiatrist case notes 1

Name : Dw1 Denton
Description : Caucasian female, aged 28 years.
Joint American/British citizenship.
Crime : homicide
Trial verdict : death penalty by lethal injection"
);
            lines.Add(
                @"Summary

Ms Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. A former alcoholic, Ms Denton murdered her partner as she claimed he was mistreating her son (although this was not proven in court). Her son has since been placed in the custody of his biological father."
);
            // Both lists are handed to the map manager, which displays them as a computer panel.
            mapManager.AddComputerPanel(titles, lines);
        }

        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            // Sets Map.ChapterCompleted rather than naming a next map, which ends the chapter.
            Map.mapToLoad = Map.ChapterCompleted;
        }
    }
}

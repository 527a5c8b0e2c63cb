/*
 * Runs a plain map with no scripted events. It sets the objective text, picks a music track from a
 * flag, can show a two-page computer record, and records the next map's name when the player
 * reaches the exit tiles. Tile, interaction, kill and update hooks defer to the MapEventManager
 * base; the door and conversation hooks are overridden and do nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using _Core;

namespace _Game
{
    public class DwMapEventManagerCh8Map2 : MapEventManager
    {
        /// <summary>
        /// When true, MusicName returns the combat track; it starts false, so the ambient track is
        /// used.
        /// </summary>
        private Boolean playCombatMusic = false;

        public DwMapEventManagerCh8Map2(_Core.Map _map,_Core.Chapter _chapter) 
            : base(_map,_chapter)
        {
            this.missionTextTitle = "Find out what's going on";
            // The objective text shown in the inventory is the same as the title.
            this.missionTextInventory = missionTextTitle;
        }
                
        /// <summary>
        /// Passes through the base result: true only when the base handled the tile change.
        /// </summary>
        public override bool OnChangeTile(Entity entity)
        {
            if (base.OnChangeTile(entity))
                return true;

            return false;
        }
        
        public override void OnInteract(Entity entity)
        {
            base.OnInteract(entity);
        }

        /// <summary>
        /// The base isn't called, so door openings get no map-level handling on this map.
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
            if (playCombatMusic)
            {
                return "ZodiacHolloman_Combat";
            }
            else
            {
                return "ZodiacHolloman_Ambient";
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }
        
        public void OnUseComputer1(object sender, EventArgs args)
        {
            // Titles and messages are matched by index: two empty titles, one for each message
            // page shown by the panel.
            List<String> titleList = new List<String>();
            titleList.Add(String.Empty);
            titleList.Add(String.Empty);

            List<String> messageList = new List<String>();
            messageList.Add("Psychiatrist case notes 1\n\n" +
                "Name : Dw1 Denton\n"+
                "Description : Caucasian female, aged 28 years.\n"+
                "Joint American/British citizenship.\n"+
                "Crime : homicide\n"+
                "Trial verdict : death penalty by lethal injection" );
            messageList.Add("Summary\n\n" +
                "Ms Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. "+
                "A former alcoholic, Ms Denton murdered her partner as she claimed he was mistreating her son (although this was not proven in court). Her son has "+
                "since been placed in the custody of his biological father." );

            mapManager.AddComputerPanel( titleList,messageList );
        }

        public override void OnExitMapTiles(Object sender, EventArgs args)
        {
            // Only names the next map in the static field; nothing is loaded here.
            _Core.Map.mapToLoad = "Ch8Map3";
        }
    }
}

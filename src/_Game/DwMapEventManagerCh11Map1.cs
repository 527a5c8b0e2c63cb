/*
 * Runs the scripted events for one map: it sets the mission text, opens a computer panel of case
 * notes when OnUseComputer1 is called, picks the ambient or combat track, and on reaching the exit
 * tiles takes a keycard from the player and queues "Ch11Map2" as the next map. Most overrides only
 * pass through to MapEventManager.
 */
using _Core;
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;

namespace _Game
{
    public class DwMapEventManagerCh11Map1 : MapEventManager
    {
        /// <summary>
        /// Chooses the track MusicName returns. While false, the ambient track plays.
        /// </summary>
        bool playCombatMusic = false;



        public DwMapEventManagerCh11Map1(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            missionTextTitle = "Find out what's going on";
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
        /// Left empty and never calls base, so no base door handling runs on this map.
        /// </summary>
        public override void OnOpenDoor(Entity entity)
        {
        }

        /// <summary>
        /// Left empty and never calls base, so no base conversation handling runs on this map.
        /// </summary>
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
                return "ZodiacBridemex_Combat";
            }

            return "ZodiacBridemex_Ambient";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public void OnUseComputer1(object sender, System.EventArgs args)
        {
            // Holds one empty texture name for each page in text, so both lists have two entries.
            List<string> textures = new List<string>();
            textures.Add(string.Empty);
            textures.Add(string.Empty);

            List<string> text = new List<string>();
            text.Add("Psychiatrist case notes 1\n\nName : Dw1 Denton\nDescription : Caucasian female, aged 28 years.\nJoint American/British citizenship.\nCrime : homicide\nTrial verdict : death penalty by lethal injection");
            text.Add("Summary\n\nMs Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. A former alcoholic, Ms Denton murdered her partner as she claimed he was mistreating her son (although this was not proven in court). Her son has since been placed in the custody of his biological father.");

            mapManager.AddComputerPanel(textures, text);

        }

        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            // Takes this item from the player before the next map loads, so it is not carried
            // over.
            player.ItemCarrierComponentLookup.Remove("Ch1Map1_keycard");
            Map.mapToLoad = "Ch11Map2";
        }
    }
}

/*
 * Scripts chapter 8, map 1. The constructor sets the mission text, MusicName picks the combat or
 * the ambient track from playCombatMusic, and OnExitMapTiles queues Ch8Map2 through Map.mapToLoad.
 * Interaction, kill and update events defer to MapEventManager, while door and conversation events
 * return without calling the base.
 */
using System;
using System.Collections.Generic;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace _Game
{
    public class DwMapEventManagerCh8Map1 : MapEventManager
    {
        private bool playCombatMusic;

        public DwMapEventManagerCh8Map1(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            // update the mission text
            missionTextTitle = "Find out what's going on";
            // The inventory screen reuses the mission title text.
            missionTextInventory = missionTextTitle;
        }

        public override bool OnChangeTile(Entity entity)
        {
            // check base class first
            if (base.OnChangeTile(entity))
            {
                return true;
            }

            entity.IsPlayer();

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


        public override string MusicName()
        {
            return playCombatMusic ? "ZodiacHolloman_Combat" : "ZodiacHolloman_Ambient";
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Builds a two-page computer panel in which the two empty titles line up by index with the
        /// two descriptions: the case notes page, then the summary page.
        /// </summary>
        public void OnUseComputer1(object sender, EventArgs args)
        {
            // build some lines of text
            var titles = new List<string>();

            titles.Add(string.Empty);
            titles.Add(string.Empty);

            var description = new List<string>();
            description.Add(
                "Psychiatrist case notes 1\n\nName : Dw1 Denton\nDescription : Caucasian female, aged 28 years.\nJoint American/British citizenship.\nCrime : homicide\nTrial verdict : death penalty by lethal injection");

            description.Add(
                "Summary\n\nMs Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. A former alcoholic, Ms Denton murdered her partner as she claimed he was mistreating her son (although this was not proven in court). Her son has since been placed in the custody of his biological father.");

            mapManager.AddComputerPanel(titles, description);
        }

        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            // Only sets the name of the next map to load; this method performs no map switch
            // itself.
            Map.mapToLoad = "Ch8Map2";
        }
    }
}

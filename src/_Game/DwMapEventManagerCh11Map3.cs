/*
 * Scripts chapter 11's third map in the same way as its second map. The constructor sets the
 * mission text, and tile, interaction and kill events go to the base class. MusicName chooses
 * between a combat and an ambient track, OnUseComputer1 shows a two-page computer panel, and the
 * exit tiles point Map.mapToLoad at Ch11Map4.
 */
using System;
using Microsoft.Xna.Framework;
using _Core;
using System.Collections.Generic;

namespace _Game
{
    //------------------------------------------------------------------------------
    //-- Chapter 11, Map 3
    //------------------------------------------------------------------------------

    public class DwMapEventManagerCh11Map3 : MapEventManager
    {
        /// <summary>
        /// Left at its default of false, which makes MusicName return the ambient track.
        /// </summary>
        bool playCombatMusic;

        public DwMapEventManagerCh11Map3(Map _map, Chapter _chapter) : base(_map, _chapter)
        {
            // mission text
            missionTextTitle = "Find out what's going on";
            // The title and the inventory mission line are kept identical.
            missionTextInventory = missionTextTitle;
        }

        /// <summary>
        /// If the base reports true, that result is returned immediately and the player check below
        /// is skipped.
        /// </summary>
        public override bool OnChangeTile(Entity entity)
        {
            // when enter a tile
            if (base.OnChangeTile(entity))
                return true;
            if (entity.IsPlayer())
            {
            }
            // The empty player branch changes nothing, so a false result from the base always ends
            // as false here.
            return false;
        }

        public override void OnInteract(Entity entity)
        {
            // interact with object
            base.OnInteract(entity);
        }

        /// <summary>
        /// Overridden with an empty body that does not call the base, so door opening is ignored
        /// here.
        /// </summary>
        public override void OnOpenDoor(Entity entity)
        {
        }

        /// <summary>
        /// The base is not called, so a conversation start has no effect in this class.
        /// </summary>
        public override void OnStartConversation(Entity entity)
        {
            // interact with NPC
        }

        public override void OnKilledEntity(Entity entity)
        {
            // when enemy killed
            base.OnKilledEntity(entity);
        }

        public override string MusicName()
        {
            // Returns the combat track while the flag is set and the ambient track otherwise.
            return playCombatMusic ? ("ZodiacHolloman_Combat") : ("ZodiacHolloman_Ambient");
        }

        public override void Update(GameTime gameTime)
        {
            // per frame
            base.Update(gameTime);
        }

        /// <summary>
        /// Panels
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnUseComputer1(object sender, EventArgs args)
        {
            // Each message gets an empty subject, which keeps the two lists at the same count of
            // two.
            List<string> Subject = new List<string>();
            Subject.Add(string.Empty);
            Subject.Add(string.Empty);
            List<string> Message = new List<string>();
            // First page of the panel.
            Message.Add(@"Psychiatrist case notes 1

Name : Dw1 Denton
Description : Caucasian female, aged 28 years.
Joint American/British citizenship.
Crime : homicide
Trial verdict : death penalty by lethal injection");
            // Second page of the panel.
            Message.Add(@"Summary

Ms Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. A former alcoholic, Ms Denton murdered her partner as she claimed he was mistreating her son (although this was not proven in court). Her son has since been placed in the custody of his biological father.");
            mapManager.AddComputerPanel(Subject, Message);
        }

        /// <summary>
        /// Map exit
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void OnExitMapTiles(object sender, EventArgs args)
        {
            // Records Ch11Map4 as the map to load next; nothing is loaded in this handler.
            Map.mapToLoad = "Ch11Map4";
        }
    }
}

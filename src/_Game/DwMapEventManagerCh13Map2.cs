/*
 * Event handler for one map that sets the mission text "Find out what's going on", chooses between
 * ambient and combat music tracks, and ends the chapter on exit. Most overrides only pass the call
 * to the base manager. OnOpenDoor and OnStartConversation are empty and do not call base, so those
 * events get no handling here. OnUseComputer1 builds matching lists of page names and page texts
 * and gives them to the map manager's computer panel. Leaving through the exit tiles sets
 * Map.mapToLoad to Map.ChapterCompleted instead of naming another map.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace _Game
{
    //---------------------------------------------------------------------------
    public class DwMapEventManagerCh13Map2 : _Core.MapEventManager
    {
        /// <summary>
        /// Read only by MusicName to choose the combat track over the ambient one.
        /// </summary>
        bool playCombatMusic = false;

        //---------------------------------------------------------------------------
        public DwMapEventManagerCh13Map2( _Core.Map _map, _Core.Chapter _chapter )
            : base( _map, _chapter )
        {
            missionTextTitle = "Find out what's going on";
            // The inventory text reuses the title because this map has no bonus objectives.
            missionTextInventory = missionTextTitle;
        }

        //---------------------------------------------------------------------------
        // Handle collision events which trigger missions
        public override bool OnChangeTile( _Core.Entity entity )
        {
            // A true result from the base means the tile change was already handled, so nothing
            // more is done here.
            if( base.OnChangeTile( entity ) == true )
            {
                return true;
            }

            if( entity.IsPlayer() == true )
            {
            }
            return false;
        }

        //---------------------------------------------------------------------------
        public override void OnInteract( _Core.Entity entity )
        {
            base.OnInteract( entity );
        }


        //-------------------------------------------------------------------------
        public override void OnOpenDoor( _Core.Entity entity )
        {
        }

        //-------------------------------------------------------------------------
        // Cutscene has finished playing and conversation can begin
        public override void OnStartConversation( _Core.Entity entity )
        {
        }

        //---------------------------------------------------------------------------
        public override void OnKilledEntity( _Core.Entity entity )
        {
            base.OnKilledEntity( entity );
        }

        //---------------------------------------------------------------------------
        public override string MusicName()
        {
            // While playCombatMusic stays false the ambient track plays.
            return playCombatMusic == false ? "ZodiacHolloman_Ambient" : "ZodiacHolloman_Combat";
        }

        //-------------------------------------------------------------------------
        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );
        }

        //---------------------------------------------------------------------------
        public void OnUseComputer1( object sender, System.EventArgs args )
        {
            // The names list gets one empty entry for each text page, so both lists passed to
            // AddComputerPanel have two entries.
            List<string> websiteNames = new List<string>();
            websiteNames.Add( string.Empty );
            websiteNames.Add( string.Empty );

            List<string> websiteTexts = new List<string>();
            websiteTexts.Add( "Psychiatrist case notes 1\n\nName : Dw1 Denton\nDescription : Caucasian female, aged 28 years.\nJoint American/British citizenship.\nCrime : homicide\nTrial verdict : death penalty by lethal injection" );
            websiteTexts.Add( "Summary\n\nMs Denton is a complex personality with borderline sociopathic tendencies and anger-management issues. A former alcoholic, Ms Denton murdered her partner as she claimed he was mistreating her son (although this was not proven in court). Her son has since been placed in the custody of his biological father." );

            mapManager.AddComputerPanel( websiteNames, websiteTexts );
        }

        //-------------------------------------------------------------------------
        public override void OnExitMapTiles( object sender, System.EventArgs args )
        {
            // Uses the chapter-completed marker as the next map, so leaving this map ends the
            // chapter.
            _Core.Map.mapToLoad = _Core.Map.ChapterCompleted;
        }
    }
}

/*
 * A timed escape map. The constructor pans the camera, fills the exit and spawn tiles, resets ally
 * and enemy flags, sets up the guard and doctor as escorts, registers tile events, starts a
 * countdown panel and adds smoke at a tank turret. Update spawns zombies and escaping prisoners,
 * ticks the countdown and reports a failed objective when it runs out. Once the camera pan ends it
 * sends the guard and doctor toward the exit. The guard and doctor fields are set to null when
 * either one dies or escapes, and the null checks, removed tile events and bonus text all depend
 * on that.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;

namespace _Game
{
    //---------------------------------------------------------------------------
    public class DwMapEventManagerCh1Map4 : _Core.MapEventManager
    {
        /// <summary>
        /// Zombie spawning pauses while the Enemies manager holds this many entities or more.
        /// </summary>
        const int MaxZombiesOnScreen = 50;
        /// <summary>
        /// Evaluates to 120000 and is passed to UICountdown as its running time.
        /// </summary>
        const int countdownTime = 1*120000;

        List<Point> spawnTiles1 = new List<Point>();
        List<Point> spawnTiles2 = new List<Point>();
        List<Point> prisonerEscapeTiles = new List<Point>();

        /// <summary>
        /// Both zombie timers fire at random intervals between their two bounds.
        /// </summary>
        _Core.TimerRandom timeZombieSpawn1 = new _Core.TimerRandom( 200, 800 );
        /// <summary>
        /// Left null until OnChangeZombieSpawnPositions creates it, so the second spawn group stays
        /// idle until the player reaches that trigger row.
        /// </summary>
        _Core.TimerRandom timeZombieSpawn2;

        _Core.TimerRandom timePrisonerSpawn = new _Core.TimerRandom( 3000, 10000 );

        _Core.UICountdown countdownPanel;

        _Core.Entity zombieSpawnDoor1, zombieSpawnDoor2;
        _Core.Entity entityGuard, entityDoctor;

        const string EventNameChangeZombieSpawnPositions = "change_zombie_spawn_positions";
        const string EventNameGuardEscape = "EventNameGuardEscape";
        const string EventNameDoctorEscape = "EventNameDoctorEscape";

        /// <summary>
        /// Starts true so that the first Update after the camera pan finishes sends the survivors
        /// off once, then clears it.
        /// </summary>
        bool isCameraInterpolating = true;
        /// <summary>
        /// Tell an escape apart from a death, since both leave entityGuard or entityDoctor null.
        /// </summary>
        bool guardEscaped, doctorEscaped;
        
        //---------------------------------------------------------------------------
        public DwMapEventManagerCh1Map4( _Core.Map _map, _Core.Chapter _chapter )
            : base( _map, _chapter )
        {
            mapManager.CanAddMap = true;
            // Removes the player's map item if it is carried and hides the minimap for this level.
            if( player.ItemCarrierComponentLookup.ContainsKey( "item_map" ) == true ) { player.ItemCarrierComponentLookup.Remove( "item_map" ); }
            _Core.GameBase.ptr.MapManager.ShowMiniMap = false;

            // Pans to the top middle of the map: x is (NumTilesX / 2) tiles using integer
            // division, so 25 tiles gives tile 12, and y is one tile down.
            base.PanCameraToPosition( new Vector2( ( map.NumTilesX / 2 ) * _Core.Map.MapTileSize, _Core.Map.MapTileSize ), 5000 );
            
            // Fills the base exitTiles list from three 4x4 rectangles; the last point added is the
            // one SurvivorsHeadForSafety walks to, so the order of these calls matters.
            _Core.SpatialHelper.RectangleAsPoints( new Rectangle( 1, 3, 4, 4 ), exitTiles );
            _Core.SpatialHelper.RectangleAsPoints( new Rectangle( 13, 2, 4, 4 ), exitTiles );
            _Core.SpatialHelper.RectangleAsPoints( new Rectangle( 17, 6, 4, 4 ), exitTiles );

            spawnTiles1.Add( new Point( 2, 45 ) );
            spawnTiles1.Add( new Point( 22, 45 ) );
            spawnTiles1.Add( new Point( 5, 59 ) );
            spawnTiles1.Add( new Point( 20, 61 ) );
            spawnTiles1.Add( new Point( 2, 71 ) );
            spawnTiles1.Add( new Point( 22, 71 ) );

            spawnTiles2.Add( new Point( 8, 30 ) );
            spawnTiles2.Add( new Point( 16, 30 ) );

            // A column of four tiles at x 24; escapees that reach them are removed in
            // OnChangeTile.
            prisonerEscapeTiles.Add( new Point( 24, 5 ) );
            prisonerEscapeTiles.Add( new Point( 24, 6 ) );
            prisonerEscapeTiles.Add( new Point( 24, 7 ) );
            prisonerEscapeTiles.Add( new Point( 24, 8 ) );

            // Non-player allies are given the SetState order and have bleeding, infection and
            // infection spreading turned off.
            foreach( _Core.Entity e in _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.Allies ] )
            {
                if( e.IsPlayer() == false )
                {
                    e.AIOrder = _Core.AIOrder.SetState;
                    e.Flags.Set( _Core.EntityFlag.IsBleeding, false );
                    e.Flags.Set( _Core.EntityFlag.IsInfected, false );
                    e.Flags.Set( _Core.EntityFlag.PlayerCollisionCausesDeath, false );
                    e.Flags.Set( _Core.EntityFlag.HostileEntity, true );
                    e.Flags.Set( _Core.EntityFlag.InfectionCanSpread, false );
                    e.State.canUpdate( true );
                }
            }

            // Enemies already placed on the map are put into hibernation with the same flag reset.
            foreach( _Core.Entity e in _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.Enemies ] )
            {
                e.AIOrder = _Core.AIOrder.Hibernate;
                e.Flags.Set( _Core.EntityFlag.IsBleeding, false );
                e.Flags.Set( _Core.EntityFlag.IsInfected, false );
                e.Flags.Set( _Core.EntityFlag.PlayerCollisionCausesDeath, false );
                e.Flags.Set( _Core.EntityFlag.HostileEntity, true );
                e.Flags.Set( _Core.EntityFlag.InfectionCanSpread, false );
                e.State.canUpdate( true );
            }

            zombieSpawnDoor1 = _Core.GameBase.ptr.EntityManagerContainer.FromKey( "SecondSpawnDoor1" );
            zombieSpawnDoor2 = _Core.GameBase.ptr.EntityManagerContainer.FromKey( "SecondSpawnDoor2" );
            // The two doors rattle at random until OnChangeZombieSpawnPositions opens them.
            zombieSpawnDoor1.AddRandomVibration( 500, 3000, "door_rattle_wood" );
            zombieSpawnDoor2.AddRandomVibration( 500, 3000, "door_rattle_wood" );

            List<Point> spawnPoints = new List<Point>();
            // The trigger row is y 32 from x 9 to 15, just past the second spawn points at (8, 30)
            // and (16, 30).
            spawnPoints.Clear(); map.MapTilesFromRectangle( _Core.Temp.Point( 9, 32 ), _Core.Temp.Point( 15, 32 ), spawnPoints );
            AddEventOnEnteredTile( EventNameChangeZombieSpawnPositions, new EventHandler( OnChangeZombieSpawnPositions ), spawnPoints );


            // Doctor
            entityDoctor = _Core.GameBase.ptr.EntityManagerContainer.FromKey( "DoctorMap3" );
            entityDoctor.AIOrder = _Core.AIOrder.IdlePatrol;
            entityDoctor.Flags.Set( _Core.EntityFlag.IsBleeding, false );
            entityDoctor.Flags.Set( _Core.EntityFlag.IsInfected, false );
            entityDoctor.Flags.Set( _Core.EntityFlag.CanBeInfected, false );
            entityDoctor.Flags.Set( _Core.EntityFlag.HostileEntity, true );
            entityDoctor.Flags.Set( _Core.EntityFlag.InfectionCanSpread, false );
            portraitManager.Add( entityDoctor );

            // Guard
            entityGuard = _Core.GameBase.ptr.EntityManagerContainer.FromKey( "GuardMap3" );
            entityGuard.AIOrder = _Core.AIOrder.IdlePatrol;
            entityGuard.Flags.Set( _Core.EntityFlag.IsBleeding, false );
            entityGuard.Flags.Set( _Core.EntityFlag.IsInfected, false );
            entityGuard.Flags.Set( _Core.EntityFlag.CanBeInfected, false );
            entityGuard.Flags.Set( _Core.EntityFlag.HostileEntity, true );
            entityGuard.Flags.Set( _Core.EntityFlag.InfectionCanSpread, false );
            portraitManager.Add( entityGuard );

            // These tile events watch only the named entity, and OnKilledEntity removes them when
            // that entity dies.
            AddEventOnEnteredTile( EventNameGuardEscape, entityGuard, new EventHandler( OnGuardHasEscaped ), exitTiles );
            AddEventOnEnteredTile( EventNameDoctorEscape, entityDoctor, new EventHandler( OnDoctorHasEscaped ), exitTiles );

            // Countdown panel
            countdownPanel = new _Core.UICountdown( "ui_panel_countdown", new Vector2( _Core.Resolution.SafeAreaXOffset, _Core.Resolution.SafeAreaYOffset + 90 ), countdownTime );

            _Core.Entity entityTankTurret = _Core.GameBase.ptr.EntityManagerContainer.FromKey( "prop_tank_turret" );
            // The smoke point is a (192, 117) offset from the sprite's top-left corner. The offset
            // and the origin are both rotated by the turret's rotation plus its draw offset, so
            // the point follows the sprite when the turret is turned.
            Vector2 smokePosition = entityTankTurret.Position + _Core.SpatialHelper.Rotated( _Core.Temp.Vector2( 192, 117 ), Vector2.Zero, entityTankTurret.Rotation + entityTankTurret.DrawRotationOffset ) - _Core.SpatialHelper.Rotated( entityTankTurret.Origin, Vector2.Zero, entityTankTurret.Rotation + entityTankTurret.DrawRotationOffset );
            map.particleEmitterManager.Add( new EventHandler( _Core.EntityFactory.CreateSmokeParticle ), new _Core.SmokeParticleEventArgs( smokePosition, 500, 6000, 1f, 6f ), 25, 100, -1 );

            missionTextTitle = "Escape before the airstrike";

            // Called after the title is set, because the inventory text is built from it.
            UpdateMissionTextInventory();
        }
        
        //---------------------------------------------------------------------------
        // Updated the inventory description whenever bonus objectives are changed
        void UpdateMissionTextInventory()
        {
            // Rebuilds the whole string each time, so calling it again does not repeat the bonus
            // lines.
            missionTextInventory = missionTextTitle;
            missionTextInventory += "\nBonus : Guard survives ";
            // Marked failed only when the guard is gone and did not escape, that is, when it was
            // killed.
            if( entityGuard == null && guardEscaped == false ) { missionTextInventory += "(FAILED)"; }
            missionTextInventory += "\nBonus : Doctor survives ";
            if( entityDoctor == null && doctorEscaped == false ) { missionTextInventory += "(FAILED)"; }
        }

        //---------------------------------------------------------------------------
        // Handle collision events which trigger missions
        public override bool OnChangeTile( _Core.Entity entity )
        {
            // Prisoners named "escapee" that reach the escape column fade out, and true is
            // returned so the base never sees that tile change.
            if( prisonerEscapeTiles.Contains( entity.PositionTile ) == true && entity.Name == "escapee" )
            {
                entity.FadeAndDie();
                return true;
            }
            return base.OnChangeTile( entity );
        }

        //-------------------------------------------------------------------------
        public override void OnOpenDoor( _Core.Entity entity )
        {
        }

        //-------------------------------------------------------------------------
        void SurvivorsHeadForSafety()
        {
            _Core.GameBase.ptr.AudioManager.PlayVoice( "vo_player_Dw1_escaping" );

            // Both survivors head for the last tile in exitTiles; the null checks skip anyone
            // already dead or escaped.
            Vector2 exitTargetPosition = map.MapToWorld( exitTiles[ exitTiles.Count - 1 ] );
            if( null != entityGuard ) { entityGuard.PositionToMoveTo = exitTargetPosition; }

            if( null != entityDoctor ) { entityDoctor.PositionToMoveTo = exitTargetPosition; }
        }

        //-------------------------------------------------------------------------
        // Cutscene has finished playing and conversation can begin
        public override void OnStartConversation( _Core.Entity entity )
        {
            base.OnStartConversation( entity );
        }

        //-------------------------------------------------------------------------
        public override void OnKilledEntity( _Core.Entity entity )
        {
            // The reference is cleared first so that UpdateMissionTextInventory marks the bonus
            // FAILED. The tile event is removed so that OnDoctorHasEscaped, which dereferences the
            // field, cannot run for a dead doctor.
            if( entityDoctor == entity )
            {
                entityDoctor = null;

                RemoveEventOnEnteredTile( EventNameDoctorEscape );
                UpdateMissionTextInventory();
            }
            else if( entityGuard == entity )
            {
                entityGuard = null;

                RemoveEventOnEnteredTile( EventNameGuardEscape );
                UpdateMissionTextInventory();
            }

            // The base handling runs after the bonus bookkeeping for every death.
            base.OnKilledEntity( entity );
        }

        //---------------------------------------------------------------------------
        public override string MusicName()
        {
            return "ZodiacCore_Combat";
        }

        //-------------------------------------------------------------------------
        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );

            // Update the timer & create zombies
            if( timeZombieSpawn1.Update( gameTime ) == true && _Core.GameBase.ptr.CanSpawnEntity() == true && _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.Enemies ].Count < MaxZombiesOnScreen )
            {
                // The 6 is passed through to CreateZombie as given.
                _Core.EntityFactory.CreateZombie( spawnTiles1, 6 );
            }
            if( null != timeZombieSpawn2 && timeZombieSpawn2.Update( gameTime ) == true && _Core.GameBase.ptr.CanSpawnEntity() == true && _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.Enemies ].Count < MaxZombiesOnScreen )
            {
                _Core.EntityFactory.CreateZombie( spawnTiles2, 6 );
            }

            // Prisoners share the zombie spawn tiles and are given the escape column as their
            // target; no on-screen cap applies to them.
            if( timePrisonerSpawn.Update( gameTime ) == true && _Core.GameBase.ptr.CanSpawnEntity() == true )
            {
                _Core.EntityFactory.CreatePrisoner( spawnTiles1, prisonerEscapeTiles );
            }
            
            // Timers
            if( null != countdownPanel )
            {
                countdownPanel.Update( gameTime );
                // On expiry the objective fails and the airstrike sound plays. CloseCountdownPanel
                // sets countdownPanel to null, so this block runs only once.
                if( countdownPanel.Finished() == true )
                {
                    _Core.GameBase.ptr.MapManager.OnFailedObjective( "Airstrike!", Vector2.Zero );
                    _Core.GameBase.ptr.AudioManager.PlaySound( "airstrike" );
                    CloseCountdownPanel( 250 );
                }
            }

            // Waits for the constructor's camera pan to end before the survivors start moving.
            if( isCameraInterpolating == true && mapManager.IsCameraInterpolating() == false )
            {
                isCameraInterpolating = false;
                SurvivorsHeadForSafety();
            }
        }

        //---------------------------------------------------------------------------
        void CloseCountdownPanel( int fadeTime )
        {
            // The null guard lets both the countdown expiry and the map exit call this without
            // closing the panel twice.
            if( null != countdownPanel )
            {
                countdownPanel.Close( fadeTime );
                countdownPanel = null;
            }
        }

        //---------------------------------------------------------------------------
        public void OnChangeZombieSpawnPositions( object sender, EventArgs args )
        {
            // Opens the rattling doors and starts the second, faster spawn group. spawnTiles1 is
            // cut back to (2, 45) and (22, 45), which also moves prisoner spawns to those two
            // tiles.
            map.OpenDoor( zombieSpawnDoor1 );
            map.OpenDoor( zombieSpawnDoor2 );
            timeZombieSpawn2 = new _Core.TimerRandom( 250, 1000 );

            spawnTiles1.Clear();
            spawnTiles1.Add( new Point( 2, 45 ) );
            spawnTiles1.Add( new Point( 22, 45 ) );
        }

        //---------------------------------------------------------------------------
        public void OnGuardHasEscaped( object sender, EventArgs args )
        {
            // Runs only while the guard's tile event is registered, which OnKilledEntity removes
            // on death, so entityGuard is set here.
            entityGuard.FadeAndDie();
            entityGuard = null;
            guardEscaped = true;

        }

        //---------------------------------------------------------------------------
        public void OnDoctorHasEscaped( object sender, EventArgs args )
        {
            // Same as the guard case: the doctor is removed from play and counted as escaped, not
            // failed.
            entityDoctor.FadeAndDie();
            entityDoctor = null;
            doctorEscaped = true;
        }

        //---------------------------------------------------------------------------
        public override void OnExitMapTiles( object sender, EventArgs args )
        {
            // The countdown is closed with no fade so that it cannot expire during the exit.
            _Core.GameBase.ptr.AudioManager.PlaySound( "car_start" );
            CloseCountdownPanel( 0 );

            OnExitMap();
        }

        

        //---------------------------------------------------------------------------
        public override void OnExitMap()
        {
            // Reaching the exit ends the chapter instead of loading another map.
            _Core.Map.mapToLoad = _Core.Map.ChapterCompleted;
        }
    }
}

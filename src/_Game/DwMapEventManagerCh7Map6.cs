/*
 * An escort map that the player must escape while keeping the son alive; the son's death reports a
 * failed objective. Zombies spawn near x 43 to 45 on row 27, at most 10 at once, and any enemy
 * without a target is given the player. The first time the player moves west of x 45, the other
 * allies run to random exit tiles, the lecture theatre door opens, and a faster spawn point at (2,
 * 2) is added with a cap of 50. The player reaching an exit tile loads "Ch7Map7", while allies
 * that reach one fade out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace _Game
{
    //---------------------------------------------------------------------------
    public class DwMapEventManagerCh7Map6 : _Core.MapEventManager
    {
        List<Point> spawnTiles = new List<Point>();

        _Core.Entity entityDoorTeachingBlock;
        _Core.Entity entitySon;
        bool survivorsRetreating = false;
        /// <summary>
        /// Used both as the x of the third spawn tile and as the line the player must cross to
        /// start the retreat.
        /// </summary>
        const int survivorsRetreatTilePositionX = 45;

        _Core.TimerRandom timeZombieSpawn = new _Core.TimerRandom( 1000, 4000 );
        /// <summary>
        /// Raised from 10 to 50 when the retreat starts.
        /// </summary>
        int maxZombiesOnScreen = 10;

        //---------------------------------------------------------------------------
        public DwMapEventManagerCh7Map6( _Core.Map _map, _Core.Chapter _chapter )
            : base( _map, _chapter )
        {
            missionTextTitle = "Escape to the sports fields, your son must survive";
            missionTextInventory = missionTextTitle;

            // Three exit tiles in a column at x 1, rows 20 to 22; exits are handled in
            // OnChangeTile, and OnExitMapTiles is left empty.
            exitTiles.Add( _Core.Temp.Point( 1, 20 ) );
            exitTiles.Add( _Core.Temp.Point( 1, 21 ) );
            exitTiles.Add( _Core.Temp.Point( 1, 22 ) );

            spawnTiles.Add( new Point( 43, 27 ) );
            spawnTiles.Add( new Point( 44, 27 ) );
            spawnTiles.Add( new Point( survivorsRetreatTilePositionX, 27 ) );

            entityDoorTeachingBlock = _Core.GameBase.ptr.EntityManagerContainer.FromKey( "entityDoorTeachingBlock" );
            entityDoorTeachingBlock.Flags.Set( _Core.EntityFlag.IsLocked, false );
            entityDoorTeachingBlock.Description = "LECTURE THEATRES";

            _Core.Entity doorStudentBlock = _Core.GameBase.ptr.EntityManagerContainer.FromKey( "entityDoorStudentAccommodationBlock" );
            doorStudentBlock.Flags.Set( _Core.EntityFlag.IsLocked, false );
            doorStudentBlock.Description = "STUDENT ACCOMMODATION";

            // The son is kept idle until other code gives it a new order and is added to the
            // portrait manager.
            entitySon = InitSon(); entitySon.AIOrder = _Core.AIOrder.Idle;
            portraitManager.Add( entitySon );
        }

        //---------------------------------------------------------------------------
        // Handle collision events which trigger missions
        public override bool OnChangeTile( _Core.Entity entity )
        {
            // Exit tiles are checked first, so an entity standing on one cannot also start the
            // retreat on that move.
            if( exitTiles.Contains( entity.PositionTile ) == true )
            {
                if( entity.IsPlayer() == true )
                {
                    OnExitMap();
                }
                else if( entity.IsAlly() == true )
                {
                    entity.FadeAndDie();
                }
            }
            else if( survivorsRetreating == false && entity.IsPlayer() == true && entity.PositionTile.X < survivorsRetreatTilePositionX )
            {
                survivorsRetreating = true;
                foreach( _Core.Entity e in _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.Allies ] )
                {
                    if( e.IsPlayer() == false && entitySon != e )
                    {
                        e.AIOrder = _Core.AIOrder.MoveToPosition;
                        e.Flags.Set( _Core.EntityFlag.HostileEntity, true );
                        // Each retreating ally gets an exit tile picked at random by
                        // Rand.GetInt(exitTiles.Count), so the allies spread across the three exit
                        // tiles.
                        e.PositionToMoveTo = map.MapToWorld( exitTiles[ _Core.GameBase.ptr.Rand.GetInt( exitTiles.Count ) ] );
                    }
                }
                map.OpenDoor( entityDoorTeachingBlock );

                spawnTiles.Add( new Point( 2, 2 ) );
                // Shortens the spawn interval to between 500 and 1000 for the rest of the map.
                timeZombieSpawn.Set( 500, 1000 );
                maxZombiesOnScreen = 50;
            }
            return base.OnChangeTile( entity );
        }

        //---------------------------------------------------------------------------
        public override void OnKilledEntity( _Core.Entity entity )
        {
            // The objective fails whatever killed the son, and base handling still runs
            // afterwards.
            if( entitySon == entity ) { _Core.GameBase.ptr.MapManager.OnFailedObjective( "Your son has died!" ); }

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
            // Check that enemies have a target
            foreach( _Core.Entity e in _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.Enemies ] )
            {
                // Enemies without a target are pointed at the player every frame, before spawning,
                // so new zombies get one on the next Update.
                if( e.Target == null ) { e.Target = player; }
            }

            // Update the timer & create zombies
            if( timeZombieSpawn != null && timeZombieSpawn.Update( gameTime ) == true && _Core.GameBase.ptr.CanSpawnEntity() == true && _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.Enemies ].Count < maxZombiesOnScreen )
            {
                // Each spawn uses the current spawnTiles list, which gains (2, 2) once the retreat
                // starts.
                _Core.EntityFactory.CreateZombie( spawnTiles, 5 );
            }

            // The base update runs after the targeting and spawning here.
            base.Update( gameTime );
        }

        //---------------------------------------------------------------------------
        public override void OnExitMapTiles( object sender, System.EventArgs args )
        {
        }

        //---------------------------------------------------------------------------
        public override void OnExitMap()
        {
            // Called from OnChangeTile when the player steps on an exit tile, and sets the next
            // map by name.
            _Core.Map.mapToLoad = "Ch7Map7";
        }
    }
}

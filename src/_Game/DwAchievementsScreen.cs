/*
 * A popup screen that lists every achievement from the achievement manager as a sprite in a grid
 * of eight per row. A header counts how many are unlocked, and a text entity describes the
 * selected achievement. The constructor must call InitAchievements before it builds the header and
 * before ChangeSelectedAchievement(0), because both read entityAchievements. Repeatable
 * directional input moves the selection, which scales the chosen sprite up and rebuilds the
 * description. All entities live in the shared UI entity manager, which this screen updates and
 * draws, and the screen keeps its own lists so that OnBack can fade them all out.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace _Game
{
    class DwAchievementsScreen : _Core.GameScreen
    {
        /// <summary>
        /// Taken from the sprite sheet database under "ui" but not read again in this class.
        /// </summary>
        _Core.SpriteSheet spriteSheet;
        /// <summary>
        /// Holds the EXIT button and the header text, so that OnBack can fade them out with the
        /// rest.
        /// </summary>
        List<_Core.Entity> entities = new List<_Core.Entity>();
        /// <summary>
        /// The one description text currently shown; CreateEntityAchievementDescription fades out
        /// the old one before it replaces this reference.
        /// </summary>
        _Core.Entity entityAchievementDescription;
        /// <summary>
        /// One sprite per achievement, added in manager order, so an index here is the same index
        /// passed to AchievementManager.GetFromIndex.
        /// </summary>
        List<_Core.Entity> entityAchievements = new List<_Core.Entity>();
        /// <summary>
        /// -1 means nothing is selected yet, so the first ChangeSelectedAchievement call has no
        /// previous sprite to shrink back.
        /// </summary>
        int selectedAchievementIndex = -1; //Index to Abilities List
        const int numAchievementsPerRow = 8;
        /// <summary>
        /// Set to inputDelayMax on each selection change and counted down by Update, so a held
        /// direction steps through the grid at a limited rate instead of once per frame.
        /// </summary>
        int inputDelay;
        const int inputDelayMax = 200;

        public DwAchievementsScreen()
        {
            // The result of the Get call is cast with 'as', so a database entry of another type
            // would give null here.
            spriteSheet = ( _Core.GameBase.ptr.Database.Get( _Core.SpriteSheetDB.key ) as _Core.SpriteSheetDB ).Get( "ui" );

            // Setup buttons
            int centreScreenX = _Core.Resolution.WidthHalf;
            _Core.Entity entity;
            string text = "EXIT";
            _Core.FontType font = _Core.FontType.BitStreamVerySmall;
            Buttons button = Buttons.B;
            // The button row sits 50 pixels above the bottom of the safe area.
            float buttonY = _Core.Resolution.Height - _Core.Resolution.SafeAreaYOffset - 50;

            // Back
            entity = _Core.EntityFactory.CreateUIButton( "", _Core.GameBase.ptr.ButtonToTextureName( button ), _Core.Temp.Vector2( centreScreenX - 150, buttonY ), text, button, Keys.Escape, OnBack, false, font, Vector2.Zero, _Core.GameBase.ptr.InputState.ActivePlayerIndex(), _Core.UIHelper.GetTextSize( text, font, button ) ); entities.Add( entity );
            // The entity is also kept in entities so that OnBack can fade it out, since the UI
            // manager holds it separately.
            entity.FadeInFromLeft();
            _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.UI ].Add( entity );


            // Total Awardments
            int totalAwardmentsAcquired = InitAchievements();
            // The header shows unlocked count over total, for example "Awardments (3 / 12)"; it
            // must come after InitAchievements, which fills entityAchievements.
            entity = _Core.EntityFactory.CreateText( "", _Core.FontType.HUDMedium, new Vector2( _Core.Resolution.WidthHalf, _Core.Resolution.SafeAreaYOffset + 40 ), "Awardments (" + totalAwardmentsAcquired + " / " + entityAchievements.Count + ")", Color.White, Vector2.Zero, _Core.TextProperties.Shadow ); entities.Add( entity );
            entity.FadeInFromLeft();
            _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.UI ].Add( entity );

            // Indexes entityAchievements[0], so the screen relies on the manager holding at least
            // one achievement.
            ChangeSelectedAchievement( 0 );
        }

        /// <summary>
        /// Rebuilds the description entity for selectedAchievementIndex rather than editing its
        /// text, which gives each change its own fade-out and fade-in.
        /// </summary>
        void CreateEntityAchievementDescription()
        {
            if( entityAchievementDescription != null )
            {
                entityAchievementDescription.FadeOutAndDieToRight();
            }

            _Core.Achievement achievement = _Core.GameBase.ptr.AchievementManager.GetFromIndex( selectedAchievementIndex );

            string descriptionText;
            // Revealed controls whether the name is shown; Locked, used in InitAchievements,
            // controls the icon and the acquired count.
            bool isRevealed = achievement.Revealed;
            if( isRevealed )
            {
                // Progress is shown as done over total: with ProgressRemainingStart 10 and
                // ProgressRemaining 3 the line ends in " (7/10)".
                descriptionText = achievement.Name + "\n" + achievement.Description + ( achievement.DisplayProgressRemaining() ? " (" + ( achievement.ProgressRemainingStart - achievement.ProgressRemaining ) + "/" + achievement.ProgressRemainingStart + ")" : "" );
            }
            else
            {
                descriptionText = "LOCKED";
            }

            entityAchievementDescription = _Core.EntityFactory.CreateText( "", _Core.FontType.BitStreamVerySmall, _Core.Temp.Vector2( _Core.Resolution.SafeAreaXOffset + 100, 500 ), descriptionText, Color.White, Vector2.Zero, _Core.TextProperties.ShadowLeftAligned );
            entityAchievementDescription.FadeInFromLeft();
            _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.UI ].Add( entityAchievementDescription );
        }

        /// <summary>
        /// Creates one sprite per achievement, adds each to the UI manager and returns how many are
        /// unlocked for the header.
        /// </summary>
        int InitAchievements()
        {
            var totalAwardments = 0;
            for( var i = 0; i < _Core.GameBase.ptr.AchievementManager.Size(); i++ )
            {
                _Core.Achievement achievement = _Core.GameBase.ptr.AchievementManager.GetFromIndex( i );

                bool isLocked = achievement.Locked;
                bool isRevealed = achievement.Revealed;
                if( isLocked == false )
                {
                    ++totalAwardments;
                }

                // The column is Count minus (Count / 8 * 8), which is Count % 8, and the row is
                // Count / 8. The ninth sprite (Count 8) lands at (200, 305), and the tenth (Count
                // 9) at (325, 305). Locked entries show the "achievement_unrevealed" texture.
                _Core.Entity e = _Core.EntityFactory.CreateSpriteCentreOrigin( "achievement", ( isLocked == false ? achievement.TextureName : "achievement_unrevealed" ), _Core.Temp.Vector2( 200 + ( 125 * ( entityAchievements.Count - ( entityAchievements.Count / numAchievementsPerRow * numAchievementsPerRow ) ) ), 190 + ( 115 * ( entityAchievements.Count / numAchievementsPerRow ) ) ) );
                if( isRevealed == false )
                {
                    // Unrevealed entries are drawn at half opacity whether or not they are locked.
                    e.Alpha = 0.5f;
                }
                e.FadeInFromLeft();
                entityAchievements.Add( e );
                _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.UI ].Add( e );
            }

            return totalAwardments;
        }

        /// <summary>
        /// Shrinks the old selection back to scale 1, grows the new one to 1.6 over 250, rebuilds
        /// the description and restarts the input delay; callers check the bounds first.
        /// </summary>
        void ChangeSelectedAchievement( int newSelectionIndex )
        {
            if( -1 != selectedAchievementIndex )
            {
                entityAchievements[ selectedAchievementIndex ].ScaleTo( 250, 1f );
            }
            selectedAchievementIndex = newSelectionIndex;

            // Scale up the currently selected ability
            entityAchievements[ selectedAchievementIndex ].ScaleTo( 250, 1.6f );

            // Update the description
            CreateEntityAchievementDescription();

            // HandleInput ignores directions until Update has counted this down to zero or below.
            inputDelay = inputDelayMax;
        }

        //-------------------------------------------------------------------------
        // Update
        public override void Update( GameTime gameTime )
        {
            base.Update( gameTime );

            // The screen updates the shared UI manager itself, which drives the fades and scales
            // started here.
            _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.UI ].Update( gameTime );

            // Input delay
            if( inputDelay > 0 )
            {
                // Milliseconds is only the millisecond part of the elapsed time, which matches the
                // total while frames are shorter than a second.
                inputDelay -= gameTime.ElapsedGameTime.Milliseconds;
            }
        }

        //-------------------------------------------------------------------------
        // Draw
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);

            _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.UI ].Draw( spriteBatch );
        }

        //-------------------------------------------------------------------------
        public void OnBack( object sender, System.EventArgs args )
        {
            // Flags the screen for removal while the entities play their fade-out.
            deleteMe = true;
            foreach( _Core.Entity e in entities )
            {
                e.FadeOutAndDieToRight();
            }
            foreach( _Core.Entity e in entityAchievements )
            {
                e.FadeOutAndDieToRight();
            }
            // Relies on the description having been created, which the constructor ensures through
            // ChangeSelectedAchievement(0).
            entityAchievementDescription.FadeOutAndDieToRight();
        }

        //-------------------------------------------------------------------------
        // Handle input
        public override bool HandleInput( _Core.InputState input )
        {
            if( base.HandleInput( input ) )
            {
                return true;
            }

            // The UI manager sees input before the grid, so input handled by an entity there (such
            // as the EXIT button) stops selection movement.
            if( _Core.GameBase.ptr.EntityManagerContainer[ _Core.EntityManagerIndex.UI ].HandleInput(input) == true )
            {
                return true;
            }

            // Input delay
            if( inputDelay <= 0 )
            {
                // Controller input
                if( input.IsRepeatableLeft() )
                {
                    // Left and right step by one index, so moving left from the start of a row
                    // wraps to the end of the row above; the first and last index stop movement.
                    if( selectedAchievementIndex - 1 >= 0 )
                    {
                        ChangeSelectedAchievement( selectedAchievementIndex - 1 );
                    }
                }
                else if( input.IsRepeatableRight() )
                {
                    if( selectedAchievementIndex + 1 < entityAchievements.Count )
                    {
                        ChangeSelectedAchievement( selectedAchievementIndex + 1 );
                    }
                }
                else if( input.IsRepeatableUp() )
                {
                    // Up and down move a whole row of eight and are ignored if the target would
                    // fall outside the list, for example Down from index 6 with 10 entries.
                    if( selectedAchievementIndex - numAchievementsPerRow >= 0 )
                    {
                        ChangeSelectedAchievement( selectedAchievementIndex - numAchievementsPerRow );
                    }
                }
                else if( input.IsRepeatableDown() )
                {
                    if( selectedAchievementIndex + numAchievementsPerRow < entityAchievements.Count )
                    {
                        ChangeSelectedAchievement( selectedAchievementIndex + numAchievementsPerRow );
                    }
                }
            }

            // Only one direction is applied per call because of the else-if chain, and the input
            // is never reported as consumed.
            return false;
        }

        public override void OnExit()
        {
            base.OnExit();
        }


        //-------------------------------------------------------------------------
        public override bool IsPopup()
        {
            // Returning true marks this screen as a popup.
            return true;
        }

        //-------------------------------------------------------------------------
        public override _Core.ScreenType Type()
        {
            return _Core.ScreenType.Awardments;
        }
    }
}

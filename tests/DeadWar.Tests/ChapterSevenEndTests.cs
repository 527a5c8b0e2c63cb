/*
 * Plays the last three maps of chapter seven through the shared GameFixture, checking missions,
 * doors, inventory and the map reached. Each test starts its map directly with StartMap. Two
 * helpers carry the fights. KillAll shoots each zombie that is alive and updating, topping up ammo
 * before every shot, then places the player back on a given tile. FightUntil repeats that once per
 * frame until a condition holds or a frame limit runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    /// <summary>
    /// The last three maps of chapter 7: the student accommodation, the run across the campus and the helicopter.
    /// </summary>
    [Collection("Game")]
    public class ChapterSevenEndTests
    {
        GameFixture fixture;

        public ChapterSevenEndTests(GameFixture _fixture)
        {
            fixture = _fixture;
        }

        MapManager Map { get { return fixture.Map; } }
        /// <summary>
        /// Read through Map on every use, so it refers to the event manager of whichever map is
        /// loaded at that moment.
        /// </summary>
        MapEventManager Script { get { return Map.CurrentMap.MapEventManager; } }
        /// <summary>
        /// Entity managers by raw index: these tests read zombies from manager 6, and named
        /// survivors and guards from manager 7.
        /// </summary>
        EntityManager List(int i) { return GameBase.ptr.EntityManagerContainer[i]; }
        List<Entity> Named(int list, string name) { return List(list).Where(e => e.Name == name).ToList(); }
        bool Has(string item) { return Map.Player.ItemCarrierComponentLookup.ContainsKey(item); }

        void Stand(int x, int y) { fixture.MoveTo(x, y); }
        void At(int x, int y) { Stand(x, y); fixture.Press(Keys.Enter); }

        /// shoots every zombie standing, then goes back to stand on (x, y)
        void KillAll(int x, int y)
        {
            // ToList copies the matches first, so shooting cannot change the sequence being
            // walked. Zombies that are alive but not yet updating are left alone.
            foreach (Entity z in List(6).Where(z => z.IsAlive() && z.State.CanUpdate).ToList())
            {
                // Twenty rounds go in before each shot so a long fight never runs the weapon dry.
                Map.Player.WeaponsComponentLookup.AddAmmo(20);
                fixture.Shoot(z);
            }
            // MapToWorld turns the tile into a world position, so the player is set down on (x, y)
            // directly rather than walked there.
            Map.Player.Position = Map.CurrentMap.MapToWorld(new Point(x, y));
        }

        /// runs frames from (x, y), killing every zombie that shows up, until done
        void FightUntil(Func<bool> done, int x, int y, int maxFrames)
        {
            // done is checked before each frame, so nothing runs if it already holds. After
            // maxFrames frames the assertion fails and reports the mission. The assertion calls
            // done once more, which matters for predicates with side effects.
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                KillAll(x, y);
                fixture.Frames(1);
            }
            Assert.True(done(), "not done; mission: " + fixture.Mission());
        }

        [Fact]
        public void Ch7Map5FindTheSonBeforeTheHelicopterGoes()
        {
            fixture.StartMap("Ch7Map5");
            Assert.Equal("Find your son", fixture.Mission());
            Entity northWing = fixture.Key("entityDoorNorthWing");
            Entity exit = fixture.Key("entityDoorExit");
            Entity husband = fixture.Key("entityHusband");
            Entity son = fixture.Key("entitySon");
            At(15, 14);                                               // the north wing is locked
            Assert.True(northWing.IsDoorClosed());
            At(50, 3);                                                // a vaccine in the north-east rooms
            Assert.True(Has("item_vaccine"));
            fixture.Talk(husband);
            Assert.True(Has("KeyToNorthWing"));
            Assert.True(husband.AwarenessComponentLookup.IsInfected);
            fixture.Press(Keys.V);                                    // cure him: he leaves by the way in
            Assert.False(husband.AwarenessComponentLookup.IsInfected);
            // The cured husband walks out and is deleted; up to 2000 frames are allowed.
            fixture.WaitFor(() => husband.State.IsDeleted, 2000);
            At(53, 23);                                               // the exit stays shut until Joseph is found
            Assert.True(exit.IsDoorClosed());
            At(15, 14);
            Assert.False(northWing.IsDoorClosed());
            Assert.False(Has("KeyToNorthWing"));
            fixture.Touch(son);
            fixture.Press(Keys.Enter);
            Assert.Equal("Mom... Mom is that you? Where's dad?", Map.Conversation.CurrentLine.Text);
            while (Map.Conversation.IsRunning) fixture.Press(Keys.Enter);
            Assert.StartsWith("I'd saved Joseph's father", Map.Panels[0].Pages[0]);
            fixture.PressAThrough();
            Assert.Equal("Exit the building", fixture.Mission());
            // Finding the son brings in exactly five live zombies, all shot before leaving.
            Assert.Equal(5, List(6).Count(z => z.IsAlive()));
            KillAll(5, 10);
            Stand(20, 16); Stand(45, 19); Stand(50, 24);
            // After three waypoints the test waits until the son is within three tiles, that is 3
            // × MapTileSize in world units.
            fixture.WaitFor(() => Vector2.Distance(son.Position, Map.Player.Position) < 3 * _Core.Map.MapTileSize, 1500);  // he follows
            Assert.True(son.IsAlive());
            At(53, 24);
            fixture.Frames(3);
            Assert.Equal("Ch7Map6", Map.CurrentMap.Name);
        }

        [Fact]
        public void Ch7Map6EscapeToTheSportsFields()
        {
            fixture.StartMap("Ch7Map6");
            Assert.Equal("Escape to the sports fields, your son must survive", fixture.Mission());
            Entity son = fixture.Key("entitySon");
            Entity teachingBlock = fixture.Key("entityDoorTeachingBlock");
            List<Entity> survivors = Named(7, "entitySurvivor");
            Assert.Equal(3, survivors.Count);
            At(45, 13);                                               // the way back in is shut
            Assert.True(fixture.Key("entityDoorStudentAccommodationBlock").IsDoorClosed());
            int frames = 0;
            // The predicate counts its own calls. frames++ >= 300 compares before incrementing, so
            // calls 1 to 300 return false and call 301 returns true. That gives 300 fought frames,
            // under the cap of 400, and the assertion's extra call also holds.
            FightUntil(() => frames++ >= 300, 45, 13, 400);                 // the dead come up from the south meanwhile
            Assert.True(teachingBlock.IsDoorClosed());
            // Stepping to (44,12) opens the teaching block and sends every survivor off to a
            // position.
            Stand(44, 12);                                            // off across the campus: everyone runs
            Assert.False(teachingBlock.IsDoorClosed());
            Assert.All(survivors, s => Assert.Equal(AIOrder.MoveToPosition, s.AIOrder));
            // Fights from (30,12) until all three survivors have left the map, for at most 3000
            // frames.
            FightUntil(() => survivors.All(s => s.State.IsDeleted), 30, 12, 3000);
            Assert.True(son.IsAlive());
            KillAll(2, 21);
            Stand(1, 21);
            fixture.Frames(3);
            Assert.Equal("Ch7Map7", Map.CurrentMap.Name);
        }

        [Fact]
        public void Ch7Map7TheEndingReturnsToTheMainMenu()
        {
            fixture.StartMap("Ch7Map7");
            Assert.Equal("Get to the chopper!", fixture.Mission());
            Entity son = fixture.Key("entitySon");
            List<Entity> survivors = Named(7, "entitySurvivor");
            Stand(101, 19);                                           // over the line: the dead come after us
            // Crossing onto (101,19) starts the attack; up to 300 frames are allowed for the first
            // zombie to appear.
            fixture.WaitFor(() => List(6).Count > 0, 300);
            // Done when the son stands on one of the script's exit tiles and every survivor is
            // gone.
            FightUntil(() => Script.ExitTiles.Contains(son.PositionTile) && survivors.All(s => s.State.IsDeleted), 60, 12, 1500);
            Assert.Equal(2, Named(7, "soldier_guard").Count);
            KillAll(12, 18);
            Stand(11, 18);                                            // on board
            // Reaching (11,18) starts a cutscene whose button does not exist yet and must appear
            // within 1800 frames. The map stays in Playing meanwhile, and Enter on the button
            // returns to the main menu.
            Assert.True(Script.runningCutscene);
            Assert.Null(Script.entityCutsceneButton);
            fixture.WaitFor(() => Script.entityCutsceneButton != null, 1800);
            Assert.Equal("Ok", Script.entityCutsceneButton.GetText());
            Assert.Equal(MapManager.State.Playing, Map.state);
            fixture.Press(Keys.Enter);
            fixture.Frames(2);
            Assert.Equal(ScreenType.MainMenu, fixture.Game.ActiveScreen().Type());
        }
    }
}

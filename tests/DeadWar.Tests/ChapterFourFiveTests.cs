/*
 * Plays chapters 4 and 5 from start to finish through the shared GameFixture, which moves the
 * player, presses keys, runs frames and shoots. Small helpers wrap its calls. At walks to a tile
 * and presses Enter, and TalkAt also checks that a conversation started and presses through it.
 * FightUntil runs frames while shooting every live entity in list 6 until a condition holds. Each
 * test walks the maps in order, asserting mission text, door states, item counts and the loaded
 * map's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Core;
using _Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    /// <summary>
    /// Belongs to the collection named Game, so these tests share one GameFixture, and xUnit does
    /// not run them in parallel with other tests in that collection.
    /// </summary>
    [Collection("Game")]
    public class ChapterFourFiveTests
    {
        GameFixture fixture;

        public ChapterFourFiveTests(GameFixture _fixture)
        {
            fixture = _fixture;
        }

        MapManager Map { get { return fixture.Map; } }
        /// <summary>
        /// Indexes GameBase.ptr.EntityManagerContainer; these tests use lists 6 and 7.
        /// </summary>
        EntityManager List(int i) { return GameBase.ptr.EntityManagerContainer[i]; }
        /// <summary>
        /// Matches names exactly, and ToList returns a new list, so later frames do not change the
        /// result.
        /// </summary>
        List<Entity> Named(int list, string name) { return List(list).Where(e => e.Name == name).ToList(); }

        /// <summary>
        /// Refills 500 ammo and sets hit points to 100 before each shot.
        /// </summary>
        void Ammo() { Map.Player.WeaponsComponentLookup.AddAmmo(500); Map.Player.AwarenessComponentLookup.HitPoints = 100; }

        void KillAll(Func<Entity, bool> which = null)
        {
            // Iterates a copy of list 6, so entities that shots add or remove do not disturb the
            // loop. An entity is shot only if it is alive, can update and passes which; when which
            // is null, every such entity is shot.
            foreach (Entity z in List(6).ToList())
            {
                if (z.IsAlive() && z.State.CanUpdate && (which == null || which(z)))
                {
                    Ammo();
                    fixture.Shoot(z);
                }
            }
        }

        /// runs frames, killing every zombie that shows up, until done
        void FightUntil(Func<bool> done, int maxFrames, Func<Entity, bool> which = null)
        {
            // done is checked before each frame, so a condition that is already true runs no
            // frames. The final assert reports the mission text if maxFrames runs out.
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                KillAll(which);
                fixture.Frames(1);
            }
            Assert.True(done(), "not done; mission: " + fixture.Mission());
        }

        void WaitPan()
        {
            // && binds tighter than ||, so this waits, for at most 900 frames, until a panel is
            // open or until the camera has stopped with no panel open.
            fixture.WaitFor(() => !Map.IsCameraInterpolating() && Map.Panels.Count == 0 || Map.Panels.Count > 0, 900);
        }

        void Stand(int x, int y) { fixture.MoveTo(x, y); }

        void StepToExit(int x0, int y0, int x, int y, string next)
        {
            // Standing next to the exit first makes the second move a one-tile step onto it. Three
            // frames later the named map must be loaded.
            Stand(x0, y0);
            Stand(x, y);
            fixture.Frames(3);
            Assert.Equal(next, Map.CurrentMap.Name);
        }

        void At(int x, int y) { Stand(x, y); fixture.Press(Keys.Enter); }
        /// <summary>
        /// Fails if no conversation is running after Enter, then presses through the conversation.
        /// </summary>
        void TalkAt(int x, int y) { At(x, y); Assert.True(Map.Conversation.IsRunning, "no talk at " + x + "," + y); fixture.PressAThrough(); }
        int Count(string item) { return Map.Player.ItemCarrierComponentLookup.Count(item); }

        [Fact]
        public void Chapter4()
        {
            // StartChapter is given one less than the chapter number: 3 opens Ch4Map1 here, and 4
            // opens Ch5Map1 below.
            fixture.StartChapter(3);
            Assert.Equal("Ch4Map1", Map.CurrentMap.Name);
            // ---- Ch4Map1
            TalkAt(15, 10);
            Assert.Equal("Kill all zombies; pilot must survive", fixture.Mission());
            Assert.False(fixture.Key("entityDoorExit").IsDoorClosed());
            Stand(8, 7);
            // Kills whatever spawns until the mission text changes, for up to 20000 frames.
            FightUntil(() => fixture.Mission() == "Exit the car park", 20000);
            Assert.False(fixture.Key("entityDoorZombieSpawn").IsDoorClosed());
            At(15, 10);
            Assert.Equal("Take Ammo", Map.Conversation.CurrentLine.Option1Text);
            fixture.Press(Keys.Enter);
            Assert.False(Map.Conversation.IsRunning);
            StepToExit(36, 51, 37, 51, "Ch4Map2");

            // ---- Ch4Map2
            fixture.WaitFor(() => !Map.IsCameraInterpolating(), 900);
            // Shoots only entities above row 23 or left of column 80. Those at row 23 or below and
            // column 80 or beyond are left alone.
            KillAll(z => z.PositionTile.Y < 23 || z.PositionTile.X < 80);
            At(39, 4); fixture.PressAThrough();                       // Aimee's body
            At(15, 21);                                               // warehouse door
            Assert.False(fixture.Key("entityDoorWarehouse").IsDoorClosed());
            TalkAt(15, 23);                                           // the cleaner
            ItemCarrierComponent.Item card = Map.Player.ItemCarrierComponentLookup.Items.Find(i => i.Key == "PoliceStationKeyCard");
            Assert.NotNull(card);
            // Reads the code after the colon: a description ending (passcode : 4821) splits into a
            // part ending in passcode and the part 4821), and TrimEnd then leaves 4821.
            string code = card.Description.Split(": ")[1].TrimEnd(')');
            At(31, 8);                                                // bar door
            TalkAt(34, 5);                                            // the drunk
            At(94, 23);                                               // keypad
            Assert.NotEmpty(Map.Panels);
            // Typing the code and pressing Enter must close the keypad. The next At opens the
            // police-station door.
            fixture.Type(code); fixture.Press(Keys.Enter);
            Assert.Empty(Map.Panels);
            At(94, 23);
            Assert.False(fixture.Key("entityDoorPoliceStation").IsDoorClosed());
            TalkAt(85, 28);                                           // policeman
            At(103, 38);                                              // UNLOCK CELLS
            Assert.Equal("Find the office key", fixture.Mission());
            Entity worker = fixture.Key("entityCorpseWithOfficesKey");
            // Thirty frames pass before the worker is shot. The key is then taken by touching the
            // body and pressing Enter.
            fixture.Frames(30);
            Ammo(); fixture.Shoot(worker);
            KillAll();
            fixture.Touch(worker); fixture.Press(Keys.Enter);
            Assert.Equal("Enter the offices", fixture.Mission());
            At(95, 12);                                               // offices door
            Assert.False(fixture.Key("entityDoorOffices").IsDoorClosed());
            int health = Count("item_health");
            TalkAt(100, 19);                                          // Emily
            // Talking here must add exactly one health item.
            Assert.Equal(health + 1, Count("item_health"));
            At(91, 19); fixture.PressAThrough();
            Assert.True(fixture.Key("ally_pilot_human").IsAlive());
            StepToExit(106, 10, 107, 10, "Ch4Map3");

            // ---- Ch4Map3
            At(5, 12);                                                // flat door
            At(2, 3); fixture.PressAThrough();                        // computer
            At(25, 16);                                               // survivors' door
            TalkAt(23, 18);
            KillAll(z => z.PositionTile.X < 60);
            Stand(76, 14); Stand(77, 14);
            Assert.Equal("Survive the attack", fixture.Mission());
            // Fights until exactly three entities named ally_soldier_human are in list 7, within
            // 900 frames.
            FightUntil(() => Named(7, "ally_soldier_human").Count == 3, 900);
            KillAll();
            Assert.DoesNotContain(List(6), z => z.IsAlive());
            Assert.False(fixture.Key("entityDoorAllySpawn").IsDoorClosed());
            FightUntil(() => fixture.Mission() == "Speak to one of the soldiers", 20000);
            fixture.Talk(Named(7, "ally_soldier_human")[0]);
            Assert.Equal("Follow the soldiers to the base", fixture.Mission());
            StepToExit(82, 14, 83, 14, "Ch4Map4");

            // ---- Ch4Map4
            fixture.WaitFor(() => !Map.IsCameraInterpolating(), 900);
            Entity pilot = fixture.Key("entityPilot");
            TalkAt(3, 12);
            Assert.Equal("Speak to the army commander", fixture.Mission());
            TalkAt(20, 10);                                           // medic, before the attack
            TalkAt(32, 5);
            Assert.Equal("Survive the zombie attack (commander must survive)", fixture.Mission());
            FightUntil(() => fixture.Mission() == "Speak to the army commander", 30000);
            // The pilot must either be deleted or stand at 41,20.
            Assert.True(pilot.State.IsDeleted || pilot.PositionTile == new Point(41, 20));
            TalkAt(32, 5);
            Assert.Equal("Speak to the patrol leader", fixture.Mission());
            Assert.NotNull(Named(7, "ally_soldier_human").Find(e => e.PositionTile == new Point(41, 20)));
            At(40, 20);
            Assert.Equal("NEXT", Map.Conversation.CurrentLine.Option1Text);
            fixture.PressAThrough();
            fixture.Frames(5);
            Assert.True(Map.Player.WeaponsComponentLookup.HasWeapon("weapon_m16"));
            Assert.Equal(MapManager.State.ChapterCompleted, Map.state);
        }

        [Fact]
        public void Chapter5()
        {
            fixture.StartChapter(4);
            Assert.Equal("Ch5Map1", Map.CurrentMap.Name);
            // ---- Ch5Map1
            fixture.WaitFor(() => Map.Panels.Count > 0, 300);
            fixture.PressAThrough();
            Assert.Equal(4, Named(7, "ally_squad").Count);
            Assert.Equal(5, Count("item_explosive_c4"));
            // Spares entities whose names start with zombie_trapped_.
            KillAll(z => !z.Name.StartsWith("zombie_trapped_"));
            At(7, 35);                                                // survivors' door
            Assert.False(fixture.Key("survivors_door").IsDoorClosed());
            // Captured before the fight. The FightUntil below waits until none of these entities
            // is left in list 7.
            List<Entity> survivors = Named(7, "entitySurvivor");
            TalkAt(10, 33);
            // Walking to row 62 leaves the first zombie door closed. One more step to row 63 opens
            // both zombie doors.
            Stand(6, 50); Stand(6, 62);
            Assert.True(fixture.Key("entityDoorZombie1").IsDoorClosed());
            Stand(6, 63);
            Assert.False(fixture.Key("entityDoorZombie1").IsDoorClosed());
            Assert.False(fixture.Key("entityDoorZombie2").IsDoorClosed());
            FightUntil(() => survivors.All(s => !List(7).Contains(s)), 5000);
            KillAll();
            StepToExit(6, 2, 6, 1, "Ch5Map2");

            // ---- Ch5Map2
            Assert.Equal(4, Named(7, "ally_squad").Count);
            At(8, 22);                                                // vaccine
            Assert.Equal(1, Count("item_vaccine"));
            KillAll();
            fixture.Key("entitySurvivor");
            // Pressing V next to the survivor uses the vaccine, taking the count from 1 to 0.
            Stand(9, 17); fixture.Press(Keys.V);
            Assert.Equal(0, Count("item_vaccine"));
            int waited = 0;
            // waited++ > 400 is false for the first 401 calls. At least 401 frames therefore run
            // before the conditions of no survivors and no live entity in list 6 can end the loop.
            FightUntil(() => waited++ > 400 && Named(7, "entitySurvivor").Count == 0 && !List(6).Any(z => z.IsAlive()), 3000);
            At(11, 4);                                                // the key on the dead zombie
            Assert.True(Map.Player.ItemCarrierComponentLookup.ContainsKey("KeyToExitMap"));
            At(12, 5);                                                // side tunnel door: 5 zombies
            Assert.False(fixture.Key("entityDoorTriggerZombiesSpawn").IsDoorClosed());
            waited = 0;
            // With the counter reset and no other condition, this runs exactly 401 frames of
            // fighting before the check passes.
            FightUntil(() => waited++ > 400, 3000);
            At(3, 4);
            // Three frames after At(3, 4), the map must be Ch5Map3.
            fixture.Frames(3);
            Assert.Equal("Ch5Map3", Map.CurrentMap.Name);

            // ---- Ch5Map3
            Assert.Equal(4, Named(7, "ally_squad").Count);
            At(3, 10);                                                // vaccine
            Entity infected = fixture.Key("entityInfected");
            Stand(6, 11); fixture.Press(Keys.V);
            // Vaccinating next to the infected entity must clear IsInfected.
            Assert.False(infected.AwarenessComponentLookup.IsInfected);
            int health = Count("item_health");
            TalkAt(6, 11);
            Assert.Equal(health + 1, Count("item_health"));
            KillAll(z => z.Name.StartsWith("zombiePoliceSurvivorAttacker"));
            At(19, 11);
            while (Map.Conversation.CurrentLine.OnOption1 == null) fixture.Press(Keys.Enter);
            Assert.Equal("Take Ammo", Map.Conversation.CurrentLine.Option1Text);
            fixture.Press(Keys.Enter);
            Assert.False(Map.Conversation.IsRunning);
            KillAll();
            // Two hundred frames pass before walking to the exit at 30,10.
            fixture.Frames(200);
            At(30, 10);
            fixture.Frames(3);
            Assert.Equal("Ch5Map4", Map.CurrentMap.Name);

            // ---- Ch5Map4
            Assert.Equal(4, Named(7, "ally_squad").Count);
            KillAll();
            At(5, 80);
            // The exit door stays closed until the key at 7,41 is collected. The second visit to
            // 5,80 then completes the chapter within five frames.
            Assert.True(fixture.Key("entityDoorExit").IsDoorClosed());
            At(7, 41);
            Assert.True(Map.Player.ItemCarrierComponentLookup.ContainsKey("KeyToExitMap"));
            At(5, 80);
            fixture.Frames(5);
            Assert.Equal(MapManager.State.ChapterCompleted, Map.state);
        }
    }
}

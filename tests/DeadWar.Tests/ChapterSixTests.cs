/*
 * Drives chapter six through the shared game fixture, one test per map, checking mission titles,
 * keys, doors and the squad as each map is cleared. Only Ch6Map1 enters through the chapter start;
 * the other tests load their map directly, so each map can be checked on its own. The helpers put
 * the player straight onto tiles, press Enter as the A button, shoot enemies at point-blank range
 * and read keypad codes from the keycard's description. Every step goes through GameFixture, whose
 * single game is shared by each class in the "Game" collection.
 */
using System.Collections.Generic;
using System.Linq;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    [Collection("Game")]
    public class ChapterSixTests
    {
        GameFixture fixture;

        public ChapterSixTests(GameFixture _fixture)
        {
            fixture = _fixture;
        }

        MapManager Map { get { return fixture.Map; } }
        ItemCarrierComponent Inv { get { return Map.Player.ItemCarrierComponentLookup; } }
        /// <summary>
        /// Rebuilt as a list on each call, so Count shows who is left at that moment: 4 at the
        /// start of Ch6Map1, 3 after one is killed.
        /// </summary>
        List<Entity> Squad() { return GameBase.ptr.EntityManagerContainer[EntityManagerIndex.Allies].Where(e => e.Name == "ally_squad").ToList(); }

        void KillAll()
        {
            // Walks a copy of the enemy container, so the container may change as targets die
            // without breaking the loop; enemies that are already dead are skipped.
            foreach (Entity z in GameBase.ptr.EntityManagerContainer[EntityManagerIndex.Enemies].ToList())
            {
                if (z.IsAlive())
                {
                    // Tops up 100 rounds before each target, because Shoot fires up to 20 times
                    // and asserts that the target is dead.
                    Map.Player.WeaponsComponentLookup.AddAmmo(100);
                    fixture.Shoot(z);
                }
            }
            // Restores full hit points, so damage taken during the sweep does not carry into later
            // steps.
            Map.Player.AwarenessComponentLookup.HitPoints = Map.Player.AwarenessComponentLookup.MaxHitPoints;
        }

        /// stands on the tile and presses A, then closes what opened
        void At(int x, int y)
        {
            // MoveTo runs one frame on the tile and Enter is the A press; PressAThrough then
            // presses Enter up to 40 more times while a conversation or panel is open, and asserts
            // that both are closed.
            fixture.MoveTo(x, y);
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
        }

        /// the code written on the keycard, entered at the keypad door next to (x, y); the door then opens
        void OpenKeypadDoor(int x, int y, string nextMap)
        {
            // The code is the text after ": " with the closing parenthesis trimmed, e.g. "Keycard
            // (code: 4821)" gives "4821)" and then "4821"; Type maps each character to a digit
            // key, so the code must be digits only.
            string code = Inv.Items.Find(i => i.Key == "itemNameExitKeyCard").Description.Split(": ")[1].TrimEnd(')');
            fixture.MoveTo(x, y);
            fixture.Press(Keys.Enter);
            // The first Enter must open a keypad panel, so that the typed digits have somewhere to
            // go.
            Assert.Equal("KEYPAD", Map.Panels[0].Kind);
            fixture.Type(code);
            // Enter submits the code and the keypad panel must close; the following Enter is a
            // fresh A press on the door tile.
            fixture.Press(Keys.Enter);
            Assert.Empty(Map.Panels);
            fixture.Press(Keys.Enter);
            // Three frames are enough for the map change that the name check below expects.
            fixture.Frames(3);
            Assert.Equal(nextMap, Map.CurrentMap.Name);
            // The keycard is used up by the door.
            Assert.False(Inv.ContainsKey("itemNameExitKeyCard"));
        }

        [Fact]
        public void Ch6Map1()
        {
            // Chapter index 5 starts at Ch6Map1.
            fixture.StartChapter(5);
            Assert.Equal("Ch6Map1", Map.CurrentMap.Name);
            // Within 900 frames the intro camera must settle and the player must be able to act;
            // PressAThrough then closes whatever opened with the intro.
            fixture.WaitFor(() => !Map.IsCameraInterpolating() && Map.Player.State.CanUpdate, 900);
            fixture.PressAThrough();
            Assert.Equal("Find your way into the warehouse", fixture.Mission());
            Assert.True(Map.Player.WeaponsComponentLookup.HasWeapon("weapon_m16"));
            Assert.Equal(4, Squad().Count);
            KillAll();

            At(4, 11);                                                // the dead patrol member
            Assert.True(Inv.ContainsKey("itemNameExitKeyCard"));
            At(15, 6);                                                // office door, no key yet
            Assert.True(fixture.Key("entityDoorOffice").IsDoorClosed());
            At(18, 4);
            Assert.True(Inv.ContainsKey("KeyToOffice"));
            // The second visit, now holding KeyToOffice, opens the door and uses up the key.
            At(15, 6);
            Assert.False(fixture.Key("entityDoorOffice").IsDoorClosed());
            Assert.False(Inv.ContainsKey("KeyToOffice"));
            At(11, 6);
            Assert.Equal(5, Inv.Count("item_explosive_c4"));

            // one of the squad falls: the next map keeps only those left
            Map.Kill(Squad()[0]);
            Assert.Equal(3, Squad().Count);
            OpenKeypadDoor(2, 1, "Ch6Map2");
            fixture.Frames(2);
            // Two frames after the map change the count is still 3.
            Assert.Equal(3, Squad().Count);
        }

        [Fact]
        public void Ch6Map2()
        {
            // StartMap also gives a pistol and 100 rounds on top of what the map itself provides.
            fixture.StartMap("Ch6Map2");
            Assert.Equal("Make your way through the warehouse", fixture.Mission());
            KillAll();
            At(35, 31);                                               // staff room, locked
            Assert.True(fixture.Key("entityDoorStaffRoom").IsDoorClosed());
            At(27, 49);
            Assert.True(Inv.ContainsKey("itemNameStaffRoomKey"));
            // The staff room key from (27, 49) opens the door at the second visit.
            At(35, 31);
            Assert.False(fixture.Key("entityDoorStaffRoom").IsDoorClosed());
            At(38, 28);
            Assert.True(Inv.ContainsKey("itemNameMainOfficeKey"));
            At(35, 41);
            Assert.False(fixture.Key("entityDoorMainOffice").IsDoorClosed());
            fixture.MoveTo(38, 41);                                   // computer
            // Enter is pressed by hand here rather than through At, so the test can assert that
            // the computer opens a panel before it is closed.
            fixture.Press(Keys.Enter);
            Assert.NotEmpty(Map.Panels);
            fixture.PressAThrough();
            At(39, 44);
            Assert.True(Inv.ContainsKey("itemNameExitKeyCard"));
            // A second sweep kills any enemy still alive by now, before the keypad is used.
            KillAll();
            OpenKeypadDoor(40, 10, "Ch6Map3");
        }

        [Fact]
        public void Ch6Map3()
        {
            fixture.StartMap("Ch6Map3");
            Assert.Equal("Find the missing patrol", fixture.Mission());
            // G is pressed before any fighting or walking.
            fixture.Press(Keys.G);                                    // the squad waits where it stands, off the start tile
            KillAll();
            At(11, 2);                                                // main office, locked
            Assert.True(fixture.Key("entityDoorMainOffice").IsDoorClosed());
            At(21, 2);
            Assert.True(Inv.ContainsKey("itemNameMainOfficeKey"));
            At(11, 2);
            Assert.False(fixture.Key("entityDoorMainOffice").IsDoorClosed());
            // Kept as a reference, because the wait below checks that this same entity has left
            // the allies container.
            Entity survivor = fixture.Key("entityMissingPatrolSurvivor");
            // Touch places the player 12 units below the survivor, and Enter must then start a
            // conversation.
            fixture.Touch(survivor);
            fixture.Press(Keys.Enter);
            Assert.True(Map.Conversation.IsRunning);
            fixture.PressAThrough();
            Assert.True(Inv.ContainsKey("itemNameExitKeyCard"));
            // the survivor and the squad head back to where the player came in, and are gone
            fixture.MoveTo(20, 5);
            // Up to 3000 frames for every ally_squad member and the survivor to leave the allies
            // container.
            fixture.WaitFor(() => Squad().Count == 0 && !GameBase.ptr.EntityManagerContainer[EntityManagerIndex.Allies].Contains(survivor), 3000);
            OpenKeypadDoor(24, 5, "Ch6Map4");
        }

        [Fact]
        public void Ch6Map4()
        {
            fixture.StartMap("Ch6Map4");
            Assert.Equal("Find a way out of the warehouse", fixture.Mission());
            KillAll();
            At(24, 10);                                               // loading bay, locked
            Assert.True(fixture.Key("entityDoorLoadingBay").IsDoorClosed());
            fixture.MoveTo(30, 25);                                   // the man in the box
            // The man in the box must open a panel; PressAThrough then reads it through.
            fixture.Press(Keys.Enter);
            Assert.NotEmpty(Map.Panels);
            fixture.PressAThrough();
            At(36, 14);
            Assert.True(Inv.ContainsKey("itemNameMainOfficeKey"));
            At(24, 10);
            Assert.False(fixture.Key("entityDoorLoadingBay").IsDoorClosed());
            // The mission title changes as soon as the loading bay door opens.
            Assert.Equal("Find a working truck and escape", fixture.Mission());
            fixture.MoveTo(24, 8);
            fixture.MoveTo(24, 6);                                    // a truck bay
            // Three frames after stepping onto the truck bay tile the chapter must be complete.
            fixture.Frames(3);
            Assert.Equal(MapManager.State.ChapterCompleted, Map.state);
        }
    }
}

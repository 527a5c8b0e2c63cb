/*
 * Plays chapters two and three map by map in the shared game, checking mission titles, pickups,
 * doors, conversations and map changes. Here At only moves the player and closes whatever is open;
 * the A press is a separate A() call, so a search reads At(x, y); A(); Close(). Start loads a
 * single map through the fixture and adds 2000 rounds, and Kill and KillAll restore hit points
 * after shooting. Chapter2Chain alone enters through the chapter start and follows a paid game
 * into chapter three. Maps started on their own end on the main menu instead.
 */
using System.Collections.Generic;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    [Collection("Game")]
    public class ChapterTwoThreeTests
    {
        GameFixture fixture;

        public ChapterTwoThreeTests(GameFixture _fixture)
        {
            fixture = _fixture;
        }

        MapManager Map { get { return fixture.Map; } }
        ItemCarrierComponent Inv { get { return Map.Player.ItemCarrierComponentLookup; } }

        void Start(string name)
        {
            fixture.StartMap(name);
            // These rounds come on top of the pistol and the 100 rounds that StartMap already
            // gives.
            Map.Player.WeaponsComponentLookup.AddAmmo(2000);
        }

        void Heal()
        {
            Map.Player.AwarenessComponentLookup.HitPoints = Map.Player.AwarenessComponentLookup.MaxHitPoints;
        }

        void KillAll()
        {
            // Shoots from a copy of the enemy container and skips targets that are already dead;
            // hit points are restored once, after the whole sweep.
            foreach (Entity z in new List<Entity>(GameBase.ptr.EntityManagerContainer[EntityManagerIndex.Enemies]))
            {
                if (z.IsAlive()) fixture.Shoot(z);
            }
            Heal();
        }

        void Kill(Entity z)
        {
            // Unlike KillAll, this restores hit points after every single target.
            fixture.Shoot(z);
            Heal();
        }

        void A() { fixture.Press(Keys.Enter); }

        void Close()
        {
            // PressAThrough presses Enter up to 40 times while a conversation or panel is open and
            // then asserts that both are closed; with nothing open it only asserts, so it is
            // harmless after any move.
            fixture.PressAThrough();
        }

        void At(int x, int y)
        {
            // No A press here: a tile that needs one is followed by A() at the call site.
            fixture.MoveTo(x, y);
            Close();
        }

        /// <summary>
        /// A pressed in a game that has been paid for.
        /// </summary>
        void PaidA()
        {
            // The paid flag is cleared in finally, so the shared game is not left paid even if the
            // press or the frames throw.
            Microsoft.Xna.Framework.GamerServices.Guide.SetPaidForTest(true);
            try
            {
                A();
                // Two frames let the screen or map change that the press starts take effect before
                // the caller checks it.
                fixture.Frames(2);
            }
            finally
            {
                Microsoft.Xna.Framework.GamerServices.Guide.SetPaidForTest(false);
            }
        }

        string Code(string itemKey)
        {
            // Same parsing as the keypad helper in chapter six, e.g. "Passcode (code: 4821)" gives
            // "4821"; the result is passed to Type, which takes digits only.
            return Inv.Items.Find(i => i.Key == itemKey).Description.Split(": ")[1].TrimEnd(')');
        }

        [Fact]
        public void Chapter2Chain()
        {
            // Chapter index 1 starts at Ch2Map1 with the MP5.
            fixture.StartChapter(1);
            Assert.Equal("Ch2Map1", Map.CurrentMap.Name);
            Assert.True(Map.Player.WeaponsComponentLookup.HasWeapon("weapon_mp5"));
            At(6, 84);
            // This extra Close only asserts that nothing is left open after (6, 84).
            Close();
            // Each exit tile needs two frames before the next map's name shows.
            At(6, 3); fixture.Frames(2);
            Assert.Equal("Ch2Map2", Map.CurrentMap.Name);
            At(8, 1); fixture.Frames(2);
            Assert.Equal("Ch2Map3", Map.CurrentMap.Name);
            At(6, 4); fixture.Frames(2);
            Assert.Equal(MapManager.State.ChapterCompleted, Map.state);

            // a paid game goes on to the next chapter's first map
            PaidA();
            // Puts chapter index 2's unlocked flag back to false, so the other tests sharing this
            // game see it locked whatever this run changed.
            fixture.Game.ChapterManager[2].unlocked = false;
            Assert.Equal("Ch3Map1", Map.CurrentMap.Name);
            Assert.Equal(MapManager.State.Playing, Map.state);
            Assert.NotEmpty(fixture.Mission());
        }

        [Fact]
        public void Ch2Map1()
        {
            Start("Ch2Map1");
            Assert.Equal("Get through the tunnel", fixture.Mission());
            At(8, 80);
            // A on the tile opens the find and Close reads it through, after which the item is in
            // the inventory.
            A(); Close();
            Assert.True(Inv.ContainsKey("item_silencer"));
            At(5, 63);
            A(); Close();
            Assert.True(Inv.ContainsKey("item_baseball_bat"));
            At(6, 3);
            fixture.Frames(2);
            Assert.Equal("Ch2Map2", Map.CurrentMap.Name);
        }

        [Fact]
        public void Ch2Map1IsDarkerDeepInTheTunnel()
        {
            Start("Ch2Map1");
            At(6, 97);
            fixture.Frames(2);
            // The darkness is read at (6, 97) after two frames, so the value reflects that tile.
            float entrance = Map.CurrentMap.Darkness;
            At(6, 80);
            fixture.Frames(2);
            // The tunnel must be more than 0.5 darker at (6, 80) than at the entrance, and a
            // failure message shows both values.
            Assert.True(Map.CurrentMap.Darkness > entrance + 0.5f, entrance + " at the entrance, " + Map.CurrentMap.Darkness + " deep in");
        }

        [Fact]
        public void Ch2Map2()
        {
            Start("Ch2Map2");
            KillAll();
            // Kept as a reference before the conversation, because the test later waits for this
            // same entity to be deleted.
            Entity sophia = fixture.Key("civilian");
            At(12, 20);
            A();
            Assert.True(Map.Conversation.IsRunning);
            Close();
            At(8, 30);
            // Up to 1500 frames for her to be deleted after the player moves on to (8, 30).
            fixture.WaitFor(() => sophia.State.IsDeleted, 1500);
            At(4, 34);
            A(); Close();
            Assert.True(Inv.ContainsKey("item_silencer"));
            At(7, 1);
            fixture.Frames(2);
            Assert.Equal("Ch2Map3", Map.CurrentMap.Name);
        }

        [Fact]
        public void Ch2Map3()
        {
            Start("Ch2Map3");
            At(9, 21);
            A(); Close();
            Assert.True(Inv.ContainsKey("item_silencer"));
            At(5, 5);
            fixture.Frames(2);
            Assert.Equal(MapManager.State.ChapterCompleted, Map.state);

            // a map played on its own has no next chapter to go on to, even in a paid game: A is Main Menu
            Assert.DoesNotContain("Next chapter", fixture.Texts((int)UiManager.ZOrder.Hud));
            PaidA();
            // With the paid flag set, A on the completed standalone map still lands on the main
            // menu.
            Assert.Equal(ScreenType.MainMenu, fixture.Game.ActiveScreen().Type());
        }

        [Fact]
        public void Ch3Map1()
        {
            Start("Ch3Map1");
            Assert.Equal("Gain access to the hospital", fixture.Mission());
            At(9, 30); A(); Close();                  // Dr Chesterton (optional)
            At(14, 27); A(); Close();                 // examine entrance (optional)
            At(25, 28); A(); Close();
            Assert.True(Inv.ContainsKey("KeyToAmbulanceEntrance"));
            // At moves next to the door and A uses the ambulance key on it, with no Close needed
            // because opening a door brings up nothing that must be read through.
            At(28, 27); A();
            Assert.False(fixture.Key("entityDoorAmbulanceEntrance").IsDoorClosed());
            Entity survivor = fixture.Key("entitySurvivor");
            At(29, 20); A();
            Assert.True(Map.Conversation.IsRunning);
            Close();
            // Ending the conversation hands over the cafe key and changes the mission title.
            Assert.True(Inv.ContainsKey("KeyToCafe"));
            Assert.Equal("Search the cafe for a key", fixture.Mission());
            At(22, 22); A(); Close();                 // tv (optional)
            // The cafe door is tried only after the survivor has been deleted, within 1500 frames.
            fixture.WaitFor(() => survivor.State.IsDeleted, 1500);
            At(11, 18); A();
            Assert.False(fixture.Key("entityDoorCafe").IsDoorClosed());
            // Kept as a reference before the sweep, so the same body can be searched once it is
            // dead.
            Entity kz = fixture.Key("entityZombieWithExitKey");
            KillAll();
            // Touch moves the player up to the dead zombie, and A with Close searches it for the
            // wing key.
            fixture.Touch(kz); A(); Close();
            Assert.True(Inv.ContainsKey("KeyToHospitalWingEntrance"));
            At(14, 12); A();
            Assert.False(fixture.Key("entityDoorHospitalWingEntrance").IsDoorClosed());
            // A second sweep runs before the walk to the exit tile.
            KillAll();
            At(14, 1);
            fixture.Frames(2);
            Assert.Equal("Ch3Map2", Map.CurrentMap.Name);
        }

        [Fact]
        public void Ch3Map2()
        {
            Start("Ch3Map2");
            // Kept as a reference for the tile and conversation checks near the morgue.
            Entity cop = fixture.Key("entityPoliceman");
            At(7, 10); A();
            Assert.False(fixture.Key("door_safe_room").IsDoorClosed());
            At(6, 5); A();
            Assert.True(Map.Conversation.IsRunning);
            Close();
            Assert.Equal("Lead the survivors to the exit", fixture.Mission());
            // Sixty frames at (14, 10) come before stepping to (15, 10), which must switch the
            // mission and open the door.
            At(14, 10); fixture.Frames(60);
            At(15, 10);
            Assert.Equal("Kill all the zombies!", fixture.Mission());
            Assert.False(fixture.Key("entityDoorOpenByZombies_0").IsDoorClosed());
            foreach (Entity z in new List<Entity>(GameBase.ptr.EntityManagerContainer[EntityManagerIndex.Enemies]))
            {
                // Only the zombies that came through that door are shot, and hit points are
                // restored after each one.
                if (z.Name == "zombieHidingBehindDoor") Kill(z);
            }
            // lead the survivors through the escape rectangle
            At(15, 10); fixture.Frames(60);
            At(20, 12); fixture.Frames(30);
            At(20, 15);
            Entity s1 = fixture.Key("survivor_1"), s2 = fixture.Key("survivor_2");
            // Both survivors must be deleted within 1500 frames once the player stands at (20,
            // 15).
            fixture.WaitFor(() => s1.State.IsDeleted && s2.State.IsDeleted, 1500);
            Assert.Equal("Lead policeman to morgue", fixture.Mission());
            At(35, 10); A();
            Assert.False(fixture.Key("entityDoorPolicemanWalksToMorgue").IsDoorClosed());
            Assert.Equal("Talk to policeman at morgue entrance", fixture.Mission());
            // The policeman must reach tile (35, 4) within 2000 frames before the player steps
            // beside him at (36, 4).
            fixture.WaitFor(() => cop.PositionTile == new Point(35, 4), 2000);
            At(36, 4);
            // A is pressed only after CanConverse reports true, within 200 frames, and the
            // conversation must then be running.
            fixture.WaitFor(() => Map.CurrentMap.MapEventManager.CanConverse(cop), 200);
            A();
            Assert.True(Map.Conversation.IsRunning);
            Close();
            Assert.False(fixture.Key("entityDoorMorgue").IsDoorClosed());
            Assert.Equal("Find key; policeman must survive!", fixture.Mission());
            Entity kz = fixture.Key("entityZombieWithExitKey");
            foreach (Entity z in new List<Entity>(GameBase.ptr.EntityManagerContainer[EntityManagerIndex.Enemies]))
            {
                // Only the morgue zombies and the key carrier are shot, with hit points restored
                // after each.
                if (z.Name == "zombieInMorgue" || z == kz) Kill(z);
            }
            fixture.Touch(kz); A(); Close();
            Assert.True(Inv.ContainsKey("KeyToMapExit"));
            Assert.Equal("Go to next floor", fixture.Mission());
            // The policeman is touched and spoken to again, and must be deleted within 2000 frames
            // before the exit door is tried.
            fixture.Touch(cop);
            fixture.WaitFor(() => Map.CurrentMap.MapEventManager.CanConverse(cop), 200);
            A(); Close();
            fixture.WaitFor(() => cop.State.IsDeleted, 2000);
            At(21, 20); A();
            Assert.False(fixture.Key("entityDoorExit").IsDoorClosed());
            At(24, 22);
            fixture.Frames(2);
            Assert.Equal("Ch3Map3", Map.CurrentMap.Name);
        }

        [Fact]
        public void Ch3Map3()
        {
            Start("Ch3Map3");
            Assert.Equal("Find out what's going on", fixture.Mission());
            At(19, 6); A();                                        // ward C door
            Assert.False(fixture.Key("door_ward_c").IsDoorClosed());
            At(20, 1); A(); Close();
            Assert.True(Inv.ContainsKey("itemNameCommonRoomKey"));
            At(8, 7); A();
            Assert.False(fixture.Key("entityDoorCommonRoom").IsDoorClosed());
            At(4, 13); A(); Close();
            Assert.True(Inv.ContainsKey("itemNameKeyCardPasscode"));
            string code = Code("itemNameKeyCardPasscode");
            At(27, 12); A();
            // The panel opened at (27, 12) must be a keypad.
            Assert.True(Map.Panels[0].IsKeypad);
            // A after the digits submits them and must close the panel; the next A opens the staff
            // room door.
            fixture.Type(code); A();
            Assert.Empty(Map.Panels);
            A();
            Assert.False(fixture.Key("entityDoorStaffRoom").IsDoorClosed());
            At(30, 9); A(); Close();
            Assert.True(Inv.ContainsKey("itemNameExitKey"));
            At(24, 14); A();
            Assert.False(fixture.Key("entityDoorExit").IsDoorClosed());
            At(26, 22); A(); Close();                              // boxes (optional)
            At(24, 23);
            fixture.Frames(2);
            Assert.Equal("Ch3Map4", Map.CurrentMap.Name);
        }

        [Fact]
        public void Ch3Map3Survivor()
        {
            Start("Ch3Map3");
            At(3, 6); A();
            List<Entity> allies = new List<Entity>();
            // FromKey fills the list with every ally keyed allyToSave, and the one standing on
            // tile (2, 2) is chosen.
            GameBase.ptr.EntityManagerContainer[EntityManagerIndex.Allies].FromKey("allyToSave", allies);
            Entity ally = allies.Find(a => a.PositionTile == new Point(2, 2));
            // Its infection is cleared before the talk, as Ch3Map4 does for the nurse.
            ally.AwarenessComponentLookup.IsInfected = false;
            At(2, 3); A();
            Assert.True(Map.Conversation.IsRunning);
            Close();
            // The tile is recorded after the conversation, and 300 frames with the player at (19,
            // 8) must move the ally off it.
            Point start = ally.PositionTile;
            At(19, 8); fixture.Frames(300);
            Assert.NotEqual(start, ally.PositionTile);
        }

        [Fact]
        public void Ch3Map4()
        {
            Start("Ch3Map4");
            Entity nurse = fixture.Key("entityNurse");
            nurse.AwarenessComponentLookup.IsInfected = false;     // 1 in 3 runs infect her
            At(12, 7); A();
            Assert.True(Map.Conversation.IsRunning);
            Close();
            Assert.Equal("Protect the nurse", fixture.Mission());
            At(19, 9);
            // Standing at (19, 9), the staff room door must open within 2000 frames, and the
            // mission then becomes finding the key.
            fixture.WaitFor(() => !fixture.Key("entityDoorStaffRoom").IsDoorClosed(), 2000);
            Assert.Equal("Find the key", fixture.Mission());
            KillAll();
            // Up to 2000 frames for the nurse to be deleted after the sweep.
            fixture.WaitFor(() => nurse.State.IsDeleted, 2000);
            At(30, 10); A(); Close();
            Assert.True(Inv.ContainsKey("itemNameExitKeyCard"));
            string code = Code("itemNameExitKeyCard");
            At(24, 14); A();
            Assert.True(Map.Panels[0].IsKeypad);
            // The first A submits the code and the second opens the exit; unlike Ch3Map3, no panel
            // state is asserted between them.
            fixture.Type(code); A();
            A();
            Assert.False(fixture.Key("entityDoorExit").IsDoorClosed());
            At(24, 23);
            fixture.Frames(2);
            Assert.Equal("Ch3Map5", Map.CurrentMap.Name);
        }

        [Fact]
        public void Ch3Map4Civilians()
        {
            Start("Ch3Map4");
            // Infection is cleared on every ally before the walk.
            foreach (Entity e in GameBase.ptr.EntityManagerContainer[EntityManagerIndex.Allies]) e.AwarenessComponentLookup.IsInfected = false;
            Entity civ = fixture.Key("civilian_1");
            At(3, 6); A();
            At(2, 3); A();
            Assert.True(Map.Conversation.IsRunning);
            Close();
            // Since i % 2 alternates, i = 0, 1, 2 gives x = 3, 4, 3 on row 6, with 5 frames per
            // step: 40 steps, 200 frames.
            for (int i = 0; i < 40; i++) { At(3 + i % 2, 6); fixture.Frames(5); }
            // Then east along row 7 from x = 4 to 19, ten frames per tile: 16 tiles, 160 frames.
            for (int x = 4; x <= 19; x++) { At(x, 7); fixture.Frames(10); }
            // Then south down column 19 from y = 8 to 19: 12 tiles, 120 frames, before waiting for
            // civilian_1 to be deleted.
            for (int y = 8; y <= 19; y++) { At(19, y); fixture.Frames(10); }
            fixture.WaitFor(() => civ.State.IsDeleted, 1500);
        }

        [Fact]
        public void Ch3Map5()
        {
            Start("Ch3Map5");
            Entity pilot = fixture.Key("entityPilot");
            At(21, 11); A();
            Assert.True(Map.Conversation.IsRunning);
            Close();
            Assert.Equal("Kill all zombies; pilot must survive", fixture.Mission());
            // Up to 3000 frames, stopping as soon as the mission title becomes "speak to the
            // pilot"; after each frame every enemy that is alive and can update is shot, with hit
            // points restored after each one.
            for (int i = 0; i < 3000 && fixture.Mission() != "speak to the pilot"; i++)
            {
                fixture.Frames(1);
                foreach (Entity z in new List<Entity>(GameBase.ptr.EntityManagerContainer[EntityManagerIndex.Enemies]))
                {
                    if (z.IsAlive() && z.State.CanUpdate) { Kill(z); }
                }
            }
            // Fails here if the 3000 frames ran out before the title changed.
            Assert.Equal("speak to the pilot", fixture.Mission());
            At(21, 11); A();
            Assert.True(Map.Conversation.IsRunning);
            Close();
            // The pilot must be deleted within 1000 frames before the player steps onto (26, 12).
            fixture.WaitFor(() => pilot.State.IsDeleted, 1000);
            At(26, 12);
            fixture.Frames(2);
            Assert.Equal(MapManager.State.ChapterCompleted, Map.state);
        }
    }
}

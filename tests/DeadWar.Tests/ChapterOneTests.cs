/*
 * Drives chapter one through scripted input and checks game state after each step, from the first
 * cell to the chapter-complete screen, plus the pause menu and game-over paths. Every test goes
 * through the injected GameFixture. The fixture starts a chapter or map, moves the player to
 * tiles, presses keys, types codes, shoots and steps frames, and Key looks up an entity by name.
 * The fixture is shared by every class in the "Game" xUnit collection, so these tests run one at a
 * time against one game. Any change a test makes outside the reloaded map, such as a chapter
 * unlock, has to be put back.
 */
using System.Collections.Generic;
using _Core;
using _Game;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    [Collection("Game")]
    public class ChapterOneTests
    {
        GameFixture fixture;

        public ChapterOneTests(GameFixture _fixture)
        {
            fixture = _fixture;
        }

        /// <summary>
        /// Re-read from the fixture on every access instead of cached, so a test never holds a
        /// manager from before a restart or map change.
        /// </summary>
        MapManager Map
        {
            get { return fixture.Map; }
        }

        /// <summary>
        /// From the cell to the guard waiting by the cells, the player armed.
        /// </summary>
        void ToTheCells()
        {
            // Chapter index 0 loads Ch1Map1. The test waits until the player's cell door has
            // opened, then checks the player can act before sending any input.
            fixture.StartChapter(0);
            Entity cell = fixture.Key("entityDoorDw1Cell");
            fixture.WaitFor(() => !cell.IsDoorClosed());
            Assert.True(Map.Player.State.CanUpdate);

            // the key to the holding cells from the zombie's body
            fixture.MoveTo(24, 21);
            // Enter at (24,21) loots the zombie's body, so the key must be in the inventory;
            // PressAThrough clears the dialog that follows.
            fixture.Press(Keys.Enter);
            Assert.True(Map.Player.ItemCarrierComponentLookup.ContainsKey("Ch1Map1_key_1"));
            fixture.PressAThrough();
            fixture.MoveTo(6, 14);
            // Using the key at (6,14) opens the solitary confinement door and consumes the key, so
            // both are checked.
            fixture.Press(Keys.Enter);
            Assert.False(fixture.Key("DoorToSolitaryConfinement").IsDoorClosed());
            Assert.False(Map.Player.ItemCarrierComponentLookup.ContainsKey("Ch1Map1_key_1"));

            // the guard gives the gun, then unlocks the door to the cells
            Entity guard = fixture.Key("Guard");
            fixture.MoveTo(7, 9);
            // Talking to the guard starts a conversation. Stepping through it must hand over the
            // pistol and set the escort mission.
            fixture.Press(Keys.Enter);
            Assert.True(Map.Conversation.IsRunning);
            fixture.PressAThrough();
            Assert.True(Map.Player.WeaponsComponentLookup.HasWeapon("weapon_pistol"));
            Assert.Equal("Protect the prison guard", fixture.Mission());
            Entity door = fixture.Key("DoorUnlockedByGuard");
            // The guard walks to (2,6) on his own. Each pass moves the player between (7,10) and
            // (8,10), because i % 2 gives 7, 8, 7 and so on, then runs 10 frames. The loop stops
            // once the guard's tile is (2,6), or after 60 passes (600 frames); the assertions
            // below fail if he never arrived.
            for (int i = 0; i < 60 && guard.PositionTile != new Microsoft.Xna.Framework.Point(2, 6); i++)
            {
                fixture.MoveTo(7 + i % 2, 10);
                fixture.Frames(10);
            }
            Assert.False(door.IsDoorClosed());
            Assert.Equal(new Microsoft.Xna.Framework.Point(2, 6), guard.PositionTile);
        }

        /// <summary>
        /// Talks at (2,7), beside the guard, and clears what follows. The outcome depends on how
        /// many zombies are still alive, which the two tests below set up differently.
        /// </summary>
        void OpenTheCells()
        {
            fixture.MoveTo(2, 7);
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
        }

        [Fact]
        public void PrisonMap1FromTheCellToTheStairs()
        {
            ToTheCells();

            // "Open them now" once all but two zombies are shot through the bars
            List<Entity> zombies = new List<Entity>(GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENEMY]);
            zombies.GetRange(2, zombies.Count - 2).ForEach(fixture.Shoot);
            // With two zombies still alive, opening the cells gives the "Kill all the zombies"
            // mission instead of the keycard one.
            OpenTheCells();
            Assert.Equal("Kill all the zombies", fixture.Mission());
            foreach (Entity bars in GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.DOOR])
            {
                // Only doors whose names start with "door_bars_" must be open; any other door
                // passes whatever its state.
                Assert.True(!bars.Name.StartsWith("door_bars_") || !bars.IsDoorClosed());
            }
            // Copied again because the loop shoots while enumerating; the two spared zombies and
            // any others still listed are shot.
            foreach (Entity zombie in new List<Entity>(GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENEMY]))
            {
                fixture.Shoot(zombie);
            }
            Assert.Equal("Find the keycard and exit by the stairs", fixture.Mission());

            // the keycard from the dead guard, its code at the keypad
            fixture.MoveTo(20, 5);
            fixture.Press(Keys.Enter);
            // The code is the text between the first ": " and the next one, with trailing ')'
            // removed; a description ending "code: 4321)" gives "4321". This throws if the keycard
            // is missing or the description has no ": ".
            string code = Map.Player.ItemCarrierComponentLookup.Items.Find(i => i.Key == "Ch1Map1_keycard").Description.Split(": ")[1].TrimEnd(')');
            fixture.PressAThrough();
            fixture.MoveTo(22, 2);
            fixture.Press(Keys.Enter);
            Assert.True(Map.Panels[0].IsKeypad);
            // Picks a code certain to differ from the real one, so the keypad must answer "WRONG
            // CODE" and stay open for a second try.
            fixture.Type(code == "1111" ? "2222" : "1111");
            fixture.Press(Keys.Enter);
            Assert.Equal("WRONG CODE", Map.Panels[0].Message);
            fixture.Type(code);
            fixture.Press(Keys.Enter);
            // The right code closes the keypad panel, and only the next Enter on the same tile
            // opens the door.
            Assert.Empty(Map.Panels);
            fixture.Press(Keys.Enter);
            Assert.False(fixture.Key("DoorKeyPad").IsDoorClosed());

            // Stepping onto the exit tile and running two frames loads Ch1Map2; the keycard is
            // taken from the inventory on the way out.
            fixture.MoveTo(25, 1);
            fixture.Frames(2);
            Assert.Equal("Ch1Map2", Map.CurrentMap.Name);
            Assert.False(Map.Player.ItemCarrierComponentLookup.ContainsKey("Ch1Map1_keycard"));
        }

        [Fact]
        public void PrisonMap1CellsOpenedWhenEveryZombieIsShotThroughTheBars()
        {
            ToTheCells();
            // Shooting every zombie, the first two included, before the cells open skips the "Kill
            // all the zombies" step.
            new List<Entity>(GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENEMY]).ForEach(fixture.Shoot);
            OpenTheCells();
            Assert.Equal("Find the keycard and exit by the stairs", fixture.Mission());
        }
    
        string Passcode(string itemKey)
        {
            // Same extraction as in the first test. Find returns null when the player does not
            // hold itemKey, so the next access throws.
            string description = Map.Player.ItemCarrierComponentLookup.Items.Find(i => i.Key == itemKey).Description;
            return description.Split(": ")[1].TrimEnd(')');
        }

        [Fact]
        public void PrisonMap2ThroughTheCheckpointAndTheInjuredGuard()
        {
            // Starts straight on map 2 with nothing carried over from map 1, so this test picks up
            // its own keycard.
            fixture.StartMap("Ch1Map2");
            ItemCarrierComponent inventory = Map.Player.ItemCarrierComponentLookup;

            fixture.MoveTo(28, 32);
            fixture.Press(Keys.Enter);
            string code = Passcode("Ch1Map2_keycard");
            fixture.MoveTo(15, 23);
            fixture.Press(Keys.Enter);
            fixture.Type(code);
            fixture.Press(Keys.Enter);
            // The correct code uses up the keycard, and the checkpoint door opens only on the
            // following Enter.
            Assert.False(inventory.ContainsKey("Ch1Map2_keycard"));
            fixture.Press(Keys.Enter);
            Assert.False(fixture.Key("DoorSecurityCheckpoint").IsDoorClosed());

            fixture.MoveTo(10, 20);
            fixture.Press(Keys.Enter);
            Assert.True(inventory.ContainsKey("KeyGuardOfficeKey"));
            fixture.MoveTo(3, 19);
            fixture.Press(Keys.Enter);
            Assert.False(fixture.Key("DoorGuardOffice").IsDoorClosed());

            // he gives the key to the medical supplies and wants a health pack
            Entity guard = fixture.Key("GuardHiding");
            fixture.MoveTo(3, 15);
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
            Assert.Equal("Find a health pack for the guard", fixture.Mission());
            fixture.MoveTo(8, 19);
            fixture.Press(Keys.Enter);
            fixture.MoveTo(8, 15);
            fixture.Press(Keys.Enter);
            Assert.True(inventory.ContainsKey("item_health"));
            fixture.MoveTo(3, 15);
            // H uses the health pack on the guard beside the player. His injury must clear before
            // the next talk hands over the exit key.
            fixture.Press(Keys.H);
            Assert.False(guard.AwarenessComponentLookup.IsInjured());
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
            Assert.True(inventory.ContainsKey("KeyExitMap"));

            fixture.MoveTo(20, 6);
            fixture.Press(Keys.Enter);
            Assert.False(fixture.Key("DoorExitMap").IsDoorClosed());
            fixture.MoveTo(20, 1);
            fixture.Frames(2);
            Assert.Equal("Ch1Map3", Map.CurrentMap.Name);
        }

        [Fact]
        public void PrisonersWaitFollowOnOrderAndEscape()
        {
            fixture.StartMap("Ch1Map2");
            Entity prisoner = fixture.Key("PrisonerToSave_0");
            fixture.MoveTo(29, 29);
            // Enter at (29,29) comes first; after it, Enter at (2,26) opens the bars.
            fixture.Press(Keys.Enter);
            fixture.MoveTo(2, 26);
            fixture.Press(Keys.Enter);
            Assert.False(fixture.Key("door_bars_1").IsDoorClosed());
            fixture.MoveTo(1, 28);
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
            // After the talk at (1,28), both prisoners hold the Wait order.
            Assert.Equal(AIOrder.Wait, prisoner.AIOrder);
            Assert.Equal(AIOrder.Wait, fixture.Key("PrisonerToSave_1").AIOrder);

            // A again gives the order to follow; inside the stairwell they head for safety
            fixture.Press(Keys.Enter);
            // A second Enter while beside them switches the order to Follow.
            Assert.Equal(AIOrder.Follow, prisoner.AIOrder);
            // Achievement 17's progress is read before the escort so the test can check it falls
            // by exactly one. That happens when the prisoner reaches the stairwell and is deleted.
            int escortedBefore = GameBase.ptr.AchievementManager.GetFromIndex(17).ProgressRemaining;
            fixture.MoveTo(1, 26);
            fixture.MoveTo(22, 32);
            fixture.WaitFor(() => prisoner.State.IsDeleted);
            Assert.Equal(escortedBefore - 1, GameBase.ptr.AchievementManager.GetFromIndex(17).ProgressRemaining);
        }
    
        [Fact]
        public void PrisonMap3WithTheDoctorInTheDark()
        {
            fixture.StartMap("Ch1Map3");
            ItemCarrierComponent inventory = Map.Player.ItemCarrierComponentLookup;
            Entity zombie = fixture.Key("ZombieWithKeyToHospital");
            // The zombie must be dead before touching it and pressing Enter takes its key, which
            // then opens the hospital door.
            fixture.Shoot(zombie);
            fixture.Touch(zombie);
            fixture.Press(Keys.Enter);
            fixture.Touch(fixture.Key("DoorHospital"));
            fixture.Press(Keys.Enter);
            Assert.False(fixture.Key("DoorHospital").IsDoorClosed());

            // the lights go out, and the doctor leads to the staff offices
            Entity doctor = fixture.Key("Doctor");
            fixture.Touch(doctor);
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
            Assert.True(Map.CurrentMap.LightMaskActive);
            // The doctor walks off and can be talked to again only once the script allows it; by
            // then he must stand at (19,10).
            fixture.WaitFor(() => Map.CurrentMap.MapEventManager.CanConverse(doctor));
            Assert.Equal(new Microsoft.Xna.Framework.Point(19, 10), doctor.PositionTile);
            fixture.Touch(doctor);
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
            Assert.True(inventory.ContainsKey("item_flashlight"));
            Assert.False(fixture.Key("DoorGuardArea").IsDoorClosed());
            // A copied list, because every enemy left is shot inside the loop.
            foreach (Entity enemy in new List<Entity>(GameBase.ptr.EntityManagerContainer[(int)EntityManagerType.ENEMY]))
            {
                fixture.Shoot(enemy);
            }

            // the vaccine, for the player and then the guard
            fixture.Touch(doctor);
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
            // The mission only changes to "Talk to the doctor" some frames after the talk, so the
            // test waits before the talk that gives the vaccine.
            fixture.WaitFor(() => fixture.Mission() == "Talk to the doctor");
            fixture.Touch(doctor);
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
            Assert.True(inventory.ContainsKey("item_vaccine"));
            Entity guard = fixture.Key("GuardInfected");
            fixture.Touch(guard);
            // V uses the vaccine on the adjacent guard. His infection must clear before his
            // conversation sets the explosives mission.
            fixture.Press(Keys.V);
            Assert.False(guard.AwarenessComponentLookup.IsInfected);
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
            Assert.Equal("Find some explosives", fixture.Mission());

            fixture.Touch(fixture.Key("entityDoorArmoury"));
            fixture.Press(Keys.Enter);
            fixture.Touch(fixture.Key("entityCorpseWithC4Explosive"));
            fixture.Press(Keys.Enter);
            fixture.PressAThrough();
            // The corpse yields exactly three C4 charges.
            Assert.Equal(3, inventory.Count("item_explosive_c4"));
            Entity exit = fixture.Key("unlockedByC4");
            fixture.Touch(exit);
            fixture.Press(Keys.Enter);
            // Enter alone leaves this door shut; only C, which uses a charge, opens it.
            Assert.True(exit.IsDoorClosed());
            fixture.Press(Keys.C);
            Assert.False(exit.IsDoorClosed());
            fixture.MoveTo(2, 1);
            fixture.Frames(2);
            Assert.Equal("Ch1Map4", Map.CurrentMap.Name);
        }
    
        [Fact]
        public void PrisonYardEscapeCompletesTheChapter()
        {
            fixture.StartChapter(0);
            // The static mapToLoad makes the next frames switch straight to Ch1Map4 without
            // playing the earlier maps.
            _Core.Map.mapToLoad = "Ch1Map4";
            fixture.Frames(2);
            Assert.Equal("Ch1Map4", Map.CurrentMap.Name);
            // The map opens with a camera move, and the test waits for it to end; the doctor
            // already has a place to walk to.
            Assert.True(Map.IsCameraInterpolating());
            fixture.WaitFor(() => !Map.IsCameraInterpolating());
            Entity guard = fixture.Key("GuardMap3"), doctor = fixture.Key("DoctorMap3");
            Assert.NotEqual(Microsoft.Xna.Framework.Vector2.Zero, doctor.PositionToMoveTo);
            Assert.Contains("Escape before the airstrike", fixture.Mission());

            // the guard gets away, then the doctor is killed: only the doctor's bonus fails
            fixture.WaitFor(() =>
            {
                // Reset on every poll of the wait, for up to 2000 frames, so the player cannot die
                // before the guard has left the map.
                Map.Player.AwarenessComponentLookup.HitPoints = 100;   // the player holds out meanwhile
                return guard.State.IsDeleted;
            }, 2000);
            Map.Kill(doctor);
            // The mission text lists both bonuses. With the guard gone and the doctor killed, it
            // must end with the guard's line and then the doctor's marked as failed.
            Assert.EndsWith("Guard survives \nBonus : Doctor survives (FAILED)", Map.CurrentMap.MapEventManager.MissionTextInventory);

            // Reaching (2,4) ends the chapter. The HUD shows the three end texts, chapter index 1
            // unlocks, achievement 0 unlocks, and the tenth line of the save file reads "1".
            fixture.MoveTo(2, 4);
            fixture.Frames(2);
            List<string> hud = fixture.Texts((int)UiManager.ZOrder.Hud);
            Assert.Contains("Chapter completed", hud);
            Assert.Contains("Next chapter", hud);
            Assert.Contains("Main Menu", hud);
            DwGame game = fixture.Game;
            Assert.True(game.ChapterManager[1].unlocked);
            Assert.False(game.AchievementManager.GetFromIndex(0).Locked);
            Assert.Equal("1", System.IO.File.ReadAllLines(Storage.FileName("DeadWar"))[9]);

            // a trial sells nothing and stays on the chapter's end; Main Menu goes back
            int shown = Microsoft.Xna.Framework.GamerServices.Guide.MarketplaceShown;
            fixture.Press(Keys.Enter);
            Assert.Equal(shown + 1, Microsoft.Xna.Framework.GamerServices.Guide.MarketplaceShown);
            Assert.Equal(MapManager.State.ChapterCompleted, Map.state);
            fixture.Press(Keys.Escape);
            fixture.Frames(2);
            Assert.IsType<DwMainMenuScreen>(fixture.Game.ActiveScreen());
            // Relocked because the fixture and its game are shared with later tests, which would
            // otherwise find chapter index 1 open.
            game.ChapterManager[1].unlocked = false;
        }

        [Fact]
        public void PauseOffersResumeAndQuitAsksFirst()
        {
            fixture.StartMap("Ch1Map1");
            // Escape opens the options screen in its pause mode.
            fixture.Press(Keys.Escape);
            Assert.IsType<DwOptionsScreen>(fixture.Game.ActiveScreen());
            Assert.Equal(ScreenType.GamePause, fixture.Game.ActiveScreen().Type());

            // QUIT GAME is the last entry: B goes back, A quits
            fixture.Press(Keys.Up);
            fixture.Press(Keys.Enter);
            Assert.IsType<DwOptionsQuitConfirmationScreen>(fixture.Game.ActiveScreen());
            // Escape on the confirmation goes back to the pause options with QUIT GAME still
            // selected. The next Enter therefore reopens the confirmation, and the one after it
            // quits.
            fixture.Press(Keys.Escape);
            fixture.Frames(1);
            Assert.IsType<DwOptionsScreen>(fixture.Game.ActiveScreen());
            fixture.Press(Keys.Enter);
            fixture.Press(Keys.Enter);
            fixture.Frames(2);
            Assert.IsType<DwMainMenuScreen>(fixture.Game.ActiveScreen());
            // Quitting drops the game's MapManager entirely, not only the screen.
            Assert.Null(fixture.Game.MapManager);
        }

        [Fact]
        public void PauseResumes()
        {
            fixture.StartMap("Ch1Map1");
            fixture.Press(Keys.Escape);
            // Enter on the entry selected when the pause opens resumes play, bringing back the
            // chapter screen with the map playing.
            fixture.Press(Keys.Enter);
            fixture.Frames(1);
            Assert.IsType<DwChapterScreen>(fixture.Game.ActiveScreen());
            Assert.Equal(MapManager.State.Playing, Map.state);
        }

        [Fact]
        public void GameOverWhenThePlayerOrTheGuardDies()
        {
            fixture.StartMap("Ch1Map1");
            // Killing the escorted guard ends the game by itself, with a message naming him.
            Map.Kill(fixture.Key("Guard"));
            Assert.Equal(MapManager.State.GameOver, Map.state);
            Assert.Equal("Guard has died!", Map.FailMessage);

            // StartMap reloads the map so the second case starts from a live game.
            fixture.StartMap("Ch1Map1");
            Map.Damage(Map.Player, 1000);
            Assert.Equal(MapManager.State.GameOver, Map.state);
            // Game logic stops once the game is over; Enter then leads to the main menu after two
            // frames.
            Assert.False(Map.CanUpdateGameLogic());
            fixture.Press(Keys.Enter);
            fixture.Frames(2);
            Assert.IsType<DwMainMenuScreen>(fixture.Game.ActiveScreen());
        }
    }
}

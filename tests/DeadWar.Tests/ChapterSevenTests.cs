/*
 * Plays the first four maps of chapter seven through the shared GameFixture, checking missions,
 * doors, items and the next map after each. Heal, Kill and FightUntil keep the player alive and
 * armed while zombies from manager 6 are shot, either by name or all at once per frame. Reach runs
 * three frames and checks which map loaded. MiniMapPlayerPixels renders a frame off screen to tell
 * whether the minimap shows the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    [Collection("Game")]
    public class ChapterSevenTests
    {
        GameFixture fixture;

        public ChapterSevenTests(GameFixture _fixture)
        {
            fixture = _fixture;
        }

        MapManager Map { get { return fixture.Map; } }
        ItemCarrierComponent Inv { get { return Map.Player.ItemCarrierComponentLookup; } }
        /// <summary>
        /// Raw manager indexes: these tests take zombies from 6 and survivors from 7.
        /// </summary>
        List<Entity> List(int i) { return GameBase.ptr.EntityManagerContainer[i]; }

        /// <summary>
        /// Adds 500 rounds and resets hit points to 100. It runs before every shot so a long fight
        /// can neither empty the weapon nor kill the player.
        /// </summary>
        void Heal() { Map.Player.WeaponsComponentLookup.AddAmmo(500); Map.Player.AwarenessComponentLookup.HitPoints = 100; }

        void Kill(params string[] keys)
        {
            // Shoots only listed zombies that are still alive; ToList copies them first so the
            // manager may change while shooting.
            foreach (Entity z in List(6).Where(z => keys.Contains(z.Name) && z.IsAlive()).ToList())
            {
                Heal();
                fixture.Shoot(z);
            }
        }

        /// runs frames, shooting every zombie that has come in, until done
        void FightUntil(Func<bool> done, int maxFrames)
        {
            // Never moves the player. Zombies not yet updating are skipped until a later frame.
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                foreach (Entity z in List(6).Where(z => z.IsAlive() && z.State.CanUpdate).ToList())
                {
                    Heal();
                    fixture.Shoot(z);
                }
                fixture.Frames(1);
            }
            Assert.True(done(), "not done; mission: " + fixture.Mission());
        }

        void At(int x, int y) { fixture.MoveTo(x, y); fixture.Press(Keys.Enter); }

        void Reach(string next)
        {
            // Three frames give the exit time to load the next map before its name is compared.
            fixture.Frames(3);
            Assert.Equal(next, Map.CurrentMap.Name);
        }

        [Fact]
        public void Ch7Map1()
        {
            // Chapter index 6 starts Ch7Map1, just as index 0 starts Ch1Map1.
            fixture.StartChapter(6);
            Assert.Equal("Ch7Map1", Map.CurrentMap.Name);
            Assert.True(Map.Player.WeaponsComponentLookup.HasWeapon("weapon_m16"));
            List<Entity> survivors = List(7).Where(e => e.Name == "entitySurvivor").ToList();
            Assert.Equal(3, survivors.Count);
            Assert.All(survivors, s => Assert.True(s.IsWeaponUser()));
            Entity door = fixture.Key("entityDoorUniversityEntrance");
            At(14, 3);
            Assert.True(door.IsDoorClosed());
            fixture.WaitFor(() => List(6).Count > 0);
            Entity first = List(6)[0];
            // The first zombie must fall below 30 hit points within 3000 frames from the
            // survivors' fire alone.
            fixture.WaitFor(() => first.AwarenessComponentLookup.HitPoints < 30, 3000);    // the survivors' fire; the player has not shot
            fixture.MoveTo(12, 25);                                   // near the building the zombies come faster
            FightUntil(() => fixture.Mission() == "Talk to survivors", 6000);
            Assert.All(survivors, s => Assert.True(s.IsAlive()));
            fixture.Talk(survivors[0]);
            Assert.Equal("Enter the university", fixture.Mission());
            Assert.False(door.IsDoorClosed());

            // a survivor bitten in the fight turns and is shot: the others still head inside
            survivors[2].AwarenessComponentLookup.IsInfected = true;
            // With the countdown at 1 the infected survivor turns into an enemy almost at once; 10
            // frames are allowed.
            survivors[2].AwarenessComponentLookup.TimeUntilChangeIntoZombie = 1;
            fixture.WaitFor(() => survivors[2].IsEnemy(), 10);
            fixture.Shoot(survivors[2]);
            Assert.Equal("Enter the university", fixture.Mission());
            // After the turned survivor is shot, the mission is unchanged and the script still has
            // two exit tiles.
            Assert.Equal(2, Map.CurrentMap.MapEventManager.ExitTiles.Count);
            fixture.MoveTo(14, 2);
            fixture.MoveTo(14, 1);
            Reach("Ch7Map2");
        }

        /// <summary>
        /// Draws the map and HUD as the chapter screen does, off screen, and counts the red of the player's dot on the
        /// minimap in the bottom right corner.
        /// </summary>
        int MiniMapPlayerPixels()
        {
            GraphicsDevice device = fixture.Game.GraphicsDevice;
            // spriteBatch is a private instance field of GameBase, so it is read by reflection and
            // depends on that field name.
            SpriteBatch batch = (SpriteBatch)typeof(GameBase).GetField("spriteBatch", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(fixture.Game);
            // The target matches the game's resolution, and the using block disposes it once the
            // pixels are read.
            using (RenderTarget2D target = new RenderTarget2D(device, Resolution.Width, Resolution.Height))
            {
                device.SetRenderTarget(target);
                fixture.Game.SpriteBatchBegin();
                Map.Draw(batch);
                batch.End();
                // The render target is set back to null, the back buffer, before GetData reads the
                // drawn pixels.
                device.SetRenderTarget(null);
                Color[] pixels = new Color[Resolution.Width * Resolution.Height];
                target.GetData(pixels);
                // Index i is column i % Width and row i / Width, and only exact Color.Red pixels
                // in the last 300 columns and last 200 rows count. On a 1280 by 720 target, index
                // 769100 is column 1100 and row 600, so it is counted.
                return pixels.Where((c, i) => i % Resolution.Width > Resolution.Width - 300 && i / Resolution.Width > Resolution.Height - 200 && c == Color.Red).Count();
            }
        }

        [Fact]
        public void Ch7Map2()
        {
            fixture.StartMap("Ch7Map2");
            Assert.Equal("Speak to the police captain", fixture.Mission());
            // 70 frames let the fade in finish so the first count sees the full picture.
            fixture.Frames(70);                                       // the map's fade in
            // With no map item the minimap shows no player dot; red pixels appear once the captain
            // hands over item_map.
            Assert.Equal(0, MiniMapPlayerPixels());
            fixture.Talk(fixture.Key("entitySurvivorCanTalkTo_0"));
            Assert.Equal("Speak to the janitor", fixture.Mission());
            Assert.True(Inv.ContainsKey("item_map"));
            Assert.NotEqual(0, MiniMapPlayerPixels());
            At(27, 21);                                               // office door
            Assert.False(fixture.Key("office_door").IsDoorClosed());
            fixture.Talk(fixture.Key("entitySurvivorCanTalkTo_1"));
            Assert.Equal("Investigate the lecture theatres", fixture.Mission());
            // Same ": " extraction as in chapter one.
            string code = Inv.Items.Find(i => i.Key == "keycardName").Description.Split(": ")[1].TrimEnd(')');
            At(1, 14);                                                // teaching block keypad
            Assert.NotEmpty(Map.Panels);
            fixture.Type(code);
            fixture.Press(Keys.Enter);
            Assert.Empty(Map.Panels);
            // The correct code closes the keypad, but the door stays shut until the next Enter at
            // (1,14), which also uses up the keycard.
            Assert.True(fixture.Key("entityDoorTeachingBlock").IsDoorClosed());
            At(1, 14);
            Assert.False(Inv.ContainsKey("keycardName"));
            Reach("Ch7Map3");
        }

        [Fact]
        public void Ch7Map3()
        {
            fixture.StartMap("Ch7Map3");
            Assert.True(Map.CurrentMap.LightMaskActive);
            Entity exit = fixture.Key("entityDoorExit");
            At(39, 14);
            Assert.True(exit.IsDoorClosed());
            // Only these three zombies are shot here; the others are still alive at this point.
            Kill("zombie_1", "zombie_2", "zombie_7");
            At(11, 22);                                               // office door
            At(4, 19);                                                // the key cabinet
            Assert.True(Inv.ContainsKey("keyNameLectureTheatres"));
            At(30, 29);                                               // lecture theatre 2
            Assert.False(fixture.Key("entityDoorLectureTheatre2").IsDoorClosed());
            Kill("zombie_5", "zombie_6");
            At(35, 38);                                               // the dead caretaker
            Assert.True(Inv.ContainsKey("keyNameGeneratorRoom"));
            At(34, 9);                                                // generator room
            Assert.False(fixture.Key("entityDoorGeneratorRoom").IsDoorClosed());
            Assert.False(Inv.ContainsKey("keyNameGeneratorRoom"));
            At(33, 4);                                                // ACTIVATE GENERATOR
            Assert.Equal("Exit teaching block", fixture.Mission());
            // Once the generator runs, darkness must reach 0 within 200 frames.
            fixture.WaitFor(() => Map.CurrentMap.Darkness == 0, 200);
            At(39, 14);
            Reach("Ch7Map4");
        }

        [Fact]
        public void Ch7Map4()
        {
            fixture.StartMap("Ch7Map4");
            Entity door = fixture.Key("entityDoorStudentAccommodationBlock");
            At(1, 14);
            Assert.True(fixture.Key("entityDoorTeachingBlock").IsDoorClosed());
            At(8, 1);
            Assert.True(door.IsDoorClosed());
            // Read before the talk so the gift can be checked: 7 × 20 = 140 rounds more.
            int ammo = Map.Player.WeaponsComponentLookup.Ammo;
            fixture.Talk(fixture.Key("entitySurvivorCanTalkTo_0"));
            Assert.Equal("Head to the student accommodation block", fixture.Mission());
            Assert.True(Inv.ContainsKey("keyToStudentAccommodationName"));
            Assert.Equal(ammo + 7 * 20, Map.Player.WeaponsComponentLookup.Ammo);
            fixture.Talk(fixture.Key("entitySurvivorCanTalkTo_1"));
            // After the second survivor's talk, Enter at (8,1) opens the door and consumes the
            // key.
            At(8, 1);
            Assert.False(door.IsDoorClosed());
            Assert.False(Inv.ContainsKey("keyToStudentAccommodationName"));
            Reach("Ch7Map5");
        }
    }
}

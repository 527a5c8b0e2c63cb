/*
 * Checks gameplay rules on the first chapter-one map by driving the shared GameFixture. Each test
 * restarts the map through the constructor, then presses keys, moves the player, spawns entities
 * and runs frames before it asserts on map state. Small helpers turn tile coordinates into world
 * positions, find achievements by type, put the knife in the player's hand and measure the health
 * one bite takes. Some tests change game-wide state such as difficulty, and the difficulty test
 * puts its value back afterwards.
 */
using _Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    /// <summary>
    /// Every test class sits in the "Game" collection, so xUnit runs them one at a time; they all
    /// drive the same game through one fixture.
    /// </summary>
    [Collection("Game")]
    public class MapRuleTests
    {
        GameFixture fixture;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts on a freshly started
        /// Ch1Map1. Input waits until the player's state reports CanUpdate, because keys sent
        /// earlier would not reach the player.
        /// </summary>
        public MapRuleTests(GameFixture _fixture)
        {
            fixture = _fixture;
            fixture.StartMap("Ch1Map1");
            fixture.WaitFor(() => Map.Player.State.CanUpdate);
        }

        /// <summary>
        /// Read through the fixture on every access rather than kept in a field.
        /// </summary>
        MapManager Map
        {
            get { return fixture.Map; }
        }

        [Fact]
        public void LockedDoorNeedsItsKeyAndKeypadDoorItsCode()
        {
            Entity door = fixture.Key("DoorToSolitaryConfinement");
            // Touching the door and pressing Enter tries to open it; without the key it stays shut
            // and the newest notice must read LOCKED.
            fixture.Touch(door);
            fixture.Press(Keys.Enter);
            Assert.True(door.IsDoorClosed());
            Assert.Equal("LOCKED", Map.Notices[Map.Notices.Count - 1].Text);

            Entity keypad = fixture.Key("DoorKeyPad");
            fixture.Touch(keypad);
            fixture.Press(Keys.Enter);
            // The typed code is confirmed with Enter, and the final assert requires the keypad
            // door to stay closed with it.
            fixture.Type("0000");
            fixture.Press(Keys.Enter);
            // Escape must close every open panel, which is why Panels is empty afterwards.
            fixture.Press(Keys.Escape);
            Assert.Empty(Map.Panels);
            fixture.Press(Keys.Enter);
            Assert.True(keypad.IsDoorClosed());
        }

        [Fact]
        public void ConversationChoiceCallsItsOwnHandler()
        {
            // talk 2 of the guard: "Open them later" keeps the cells shut, "Yes" opens them
            Entity guard = fixture.Key("Guard");
            fixture.Touch(guard);
            fixture.Press(Keys.Enter);
            // Runs through the guard's first conversation so that his second one becomes
            // available.
            fixture.PressAThrough();
            // Walks the player back and forth between x 7 and x 8 on row 10 (i % 2 gives 7, 8, 7,
            // ...), with 10 frames per step. It stops after at most 60 steps or once the guard can
            // be talked to again.
            for (int i = 0; i < 60 && !Map.CurrentMap.MapEventManager.CanConverse(guard); i++)
            {
                fixture.MoveTo(7 + i % 2, 10);
                fixture.Frames(10);
            }
            fixture.MoveTo(2, 7);
            fixture.Press(Keys.Enter);
            // Advances the talk with Enter until it reaches the line that offers a second choice.
            while (Map.Conversation.CurrentLine.OnOption2 == null)
            {
                fixture.Press(Keys.Enter);
            }
            // Escape answers the choice instead of Enter. The cell door must stay shut and the
            // conversation must end.
            fixture.Press(Keys.Escape);
            Assert.True(fixture.Key("door_bars_1").IsDoorClosed());
            Assert.False(Map.Conversation.IsRunning);

            // Enter on the guard starts the question again, and Enter then accepts it, which must
            // open door_bars_1.
            fixture.Press(Keys.Enter);
            Assert.Equal("Do you want me to open the cells now?", Map.Conversation.CurrentLine.Text);
            fixture.Press(Keys.Enter);
            Assert.False(fixture.Key("door_bars_1").IsDoorClosed());
        }

        [Fact]
        public void TileEventsKeepTheirTilesWhenTheCallerReusesItsList()
        {
            // the script clears and refills one list for computer1, computer2 and examine_corpse
            fixture.MoveTo(9, 17);
            // The first computer's event must still show its own two pages.
            fixture.Press(Keys.Enter);
            Assert.Equal(2, Map.Panels[0].Pages.Count);
            fixture.PressAThrough();
            // The corpse tile's event must show a single page, not the pages of the event
            // registered before it.
            fixture.MoveTo(26, 18);
            fixture.Press(Keys.Enter);
            Assert.Single(Map.Panels[0].Pages);
        }

        [Fact]
        public void ZombiesBiteWhoeverIsInReachUnlessInvulnerable()
        {
            // the guard must survive: a zombie at his side kills him, once he can be hurt, and the mission fails
            Entity guard = fixture.Key("Guard");
            // While the guard is invulnerable, a zombie on his tile for 60 frames must leave his
            // hit points at their maximum.
            guard.Flags.Set(EntityFlag.INVULNERABLE, true);
            EntityFactory.CreateZombie(guard.PositionTile, 0);
            fixture.Frames(60);
            Assert.Equal(guard.AwarenessComponentLookup.MaxHitPoints, guard.AwarenessComponentLookup.HitPoints);
            guard.Flags.Set(EntityFlag.INVULNERABLE, false);
            // Once he can be hurt, the bites must kill him and end the map with his fail message
            // within the 1500 limit.
            fixture.WaitFor(() => Map.state == MapManager.State.GameOver, 1500);
            Assert.Equal("Guard has died!", Map.FailMessage);
        }

        [Fact]
        public void RemovingAnItemThePlayerLacksDoesNothing()
        {
            ItemCarrierComponent inventory = Map.Player.ItemCarrierComponentLookup;
            inventory.Add("item_health", 2);
            // Removing a key the player does not carry must not touch other stacks; the two health
            // items stay.
            inventory.Remove("KeyExitMap");
            Assert.Equal(2, inventory.Count("item_health"));
        }

        /// <summary>
        /// Converts a map tile to the matching world position.
        /// </summary>
        Vector2 World(int x, int y)
        {
            return Map.CurrentMap.MapToWorld(new Point(x, y));
        }

        /// <summary>
        /// Scans the achievements from index 0 and returns the first one whose type matches. The
        /// loop has no end condition, so the type must be present in the manager.
        /// </summary>
        Achievement Award(AchievementType type)
        {
            for (int i = 0; ; i++)
            {
                if (GameBase.ptr.AchievementManager.GetFromIndex(i).Type == type)
                {
                    return GameBase.ptr.AchievementManager.GetFromIndex(i);
                }
            }
        }

        /// <summary>
        /// Gives the knife and then presses E, at most four times, to cycle weapons until the knife
        /// is current. The assert stops the test if cycling never reached it.
        /// </summary>
        void HoldKnife()
        {
            Map.CurrentMap.MapEventManager.GiveKnifeToPlayer();
            for (int i = 0; i < 4 && Map.Player.WeaponsComponentLookup.CurrentWeapon != "item_knife"; i++)
            {
                fixture.Press(Keys.E);
            }
            Assert.Equal("item_knife", Map.Player.WeaponsComponentLookup.CurrentWeapon);
        }

        /// <summary>
        /// Sets the difficulty, fills the player's health and puts a zombie on the player's tile.
        /// It waits up to 60 for the first lost hit point and then kills the zombie so no further
        /// bite adds to the loss. For example, with 100 maximum and 92 left it returns 8.
        /// </summary>
        int HealthLostToABite(Difficulty difficulty)
        {
            GameBase.ptr.Difficulty = difficulty;
            AwarenessComponent health = Map.Player.AwarenessComponentLookup;
            health.HitPoints = health.MaxHitPoints;
            Entity zombie = EntityFactory.CreateZombie(Map.Player.PositionTile, 0);
            fixture.WaitFor(() => health.HitPoints < health.MaxHitPoints, 60);
            Map.Kill(zombie);
            return health.MaxHitPoints - health.HitPoints;
        }

        [Fact]
        public void BiteTakesLessHealthOnEasyThanOnHard()
        {
            // The chosen difficulty is saved and put back so later tests see the same setting.
            Difficulty chosen = GameBase.ptr.Difficulty;
            int easy = HealthLostToABite(Difficulty.Easy);
            int hard = HealthLostToABite(Difficulty.Hard);
            GameBase.ptr.Difficulty = chosen;
            // The message reports both losses if the assert fails.
            Assert.True(easy < hard, easy + " on EASY, " + hard + " on HARD");
        }

        [Fact]
        public void BiteInfectsWhoCanBeInfectedWhoFlashesTurnsGreenAndChanges()
        {
            // All three entities share tile (20, 21), so the zombie reaches whichever one it is
            // given as its target.
            Entity immune = Map.CreateEntity("npc", "immune", World(20, 21));
            immune.AwarenessComponentLookup.CanBeInfected = false;
            Entity human = Map.CreateEntity("npc", "human", World(20, 21));
            Entity zombie = Map.CreateEntity("zombie", "biter", World(20, 21));
            zombie.Target = immune;
            fixture.WaitFor(() => immune.AwarenessComponentLookup.HasBeenInjured, 120);
            // The immune one must be hurt but not infected.
            Assert.False(immune.AwarenessComponentLookup.IsInfected);
            zombie.Target = human;
            fixture.WaitFor(() => human.AwarenessComponentLookup.HasBeenInjured, 120);
            Assert.True(human.AwarenessComponentLookup.IsInfected);
            // The zombie is killed so that only the infection affects the human from here on.
            Map.Kill(zombie);

            System.Collections.Generic.HashSet<Color> colours = new System.Collections.Generic.HashSet<Color>();
            // Over 30 frames the infected human must show exactly two draw colours, meaning it
            // flashes between them.
            for (int i = 0; i < 30; i++)
            {
                fixture.Frames(1);
                colours.Add(human.GameDrawColor());
            }
            Assert.Equal(2, colours.Count);
            // With TimeUntilChangeIntoZombie set to 3000, the next frame must draw it light green,
            // and it must then become an enemy within 240. The immune one must not.
            human.AwarenessComponentLookup.TimeUntilChangeIntoZombie = 3000;
            fixture.Frames(1);
            Assert.Equal(Color.LightGreen, human.GameDrawColor());
            fixture.WaitFor(() => human.IsEnemy(), 240);
            Assert.False(immune.IsEnemy());
        }

        [Fact]
        public void KnifeKillsWithoutAmmunitionOrNoise()
        {
            HoldKnife();
            int ammo = Map.Player.WeaponsComponentLookup.Ammo;
            Entity zombie = Map.CreateEntity("zombie", "z", World(20, 21));
            // A knife hit must spend no ammunition and leave the player's noise timer at zero.
            fixture.Shoot(zombie);
            Assert.Equal(ammo, Map.Player.WeaponsComponentLookup.Ammo);
            Assert.Equal(0, Map.Player.AwarenessComponentLookup.AttractingAwarenessTime);
        }

        [Fact]
        public void UnsilencedShotDrawsFarZombiesSilencedOneDoesNot()
        {
            // The player is 25 tiles from the zombie and fires facing down, away from it, so only
            // the noise of the shot can move the zombie.
            Map.Player.Position = World(2, 21);
            Map.Player.Facing = new Vector2(0, 1);
            Entity far = Map.CreateEntity("zombie", "far", World(27, 21));
            Map.CurrentMap.MapEventManager.AddSilencer();
            // With the silencer held, the zombie must stay on its spawn position after 30 frames.
            Map.Fire(Map.Player);
            fixture.Frames(30);
            Assert.Equal(World(27, 21), far.Position);

            // Without the silencer the same shot must draw it toward the player, which lowers its
            // X.
            Map.Player.ItemCarrierComponentLookup.Remove("item_silencer");
            Map.Fire(Map.Player);
            fixture.Frames(30);
            Assert.True(far.Position.X < World(27, 21).X);
        }

        [Fact]
        public void FallenAllyIsRevivedInTimeAndDiesAfter()
        {
            Entity guard = fixture.Key("Guard");
            // 1000 damage kills the guard, but 60 frames later the map must still be playing, so
            // there is a window in which he can be saved.
            Map.Damage(guard, 1000);
            Assert.False(guard.IsAlive());
            fixture.Frames(60);
            Assert.Equal(MapManager.State.Playing, Map.state);

            // Progress on the fifty-revive award is read before the revive so the test can check
            // that it drops by one.
            int remaining = Award(AchievementType.reviveFiftyMembers).ProgressRemaining;
            Map.Player.ItemCarrierComponentLookup.Add("item_health");
            // Reviving with H uses the health item given just before. It must bring him back,
            // count toward the fifty-revive award and unlock the single-revive one.
            fixture.Touch(guard);
            fixture.Press(Keys.H);
            Assert.True(guard.IsAlive());
            Assert.Equal(remaining - 1, Award(AchievementType.reviveFiftyMembers).ProgressRemaining);
            Assert.False(Award(AchievementType.reviveOneMember).Locked);

            // After a second death with no revive, the map must fail within 600.
            Map.Damage(guard, 1000);
            fixture.WaitFor(() => Map.state == MapManager.State.GameOver, 600);
            Assert.Equal("Guard has died!", Map.FailMessage);
        }

        [Fact]
        public void StealthKnifeKillsAZombieThatHasNotNoticedThePlayer()
        {
            HoldKnife();
            // Stealth is switched on and Z is pressed before any knife attack.
            Map.EnableStealth = true;
            fixture.Press(Keys.Z);
            int remaining = Award(AchievementType.stealthKillFifty).ProgressRemaining;

            // from behind: it looks down, the player comes from above
            Entity unaware = Map.CreateEntity("zombie", "unaware", World(20, 21));
            // The player stands 36 units above the zombie and faces down toward it.
            Map.Player.Position = unaware.Position - new Vector2(0, 36);
            Map.Player.Facing = new Vector2(0, 1);
            Map.Fire(Map.Player);
            // That one attack must kill it outright and count one stealth kill.
            Assert.False(unaware.IsAlive());
            Assert.Equal(remaining - 1, Award(AchievementType.stealthKillFifty).ProgressRemaining);
            Assert.False(Award(AchievementType.stealthKillOne).Locked);

            // one that faces the player only takes a knife's cut
            Entity watcher = Map.CreateEntity("zombie", "watcher", World(24, 21));
            // This zombie faces up, toward the player. The same attack must leave it alive, and
            // the stealth count must not change.
            watcher.Facing = new Vector2(0, -1);
            Map.Player.Position = watcher.Position - new Vector2(0, 36);
            Map.Fire(Map.Player);
            Assert.True(watcher.IsAlive());
            Assert.Equal(remaining - 1, Award(AchievementType.stealthKillFifty).ProgressRemaining);
        }
    }
}

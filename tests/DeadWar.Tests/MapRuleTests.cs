using _Core;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    [Collection("Game")]
    public class MapRuleTests
    {
        GameFixture fixture;

        public MapRuleTests(GameFixture _fixture)
        {
            fixture = _fixture;
            fixture.StartMap("Ch1Map1");
            fixture.WaitFor(() => Map.Player.State.CanUpdate);
        }

        MapManager Map
        {
            get { return fixture.Map; }
        }

        [Fact]
        public void LockedDoorNeedsItsKeyAndKeypadDoorItsCode()
        {
            Entity door = fixture.Key("DoorToSolitaryConfinement");
            fixture.Touch(door);
            fixture.Press(Keys.Enter);
            Assert.True(door.IsDoorClosed());
            Assert.Equal("LOCKED", Map.Notices[Map.Notices.Count - 1].Text);

            Entity keypad = fixture.Key("DoorKeyPad");
            fixture.Touch(keypad);
            fixture.Press(Keys.Enter);
            fixture.Type("0000");
            fixture.Press(Keys.Enter);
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
            fixture.PressAThrough();
            for (int i = 0; i < 60 && !Map.CurrentMap.MapEventManager.CanConverse(guard); i++)
            {
                fixture.MoveTo(7 + i % 2, 10);
                fixture.Frames(10);
            }
            fixture.MoveTo(2, 7);
            fixture.Press(Keys.Enter);
            while (Map.Conversation.CurrentLine.OnOption2 == null)
            {
                fixture.Press(Keys.Enter);
            }
            fixture.Press(Keys.Escape);
            Assert.True(fixture.Key("door_bars_1").IsDoorClosed());
            Assert.False(Map.Conversation.IsRunning);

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
            fixture.Press(Keys.Enter);
            Assert.Equal(2, Map.Panels[0].Pages.Count);
            fixture.PressAThrough();
            fixture.MoveTo(26, 18);
            fixture.Press(Keys.Enter);
            Assert.Single(Map.Panels[0].Pages);
        }

        [Fact]
        public void ZombiesBiteWhoeverIsInReachUnlessInvulnerable()
        {
            // the guard must survive: a zombie at his side kills him, once he can be hurt, and the mission fails
            Entity guard = fixture.Key("Guard");
            guard.Flags.Set(EntityFlag.INVULNERABLE, true);
            EntityFactory.CreateZombie(guard.PositionTile, 0);
            fixture.Frames(60);
            Assert.Equal(guard.AwarenessComponentLookup.MaxHitPoints, guard.AwarenessComponentLookup.HitPoints);
            guard.Flags.Set(EntityFlag.INVULNERABLE, false);
            fixture.WaitFor(() => Map.state == MapManager.State.GameOver);
            Assert.Equal("Guard has died!", Map.FailMessage);
        }

        [Fact]
        public void RemovingAnItemThePlayerLacksDoesNothing()
        {
            ItemCarrierComponent inventory = Map.Player.ItemCarrierComponentLookup;
            inventory.Add("item_health", 2);
            inventory.Remove("KeyExitMap");
            Assert.Equal(2, inventory.Count("item_health"));
        }
    }
}

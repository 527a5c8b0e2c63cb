/*
 * Follows the game from launch: logo, then title, then main menu, then the controls entry and back
 * again.
 */
using _Core;
using _Game;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DeadWar.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        GameFixture fixture;

        public StartTests(GameFixture _fixture)
        {
            fixture = _fixture;
        }

        [Fact]
        public void StartShowsLogoThenTitleThenMainMenu()
        {
            fixture.RunUntil(ScreenType.MainMenu);
            // When the main menu screen first appears, no UI text is shown yet; Enter brings up
            // the title texts.
            Assert.Empty(fixture.Texts((int)GameScreenLayer.UIText));

            fixture.Press(Keys.Enter);

            Assert.Equal(new[] { "Dead", "War", "Version : 1.1" }, fixture.Texts((int)GameScreenLayer.UIText));

            // CONTROLS is the fourth entry: NEW GAME, BUY FULL GAME, OPTIONS, CONTROLS
            fixture.Press(Keys.Down);
            fixture.Press(Keys.Down);
            fixture.Press(Keys.Down);
            fixture.Press(Keys.Enter);
            Assert.Equal(ScreenType.OPTION, fixture.Game.ActiveScreen().Type());

            // Escape must return to the main menu, whose title text must show again.
            fixture.Press(Keys.Escape);
            fixture.RunUntil(ScreenType.MainMenu);
            Assert.Contains("Dead", fixture.Texts((int)GameScreenLayer.UIText));
        }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using _Game;

namespace _Core
{
    /// <summary>
    /// Trial mode and buying the full game, through the marketplace guide.
    /// </summary>
    public static class Purchase
    {
        public static bool IsTrialMode()
        {
            return Guide.IsTrialMode || GameSettings.simulatedTrialMode;
        }

        public static bool CanPlayerBuyGame(PlayerIndex player)
        {
            return IsTrialMode();
        }

        public static void ShowPurchaseScreen(PlayerIndex player)
        {
            Guide.ShowMarketplace(player);
        }
    }
}

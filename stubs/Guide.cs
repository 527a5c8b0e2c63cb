// Stand-in for the XNA marketplace (Microsoft.Xna.Framework.GamerServices), which MonoGame lacks.
// It sells nothing: the game is a trial (unpaid), and only a test's own call changes that.
using Microsoft.Xna.Framework;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        static bool paid;

        public static bool IsTrialMode
        {
            get { return !paid; }
        }

        /// <summary>
        /// Shows the marketplace; nothing can be bought here.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            MarketplaceShown++;
        }

        public static int MarketplaceShown { get; private set; }

        /// <summary>
        /// For tests only: the game counts as paid (or not).
        /// </summary>
        public static void SetPaidForTest(bool value)
        {
            paid = value;
        }
    }
}

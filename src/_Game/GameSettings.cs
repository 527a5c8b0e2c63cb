using System;

namespace _Game
{
    /// <summary>
    /// If a game is located within a larger game then you will have to manually change the export script
    /// to save tile layers in the correct folder.
    /// E.g. Dead War also contains Dead War 2.
    /// Ensure exported layers go to the correct location.
    /// </summary>
    public class GameSettings
    {
        public enum Game // must be in same order as Wave
        {
            DeadWar,
            DeadWar2,
            DeadWar3,
            DeadWarTrilogy,
            HalloweenScream,
            PirateAdventure,
            ChristmasCarnage,
            AnimTest,
        }

        public static string getGameFileName(int i)
        {
            // Example: gameName "Dead War" with i = 3 gives "Dead War_3".
            return gameName + "_" + i;
        }

        public static Game game = Game.DeadWar;
        /// <summary>
        /// Set separately from game; nothing here keeps the two consistent.
        /// </summary>
        public static string gameName = "Dead War";

        // changes whenever game files change
        public static int gameVersion = 0;
        public static int gameVersionMinor = 0;

        // for testing
        public static bool simulatedTrialMode = false;
    }

    internal static class Program
    {
        private static void Main()
        {
            switch (GameSettings.game)
            {
                case GameSettings.Game.DeadWar:
                case GameSettings.Game.DeadWar2:
                case GameSettings.Game.DeadWar3:
                case GameSettings.Game.DeadWarTrilogy:
                    try
                    {
                        using (var game = new DwGame())
                        {
                            game.Run();
                        }
                    }
                    catch (Exception e)
                    {
                        // Reached only if DwGame construction or Run throws; an exception from the
                        // error handler itself is not caught.
                        using (var game = new _Core.MyErrorHandler(e))
                        {
                            game.Run();
                        }
                    }

                    break;
                // Every other game value ends up here, so Main returns without starting anything.
                default:
                    break;
            }
        }
    }
}

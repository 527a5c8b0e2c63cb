namespace _Core
{
    /// <summary>
    /// The in-game HUD panel.
    /// </summary>
    public class InGamePanel
    {
        public static int NpcEntityManagerIndex = 7;
    }
}

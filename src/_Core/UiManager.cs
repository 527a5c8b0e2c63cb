namespace _Core
{
    /// <summary>
    /// The in-game UI layers.
    /// </summary>
    public class UiManager
    {
        public enum ZOrder
        {
            ShadowHud = 10,
            Hud = 13,
            Overlay = 14
        }
    }
}

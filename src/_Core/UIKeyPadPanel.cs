namespace _Core
{
    /// <summary>
    /// The keypad of a locked door.
    /// </summary>
    public class UIKeyPadPanel
    {
        public static int GetRandomPasscode()
        {
            return GameBase.ptr.Rand.GetInt(1000, 10000);
        }
    }
}

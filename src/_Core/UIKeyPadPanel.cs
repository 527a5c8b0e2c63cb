using System;

namespace _Core
{
    /// <summary>
    /// The keypad panel of keypad doors.
    /// </summary>
    public class UIKeyPadPanel
    {
        public static int GetRandomPasscode()
        {
            throw new NotImplementedException("UIKeyPadPanel.GetRandomPasscode");
        }
    }
}

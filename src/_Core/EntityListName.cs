namespace _Core
{
    /// <summary>
    /// Named list indices: 27, the last of the 28 lists, is the one GameBase draws after all
    /// screens.
    /// </summary>
    public enum EntityListName
    {
        Operative = 7,
        Foreground = 27,
    }
}

namespace _Core
{
    /// <summary>
    /// Names for container lists 7, 20 and 21.
    /// </summary>
    public enum EntityManagerName
    {
        ALLIES = 7,
        PANELS = 20,
        PANELS_UI_BUTTON = 21,
    }
}

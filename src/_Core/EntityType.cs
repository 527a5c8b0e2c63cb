namespace _Core
{
    /// <summary>
    /// List indices named by entity kind; 6 and 7 are enemies and player.
    /// </summary>
    public enum EntityType
    {
        Enemy = 6,
        Player = 7,
        ScreenPopups = 22,
        ScreenPopupsText = 23,
    }
}

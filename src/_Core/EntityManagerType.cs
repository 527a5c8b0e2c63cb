namespace _Core
{
    /// <summary>
    /// Aliases for container indices; several names share the values 5, 6 and 7.
    /// </summary>
    public enum EntityManagerType
    {
        DOOR = 5,
        DOORS = 5,
        Obstacles = 5,
        ENEMY = 6,
        ZOMBIES = 6,
        ENTITIES = 7,
        UI = 17,
        UI_GameScreen = 18,
        UI_Static = 19,
    }
}

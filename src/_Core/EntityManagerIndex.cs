namespace _Core
{
    /// <summary>
    /// Named container indices; 6 and 7 match the enemy and ally lists.
    /// </summary>
    public enum EntityManagerIndex
    {
        Enemies = 6,
        Allies = 7,
        UI = 24,
    }
}

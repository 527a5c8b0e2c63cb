namespace _Core
{
    /// <summary>
    /// Group values equal to container list indices 6 and 7.
    /// </summary>
    public enum EntityGroup
    {
        EnemyZombie = 6,
        SurvivorCanTalkTo = 7,
    }
}

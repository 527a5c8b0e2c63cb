namespace _Core
{
    /// <summary>
    /// Orders of the AI. Idle is the default; the scripts read a follower's order under another name than the one they set.
    /// </summary>
    public enum AIOrder
    {
        Idle,
        Attack,
        Complex,
        DoNothing,
        ExitMapTiles,
        Follow,
        FollowEntity,
        FollowMe,
        HEAL,
        HEALED,
        Hibernate,
        HoldPosition,
        IdlePatrol,
        JoinPlayer,
        LookOutForPlayerInteraction,
        MoveTo,
        MoveToPosition,
        ORDER_DEFEND_THEN_ROAM,
        ORDER_MOVETO,
        ORDER_NONE,
        Patrol,
        RUN_AWAY,
        RunToPosition,
        SearchArea,
        SetState,
        SneakTo,
        Stay,
        Stop,
        Wait,
        None = Follow,
        NONE = HEAL,
        FollowPlayer = JoinPlayer,
    }
}

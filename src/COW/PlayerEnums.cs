namespace COW
{
    /// <summary>Teams of a match.</summary>
    public enum ETeamID
    {
        Invalid = 0,
        Team1 = 1,
        Team2 = 2,
        kPlayer = Team1,
        kCollaborator = Team2,
    }

    /// <summary>
    /// The player's skills; the order of PlayerSkillSet's level rows (0..10).
    /// </summary>
    public enum EPlayerSkillType
    {
        Character = 0,
        Veggies,
        Fruit,
        Tree,
        Flower,
        Axe,
        Mine,
        Fishing,
        Fight,
        Cook,
        Forge,
    }

    /// <summary>Kinds of player requests handled by the behaviour tree.</summary>
    public enum EPlayerRequestType
    {
        WALKING = 0,
        JUMP,
        CROUCH,
        DOACTION,
        SWAPWEAPON,
        FIRE,
        RELOADWEAPON,
    }

    /// <summary>State asked for a HUD part; ON and Appearing are other names of Enable.</summary>
    public enum EHudPartState
    {
        NotSet = 0,
        Enable,
        Disable,
        Hide,
        ON = Enable,
        Appearing = Enable,
    }

    /// <summary>Events of an attackable entity; indexes its 4 event slots.</summary>
    public enum AttackableEventType
    {
        OnRespawn = 0,
    }

    /// <summary>How a moving object travels.</summary>
    public enum EMovingType
    {
        StraightLine = 0,
        Parabola,
        FollowPlayer,
        TraceNeareastPlayer,
    }

    /// <summary>Part of the body a hit collider covers.</summary>
    public enum EColliderType
    {
        Limb = 0,
    }

    /// <summary>Group a hit belongs to.</summary>
    public enum EHitGroup
    {
        Default = 0,
    }

    /// <summary>Kind of damage (no kind is named yet).</summary>
    public enum EDamageType
    {
    }

    /// <summary>Rune kind, parsed by name from the rune table (no kind is named yet).</summary>
    public enum RuneType
    {
    }

    /// <summary>Rune effect, parsed by name from the rune table (no effect is named yet).</summary>
    public enum RuneEffectType
    {
    }
}

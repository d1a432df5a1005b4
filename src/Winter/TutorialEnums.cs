namespace Winter
{
    /// <summary>
    /// The tutorials. The first ones index TutorialDirector.TutorialResIDs (one prefab each); the
    /// pickup and throw ones are only flags. The name is the PlayerPrefs key of its done flag.
    /// </summary>
    public enum ETutorialType
    {
        Invalid = -1,
        Tutorial_0 = 0,
        Tutorial_Cave_,
        Tutorial_Fishing_,
        Tutorial_Barn_,
        Tutorial_Egg_,
        Tutorial_SkillBook_,
        Tutorial_EnterBigMarket_,
        Tutorial_HoldWaterCan_,
        Tutorial_HoldAxe_,
        Tutorial_GetGoldTree_,
        Tutorial_OpenRank_,
        Tutorial_EnterFriendZone_,
        Tutorial_HoldHammer_,
        Tutorial_PickupItem_,
        Tutorial_PickupFurniture_,
        Tutorial_ThrowToFurniture_,
        TUTORIAL_COUNT,
    }

    /// <summary>Kind of a tutorial job.</summary>
    public enum ETutorialJobType
    {
        Invalid = 0,
        Player_Move,
        Player_Move_Controlled,
        NPC_Move,
        Dialog,
        RCommand,
        UI_Event,
    }

    /// <summary>UI operation a tutorial UI-event job asks for.</summary>
    public enum ETUT_UIOperation
    {
        StoryTelling = 0,
        /// <summary>The navigation panel with the job's tip text.</summary>
        Navigation = 1,
    }

    /// <summary>
    /// The interaction a tutorial job waits for; the same numbering as EInteractType.
    /// </summary>
    public enum ETutorialInteraction
    {
        None = EInteractType.None,
        OnDefault = EInteractType.OnDefault,
        OnGrow = EInteractType.OnGrow,
        OnSpawn = EInteractType.OnSpawn,
        OnDead = EInteractType.OnDead,
        OnCollect = EInteractType.OnCollect,
        OnSpawnPickup = EInteractType.OnSpawnPickup,
        OnFreeHand = EInteractType.OnFreeHand,
        OnThrowItem = EInteractType.OnThrowItem,
        OnDrop = EInteractType.OnDrop,
        OnHoe = EInteractType.OnHoe,
        OnIrrigate = EInteractType.OnIrrigate,
        OnFertilize = EInteractType.OnFertilize,
        OnAxe = EInteractType.OnAxe,
        OnPickaxe = EInteractType.OnPickaxe,
        OnSickle = EInteractType.OnSickle,
        OnGeneral = EInteractType.OnGeneral,
        OnAttacked = EInteractType.OnAttacked,
        OnAttack = EInteractType.OnAttack,
        OnMaxImpression = EInteractType.OnMaxImpression,
        OnSow = EInteractType.OnSow,
    }
}

namespace Winter
{
    /// <summary>
    /// What happens to an interact entity. The values from OnDefault to OnMaxImpression index
    /// InteractStage's handler array (19 entries); a policy returns None to let the next policy
    /// run, Break to stop the chain, or the interaction to run next.
    /// </summary>
    public enum EInteractType
    {
        Break = -2,
        None = -1,
        OnDefault = 0,
        OnGrow = 1,
        OnSpawn = 2,
        OnDead = 3,
        OnCollect = 4,
        OnSpawnPickup = 5,
        OnFreeHand = 6,
        OnThrowItem = 7,
        OnDrop = 8,
        OnHoe = 9,
        OnIrrigate = 10,
        OnFertilize = 11,
        OnAxe = 12,
        OnPickaxe = 13,
        OnSickle = 14,
        OnGeneral = 15,
        OnAttacked = 16,
        OnAttack = 17,
        OnMaxImpression = 18,
        OnSow = 19,
        Max = 20,

        // Other names of the same interactions.
        ETap = OnGrow,
        OnStopHold = OnDrop,
    }

    /// <summary>Events an InteractEntity raises; indexes its 8 event slots.</summary>
    public enum EInteractEventType
    {
        EOnSpawn = 0,
        EOnChangeStage = 1,
        EOnInteracted = 2,
        EOnDead = 3,
        EOnCollisionEnter = 4,
        EOnCollisionExit = 5,
        EOnTriggerEnter = 6,
        EOnTriggerExit = 7,
    }

    /// <summary>Kind of interact entity, named by the "type" column of its data.</summary>
    public enum EInteractEntityType
    {
        ENone = 0,
        EPlant,
        ETree,
        EMineral,
        EFurniture,
        EAnimal,
        EMonster,
    }

    /// <summary>Where a buff comes from.</summary>
    public enum EInteractBuffSource
    {
        NotSet = 0,
        CharLevel = 1,
    }

    /// <summary>What a pickup or spawned creature is.</summary>
    public enum EPickupType
    {
        EItem = 0,
        EAnimal,
        EMonster,
    }

    /// <summary>Ranges of the global unique ids (see SaveLoadManager.GlobalUniqueIDStarts).</summary>
    public enum EGlobalUniqueIDType
    {
        UniqueIDType_Invalid = -1,
        UniqueIDType_Field = 0,
        UniqueIDType_Furniture = 1,
        UniqueIDType_Mineral = 2,
        UniqueIDType_Building = 3,
        UniqueIDType_Animal = 4,
        UniqueIDType_Pickup = 5,
        UniqueIDType_ClientPickup = 6,
        Animal = UniqueIDType_Animal,
    }

    /// <summary>States of an animal's AI.</summary>
    public enum EAnimalState
    {
        Idle = 0,
        Controlled,
        WanderAround,
        ChaseAttackTarget,
        Attack,
        Output,
        KnockedBack,
        SetFree,
        NetworkMove,
    }

    /// <summary>How an animal's impression was raised.</summary>
    public enum EAnimalImpressionMethod
    {
        Feed = 0,
    }

    /// <summary>States of an offline NPC's AI.</summary>
    public enum ENPCState
    {
        Idle = 0,
        Move,
    }

    /// <summary>How heavy a falling pickup is.</summary>
    public enum EFallingClass
    {
        General = 0,
        Light,
        Heavy,
    }
}

/*
 * Holds the numeric codes the message layer agrees on: error codes, IDs for the match's UDP
 * channel, request kinds for the HTTP and TCP services, and small enums for notices, store tags,
 * rankings and purchase errors. Nothing here keeps state or runs logic. Other code compares or
 * casts against these numbers, so each value is fixed by whatever reads or writes it. Several
 * numbers appear more than once, inside ServiceMessageError and across types, so a bare code only
 * has meaning together with the request or type it came from.
 */
namespace message
{
    /// <summary>
    /// These are uint constants rather than an enum, so callers compare them against raw numbers.
    /// The values in the 400s reuse the standard HTTP status codes 400, 401, 403 and 404.
    /// </summary>
    public static class ServiceMessageError
    {
        /// <summary>
        /// Login_BadRequest and Register_StatusBadRequest are both 400. A 400 therefore tells login
        /// and register failures apart only by which request produced it.
        /// </summary>
        public const uint Login_BadRequest = 400;
        public const uint Login_Forbidden = 403;
        public const uint Login_UserNotExisted = 404;

        public const uint Register_StatusBadRequest = 400;

        public const uint Login_StatusUnauthorized = 401;

        /// <summary>
        /// 900 lies outside the 100 to 599 range HTTP uses for status codes, so it cannot be
        /// mistaken for one of the status values above.
        /// </summary>
        public const uint InvalidMsdkErrorCode = 900;

        /// <summary>
        /// This shares 404 with Login_UserNotExisted. A switch over uint codes cannot list both as
        /// case labels, because C# rejects duplicate constant cases.
        /// </summary>
        public const uint Match_Result_NoResultFound = 404;
    }
    /// <summary>
    /// The uint backing type lets a uint ID be cast straight to this enum. C# does not check that
    /// cast, so an ID not listed here still yields a value; it needs Enum.IsDefined or a default
    /// branch to be caught.
    /// </summary>
    internal enum MatchUDPMessageID : uint
    {
        /// <summary>
        /// IDs 100 to 119 form the first block. The trailing comments name the message types
        /// carried under each ID, one per direction where two are given.
        /// </summary>
        RUDP_JOIN_MATCH = 100,  // JoinMatchC2S/JoinMatchS2C
        RUDP_PLAYER_JOIN = 101, // PlayerJoinS2C
        RUDP_PLAYER_JOIN_DONE = 102, // PlayerJoinDoneC2S
        RUDP_PLAYER_QUIT = 103, // PlayerQuitS2C
        RUDP_PLAYER_MAP_CHANGE = 104,   // PlayerMapChangeS2C
        RUDP_MATCH_START = 105, // MatchStartS2C
        RUDP_MATCH_END = 106,   // MatchEndS2C
        RUDP_START_FIRE = 107,  // PlayerStartFireC2S/PlayerStartFireS2C
        RUDP_START_FIRE_PARAMED = 108,  // PlayerStartFireParamedC2S/PlayerStartFireParamedS2C
        RUDP_STOP_FIRE = 109,   // PlayerStopFireC2S/PlayerStopFireS2C
        RUDP_TAKE_DAMAGE = 110, // PlayerTakeDamageC2S/PlayerTakeDamageS2C
        RUDP_DEAD = 111,    // PlayerDeadC2S/PlayerDeadS2C
        RUDP_BATTLE_START = 112,    // PlayerBattleStartC2S/PlayerBattleStartS2C
        RUDP_BIND_PRI = 113,    // PlayerBindPRIC2S
        RUDP_PLAYER_RESPAWN = 114,  // PlayerRespawnC2S/PlayerRespawnS2C
        RUDP_ADD_AI = 115,  // AddAIS2C
        RUDP_DEL_AI = 116,  // DelAIS2C
        RUDP_SET_REP_DATA_U16 = 117,    // SetRepDataU16C2S
        RUDP_SEND_MESSAGE = 118,    // SendRoomMessageC2S/RecvRoomMessageS2C
        RUDP_DELAY_GAMEEND = 119,   // DelayGameEndS2C
        /// <summary>
        /// A second block starts at 500, leaving 120 to 499 unassigned. C# accepts duplicate enum
        /// values without complaint, so a new ID must be checked by hand against the numbers
        /// already taken.
        /// </summary>
        RUDP_VAR_SYNC_PRI_DATA = 500,
        RUDP_VAR_SYNC_GRI_DATA = 501,
        RUDP_PLAYER_INVENTORY_CURRENT_SLOT = 502,   // PlayerInventoryCurSlotC2S/PlayerInventoryCurSlotS2C
        RUDP_PLAYER_INVENTORY_CHANGE = 503, // PlayerInventoryChangeS2C
        RUDP_PLAYER_INVENTORY_DURABILITY_NTF = 504, // PlayerInventoryDurabilityNTFS2C
        RUDP_PLAYER_USE_AFFECT_NTF = 505,   // PlayerUseAffectNTFS2C
        RUDP_PLAYER_USE_AFFECT_LIST_NTF = 506,  // PlayerUseAffectListNTFS2C
        RUDP_PLAYER_USE_AFFECT_BY_ID_NTF = 507, // PlayerUseAffectByIDNTFS2C
        RUDP_FURNITURE_INVENTORY_CHANGE_NTF = 508,  // FurnitureInventoryChangeNTFS2C
        RUDP_FIRE_PICKUP = 509, // FirePickUpC2S/PickUpS2C
        RUDP_FIRE_DROP = 510,   // FireDropC2S/FireDropS2C
        RUDP_FIRE_COLLECT = 511,    // FireCollectC2S/FireCollectS2C
        RUDP_FIRE_USE = 512,    // FireUseC2S/FireUseS2C
        RUDP_FIRE_FISHING = 513,    // FireFishingC2S/FireFishingS2C
        RUDP_PICKUP_PICK_END = 514, // PickUpPickEndC2S/PickUpPickEndS2C
        RUDP_PICKUP_DROP_END = 515, // PickUpDropEndC2S/PickUpDropEndS2C
        RUDP_PICKUP_ATTACH_INTERACT = 516,  // PickUpAttachInteractC2S/PickUpAttachInteractS2C
        RUDP_PICKUP_DEATTACH_INTERACT = 517,    // PickUpDeattachInteractC2S/PickUpDeattachInteractS2C
        RUDP_PICKUP_LANDED_NTF = 518,   // PickUpLandedNTFS2C
        RUDP_INVENTORY_ITEM_PICK_END = 519, // InventoryPickEndC2S/InventoryPickEndS2C
        RUDP_INVENTORY_ITEM_DROP_END = 520, // InventoryDropEndC2S/InventoryDropEndS2C
        /// <summary>
        /// RUDP_PLAYERINVENTORY_FULL (521) and RUDP_PLAYER_INVENTORY_FULL (597) differ by one
        /// underscore but are separate IDs with separate message types. Picking the wrong name
        /// sends or matches a different number.
        /// </summary>
        RUDP_PLAYERINVENTORY_FULL = 521,    // PlayerInventoryFullS2C
        RUDP_INTERACT_ENTITY_SPAWN_FIELD = 522, // SpawnFieldC2S/SpawnFieldS2C
        RUDP_INTERACT_ENTITY_SPAWN_FURNITURE = 523, // SpawnFurnitureC2S/SpawnFurnitureS2C
        RUDP_INTERACT_ENTITY_SPAWN_MINERAL = 524,   // SpawnMineralC2S/SpawnMineralS2C
        RUDP_INTERACT_ENTITY_SPAWN_ANIMAL = 525,    // SpawnAnimalC2S/SpawnAnimalS2C
        RUDP_INTERACT_ENTITY_SPAWN_BUILDING = 526,  // SpawnBuildingC2S/SpawnBuildingS2C
        RUDP_WILDFISH_FISHERMAN_INFO = 527, // WildfishFishermanInfoNTFS2C
        RUDP_WILDFISH_STATE = 528,  // WildfishStateNTFS2C
        RUDP_SPAWN_WILDFISH = 529,  // SpawnWildfishNTFS2C
        RUDP_WILDFISH_REMOVE = 530, // WildfishRemoveNTFS2C
        RUDP_FISH_SUCCESS = 531,    // FishSuccessC2S/FishSuccessS2C
        RUDP_FISH_FAILED = 532, // FishFailedC2S/FishFailedS2C
        RUDP_SPAWN_PICKUP_STATIC = 533, // SpawnPickUpStaticS2C
        RUDP_SPAWN_PICKUP_DYNAMIC = 534,    // SpawnPickUpDynamicS2C
        RUDP_ANIMAL_OUTPUT_START = 535, // AnimalOutputStartC2S/AnimalOutputStartS2C
        RUDP_ANIMAL_OUTPUT_END = 536,   // AnimalOutputEndC2S/AnimalOutputEndS2C
        RUDP_ANIMAL_SET_FREE_START = 537,   // AnimalSetFreeStartC2S/AnimalSetFreeStartS2C
        RUDP_ANIMAL_SET_FREE_STOP = 538,
        RUDP_ANIMAL_EAT = 539,  // AnimalEatC2S/AnimalEatS2C
        RUDP_ANIMAL_IMPRESSION = 540,   // AnimalImpressionC2S/AnimalImpressionS2C
        RUDP_FIELD_DIE = 541,   // FieldDieC2S/FieldDieS2C
        RUDP_INTERACTION_PLAYER = 542,  // PlayerInteractionC2S/PlayerInteractionS2C
        RUDP_INTERACTION_PLAYER_LIST = 543, // PlayerInteractionListNTFS2C
        RUDP_INTERACTION_ITEM = 544,    // ItemInteractionC2S/ItemInteractionS2C
        RUDP_INTERACT_ENTITY_SPAWN_NTF = 545,   // InteractEntitySpawnNTFS2C
        RUDP_INTERACT_ENTITY_STAGE_CHANGE = 546,    // InteractEntityStageChangeNTFS2C
        RUDP_INTERACT_ENTITY_DIE = 547, // InteractEntityDieNTFS2C
        RUDP_3P_CURRENT_ITEM = 548, // PlayerCurrentItemNTFS2C
        RUDP_PLAYER_INVENTORY_CHANGE_NTF = 549, // PlayerInventoryChangeNTFS2C
        RUDP_INISTATE_MAP = 550,    // InistateMapNTFS2C
        RUDP_OFFLINE_EARNINGS_NTF = 551,    // OfflineEarningsNTFS2C
        RUDP_STORAGE_FULL_NTF = 552,    // StorageFullNTFS2C
        RUDP_ADD_BUFF_NTF = 553,    //AddBuffNTF
        RUDP_REMOVE_BUFF_NTF = 554, // RemoveBuffNTF
        RUDP_INISTATE_GROUNDINFO_NTF = 555,
        RUDP_GROUND_UPDATE_NTF = 556,   // GroundUpdateNTFS2C
        RUDP_WATERCAN_FILLED_NTF = 557, // WaterCanFilledNTFS2C
        RUDP_HOMEINFO_NTF = 558,    // HomeInfoNTFS2C
        RUDP_DROP_BUILDING = 559,   // DropBuildingC2S/DropBuildingS2C
        RUDP_CHANGE_BUILDING_MAP_NTF = 560, // ChangeBuildingMapNTF
        RUDP_SET_NICK_NAME_NTF = 561,   // SetNickNameNTFS2C
        RUDP_UPDATE_EXP_NTF = 562,  // UpdateExpNTFS2C
        RUDP_PICKUP_TOUCH_INTERACT_NTF = 563, // PickUpTouchInteractNTFS2C
        RUDP_PICKUP_DIE = 564,  // PickUpDieS2C
        RUDP_PlayerShow_Dance = 565,
        RUDP_PlayerShow_Face = 566,
        RUDP_GS_TALK = 567,// GSTalkC2S/GSTalkS2C
        RUDP_TOOL_CHARGE_LEVEL = 568,// ToolChargeLevel
        RUDP_RAISE_CHARGE_LEVEL = 569, // RaiseChargeLevelC2S
        RUDP_ENABLE_HOUSE_ROOM = 570, // EnableHouseRoomNTFS2C
        RUDP_CHANGE_WALLPAPER_NTF = 571, // ChangeWallPaperNTFS2C
        RUDP_FINISH_MAIN_TASK = 572, // FinishMainTaskNTFS2C
        RUDP_FINISH_DAILY_TASK = 573, // FinishDailyTaskNTFS2C
        RUDP_REFRESH_DAILY_TASK = 574, // RefreshDailyTaskC2S
        RUDP_DAILY_TASK_FORCE_REFRESH_COUNT_NTF = 575, // DailyTaskForceRefreshCountNTFS2C
        RUDP_UNLOCK_MAIN_TASK = 576, // UnlockMainTaskNTFS2C
        RUDP_UNLOCK_DAILY_TASK = 577, // UnlockDailyTaskNTFS2C
        RUDP_UNLOCK_ITEM = 578, // UnlockItemNTFS2C
        RUDP_UNLOCK_CHEM = 579, // UnlockChemNTFS2C
        RUDP_CHEM_REACTION_START = 580, // ChemReactionStartC2S/ChemReactionStartS2C
        RUDP_CHEM_REACTION_UPDATE = 581, // ChemReactionUpdateC2S/ChemReactionUpdateS2C
        RUDP_CHEM_REACTION_FINISH = 582, // ChemReactionFinishC2S/ChemReactionFinishS2C
        RUDP_START_TUTORIAL_NTF = 583, // StartTutorialNTFS2C
        RUDP_END_TUTORIAL_NTF = 584, // EndTutorialNTFS2C
        RUDP_AI_HOST_LIST_NTF = 585, // AIHostListS2C
        RUDP_AI_MOVE_TO_NTF = 586, // AIMoveToS2C
        RUDP_AI_SYNC_POSITION = 587, // AISyncPositionNTFS2C
        RUDP_SHOP_START = 588, // StartShopC2S/StartShopS2C
        RUDP_SHOP_END = 589, // EndShopC2S/EndShopS2C
        RUDP_SHOP_SET_PRICE = 590, // SetShopPriceC2S
        RUDP_SHOP_BUY = 591,  // BuyItemC2S
        RUDP_SHOP_LEAVE_MSG = 592, // LeaveMSGC2S
        RUDP_SHOP_COLLECT_MONEY = 593, // CollectMoneyC2S/CollectMoneyS2C
        RUDP_SHOP_COLLECT_MONEY_SINGLE = 594, // SIngleCollectMoneyC2S
        RUDP_SHOP_SINGLE = 595, // ShopSingleS2C
        RUDP_SHOP_OPEN_NTF = 596, // OpenShopNTFS2C
        RUDP_PLAYER_INVENTORY_FULL = 597, // PlayerInventoryFullNTFS2C
        RUDP_EGG_SPAWN_ANIMAL = 598, // EggSpawnAnimalS2C
        RUDP_SEED_CHARGE_DEF_ITEM_CHANGE_NTF = 599, // SeedChargeLevelChangeNTFS2C
        RUDP_SINGLE_PLAYER = 600, // SL_Player
        RUDP_STORAGE_BOX_SINGLE = 601, // SL_StorageBox

        /// <summary>
        /// IDs from 1000 carry the UDP_ prefix rather than RUDP_, giving them a range of their own
        /// above the 100 and 500 blocks.
        /// </summary>
        UDP_SYNC_SERVER_TIME = 1000,    // SyncSeverTimeC2S/SyncSeverTimeS2C
        UDP_PLAYER_STATE_SYNC = 1001,
        UDP_UPDATE_PING_TIME = 1002,
        UDP_PING = 1003, // C2S_UDP_Ping_Req/S2C_UDP_Ping_Res
        /// <summary>
        /// 2000 stands alone, clear of all the other ranges.
        /// </summary>
        RUDP_DBG_REMOTE_CONSOLE = 2000, // DBGRemoteConsoleC2S


    }

    /// <summary>
    /// No member has an explicit value, so C# numbers them from 0 in declaration order. LogEvent is
    /// 0, Login is 1, and GetRecommends, the 34th member, is 33.
    /// </summary>
    internal enum ServiceMessageTypeHTTP
    {
        /// <summary>
        /// Values follow position, so inserting or reordering members renumbers every later one.
        /// Anything that stores or transmits these as integers would then read back the wrong
        /// request kind.
        /// </summary>
        LogEvent,
        Login,
        Register,
        FacebookLogin,
        FacebookRegister,
        PlatformLogin,
        PlatformRegister,
        GetPlatformProfile,
        GetWallet,
        GetBackpack,
        GetFriends,
        GetFriendRequests,
        AddFriend,
        ConfirmFriend,
        DeclineFriend,
        RemoveFriend,
        FuzzySearchAccountByName,
        GetAccountInfoByAccountID,
        GetFacebookFriend,
        GetPlatformFriends,
        GetStore,
        Purchase,
        LinkFacebookAccount,
        PlatformGuestBind,
        Logout,
        FindGameServer,
        SearchAccount,
        UpdatePushNotificationToken,
        SendNotice,
        GetNotices,
        DeleteNotices,
        GetAnnouncements,
        GetRankings,
        GetRecommends
    }

    /// <summary>
    /// Explicit values 12 and 13 fix these members' numbers regardless of declaration order; values
    /// below 12 other than the channel's own 1 and 2 are unassigned here.
    /// </summary>
    internal enum ServiceMessageTypeTCP
    {
        /// <summary>
        /// Client to server, first after connecting: the session token as UTF-8.
        /// </summary>
        MTC_LoginChecking = 1,
        /// <summary>
        /// Server to client, before it closes the session: one byte, the DisconnectedReason.
        /// </summary>
        MTC_Disconnect = 2,
        PrivateChat = 12,
        Friend = 13,
        /// <summary>
        /// FriendNotification is an alias holding the same value, 13, as Friend. The two compare
        /// equal, only one of them can be a switch case label, and ToString on 13 may return either
        /// name.
        /// </summary>
        FriendNotification = Friend,
    }

    /// <summary>
    /// NONE is 0, which is also default(NoticeTypeEnum). An unset field, or a zero read from data,
    /// therefore shows up as NONE.
    /// </summary>
    public enum NoticeTypeEnum
    {
        NONE = 0,
        MAIL = 1,
        MARKET_STALL = 2,
        FRIEND_NOTIFICATION = 3,
        PERSONAL_STALL = 4,
    }

    /// <summary>
    /// StoreTag_NONE is 0 and thus the default, and the other tags run from 1 to 5 with no gaps.
    /// The values are not powers of two, so they cannot be combined as flags: OR-ing
    /// StoreTag_DISCOUNT (1) with StoreTag_HOT (2) gives 3, which is StoreTag_NEW.
    /// </summary>
    public enum StoreTag
    {
        StoreTag_NONE = 0,

        StoreTag_DISCOUNT = 1,

        StoreTag_HOT = 2,

        StoreTag_NEW = 3,

        StoreTag_LIMIT = 4,

        StoreTag_LIMITCOUNT = 5,
    }

    /// <summary>
    /// None at 0 is the default, so an uninitialized RankingType reads as None rather than
    /// Popularity.
    /// </summary>
    public enum RankingType
    {
        None = 0,
        Popularity = 1,
    }

    /// <summary>
    /// Unlike the ServiceMessageError constants, this is an int-backed enum, so comparing it with a
    /// uint code needs a cast. Its only member reuses 400, the same number given to
    /// Login_BadRequest.
    /// </summary>
    public enum PurchaseErrorCode
    {
        ErrCode_ITEM_ALREADY_EXISTS = 400,
    }
}

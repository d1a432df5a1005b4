namespace SolneZa
{
    /// <summary>
    /// Ids of the events sent through EventDispatcher (the game's and the lobby's). The values
    /// that the code also writes as numbers (2u, 58, 65u, ...) are fixed here; a member set
    /// equal to another is a second name of that event.
    /// </summary>
    public enum EventID : uint
    {
        // ---- fixed by the numbers written in the code ----
        /// <summary>(float delay, [string message])</summary>
        RETURN_TO_LOBBY = 2,
        /// <summary>(S2C_RUDP_JoinMatch_Res)</summary>
        ON_JOIN_MATCH_RES = 3,
        /// <summary>(bool connected)</summary>
        CONNECT_GS_RESULT = 8,
        /// <summary>(float seconds, bool, EUICountDownStyle)</summary>
        COUNT_DOWN = 46,
        CUT_SCENE_ENTER_MATCH = 50,
        /// <summary>(int slot [, durability]); -1 refreshes every slot of the local inventory</summary>
        ITEM_INVENTORY_SLOT_CHANGE = 58,
        /// <summary>(uint slot) the local inventory selected another slot</summary>
        INVENTORY_CHANGE_SELECT = 59,
        /// <summary>(bool) the inventory can be used (false while fishing)</summary>
        INVENTORY_SELECT_TOGGLE = 60,
        ToggleViewStyle = 62,
        /// <summary>(bool openItemInfo) opens or closes the full inventory</summary>
        ToggleFullInventory = 65,
        ToggleFriend = 73,
        ToggleAchievement = 76,
        /// <summary>(uint HUDParts flags, EHudPartState)</summary>
        HUD_PART_LOCK = 81,
        /// <summary>(ESideInfoType, uint amount [, ItemBase])</summary>
        ADD_SIDE_INFO = 93,
        /// <summary>(string) a message floated over the HUD</summary>
        FLOATING_TEXT = 94,
        /// <summary>(int level, EPlayerSkillType)</summary>
        PLAYER_LEVEL_UP = 97,
        /// <summary>the player closed the tutorial text</summary>
        INGAME_TUTORIAL_GetRespond = 111,
        INGAME_CAVE_ADDNEWITEM = 112,
        INGAME_CAVE_TUTORIALDONE = 113,
        /// <summary>(EShopCategory)</summary>
        SHOP_CATEGORY_CHANGE = 115,
        /// <summary>(int lastReadIndex, int count)</summary>
        ANNOUNCEMENT_FETCHED = 118,
        ToggleRankinglist = 122,

        // ---- the others ----
        ADD_GOLD = 200,
        BOX_ELEMENT_RAISE_CHARGE,
        BOX_ELEMENT_RAISE_CHARGE_START,
        BOX_ELEMENT_RAISE_CHARGE_STOP,
        BOX_ELEMENT_DESTROYED,
        BACKUP_ARCHIVE,
        CHEM_REACTION_CHANGED,
        CURRENT_MATCHGRID_CHANGE,
        DELAY_GAMEEND,
        ENEMY_TakeDamage,
        EXPLORE_LEVEL_GENERATED,
        FIND_GS_RESULT,
        GAME_RESULT,
        GAME_STATS_RESULT,
        GAME_TASK_ADD,
        /// <summary>(int gold, Player)</summary>
        GOLD_WITH_SELF,
        HOUSE_EXPAND_COMPLETE,
        INGAME_TUTORIAL_SetUIOperation,
        ITEM_SLOT_INFO_UPDATE,
        LANGUAGE_CHANGE,
        LOBBY_STAGE_ENTERED,
        MATCH_INIT,
        MATCH_PENDING_START,
        MESSAGE_BOARD_NOTICE_OBTAIN,
        NET_SYNC_ACHIEVEMENT_DATA,
        ON_PICKUP_DESTORY,
        PET_NAMED,
        PLAYER_ADD,
        PLAYER_CHARGE_END,
        PLAYER_CHARGE_START,
        PLAYER_DEL,
        PLAYER_DESTROY,
        PLAYER_FISHING_END,
        PLAYER_FISHING_STRUGGLING,
        PLAYER_JOIN_DONE,
        PLAYER_TakeDamage,
        RECEIVED_GAME_MESSAGE,
        RECEIVED_SHOP_INFO,
        SCENECUT_START,
        SHOP_OPEN_SYNC_NTF,
        SHOW_TARGET_ARROW,
        STALL_SHOW_END,
        STORAGE_BOX_DATA_CHANGED,
        /// <summary>(ETipType, tip provider)</summary>
        TIP_ACTIVE,
        /// <summary>(tip provider)</summary>
        TIP_DESTROY,
        TOGGLE_NAMEDPET,
        ToggleCaveElevator,
        ToggleCharacterInfo,
        ToggleChemicalReaction,
        ShowChemicalReaction,
        ToggleClickState,
        ToggleMinInventory,
        ToggleShop,
        ToggleStall,
        ToggleStorageBox,
        ToggleTaskBoard,
        ToggleTiltShift,
        ToggleTransferStation,
        TRIGGER_IN_GAME_SURVEY,
        UI_CLOSE_ANNOUNCEMENT,
        UI_FB_LOG_IN_DONE,
        UI_FB_PROFILE_NAME_DONE,
        UI_FB_PROFILE_PIC_DONE,
        UI_FB_USER_LOGIN_RESULT,
        UI_LOBBY_BUILD_TEAM_CONTINUE,
        UI_LOBBY_BUILD_TEAM_GOBACK,
        UI_LOBBY_FRIEND_LIST_RESULT_READY,
        UI_LOBBY_FRIEND_SEARCH_RESULT_READY,
        UI_LOBBY_LEADERBOARD_RESULT_READY,
        UI_LOBBY_NAV_CHANGE_PAGE,
        UI_LOGIN_REG_USER_CANCELED,
        /// <summary>(string nickname)</summary>
        UI_LOGIN_REG_USER_REQUEST,
        UI_NET_GAME_SERVER_DISCONNECTED,
        UI_SHOW_SPAWN_2DGOLD,
        UI_TEAM_INVITATION_NOTIFY,
        UI_TEAM_PREPARE_MATCH_NOTIFY,
        UI_TEAM_REQUEST_LEAVE_TEAM,
        USED_EMOJI,
        USER_INTERFACE_NETWORK_SESSION_PAUSE,
        USE_CHARGE_START,
        USE_CHARGE_STATUS,
        USE_CHARGE_STOP,

        // ---- second names of the events above ----
        TIP_ACTIVE_3D = TIP_ACTIVE,
        ADD_TIP = TIP_ACTIVE,
        NPC_TALK = TIP_ACTIVE,
        REMOVE_TIP = TIP_DESTROY,
        FLOATING_TEXT_REMOTE = PLAYER_TakeDamage,
        PLAYER_SWITCH_GRID = CURRENT_MATCHGRID_CHANGE,
        PLAYER_REMOVED = PLAYER_DEL,
        PLAYER_PACK_SINGLE_ICON_CHANGE = ITEM_INVENTORY_SLOT_CHANGE,
        ON_ITEM_DROPPED = ITEM_INVENTORY_SLOT_CHANGE,
        FURNITURE_INVENTORY_SLOT_CHANGED = STORAGE_BOX_DATA_CHANGED,
        UI_NOTICE = FLOATING_TEXT,
        UI_SHOW_NOTIFY = FLOATING_TEXT,
        USER_INTERFACE_CENTER_TIP_MESSAGE = FLOATING_TEXT,
        FULLSCREENMSG = FLOATING_TEXT,
        CHAT_MSG_DATA_SHOW_NTF = FLOATING_TEXT,
        RECEIVED_CRAFT_FAIL_INFO = FLOATING_TEXT,
        GS_SURVEY = TRIGGER_IN_GAME_SURVEY,
        SHOPOBJECT_SHOW = ToggleCharacterInfo,
        HIDE_STORAGEBOX_UI = ToggleStorageBox,
        UI_TRANSFERSTATION_CLOSE = ToggleTransferStation,
    }
}

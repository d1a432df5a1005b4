/*
 * Gathers numeric resource identifiers under named static fields, each made by casting an integer
 * literal to ResourceID. The fields are grouped into regions for UI, scenes, in-game resources
 * (with configuration tables and sounds nested inside), effects and buffs. HeroData passes this
 * class's type to ResourceManager.GetResourceIDByName when it resolves names read from CSV cells.
 * Most fields are static readonly and fixed once the class is initialised, while the sound fields
 * and INGAME_AUDIOMIXER are plain static fields. ModifyURLByLang is the only method and builds a
 * language-specific path under Config.
 */
using SolneZa;
using TsiU;

namespace COW
{
    /// <summary>
    /// The class has no instance members, so it is used only through its statics. Every field
    /// initialiser is a literal cast that depends on no other field, so reordering lines does not
    /// change any value.
    /// </summary>
    public class ResourceIDDef
    {
        #region UI

        /// <summary>
        /// UI identifiers use values 1 through 152, but not contiguously. The values 5 to 7, 9, 12
        /// to 14, 22 to 24, 29, 37 to 39, 43, 44, 46, 47, 66, 74, 91 to 94 and 146 to 149 are
        /// skipped, and 153 to 199 are unused in this class before the scene block starts at 200. A
        /// new entry should take a value no other field here holds, since two names with one value
        /// cannot be told apart by value.
        /// </summary>
        public static readonly ResourceID UIPOPUPMESSAGEBOX = (ResourceID)1;
        public static readonly ResourceID UIDIALOG_CONFIRM = (ResourceID)2;
        public static readonly ResourceID UIDIALOG_INFO = (ResourceID)3;
        public static readonly ResourceID UIDIALOG_TIMED_MESSAGE = (ResourceID)4;

        public static readonly ResourceID UIVIEW_CONTENT_REFRESH_HELPER = (ResourceID)8;
        
        public static readonly ResourceID UILOGIN = (ResourceID)10;
        public static readonly ResourceID UILOGIN_REG_NEW_USER = (ResourceID)11;
        
        /// <summary>
        /// Lobby entries span 15 to 45 and are written in ascending numeric order, so reading down
        /// the block shows where a free number lies.
        /// </summary>
        public static readonly ResourceID UILOBBY_DEV_HELPER = (ResourceID)15;
        public static readonly ResourceID UILOBBY_NAV = (ResourceID)16;
        public static readonly ResourceID UILOBBY_NAV_PAGE_GAMEMODE = (ResourceID)17;
        public static readonly ResourceID UILOBBY_NAV_PAGE_GAMEMODE_ITEM = (ResourceID)18;
        public static readonly ResourceID UILOBBY_ACCOUNT_INFO = (ResourceID)19;
        public static readonly ResourceID UILOBBY_NAV_PAGE_CHOOSE_HERO = (ResourceID)20;
        public static readonly ResourceID UILOBBY_NAV_PAGE_CHOOSE_HERO_BUTTON = (ResourceID)21;
        public static readonly ResourceID UILOBBY_DIALOG_HERO_INFO = (ResourceID)25;
        public static readonly ResourceID UILOBBY_NAV_PAGE_MY_ASSETS = (ResourceID)26;


		/// <summary>
		/// 27 and 28 follow 26 directly, while 29 is skipped before the entry at 30. The entries
		/// from 30 up to 36 are consecutive.
		/// </summary>
		public static readonly ResourceID UILOBBY_NAV_PAGE_LEADERBOARD = (ResourceID)27;
        public static readonly ResourceID UILOBBY_NAV_PAGE_LEADERBOARD_ITEM = (ResourceID)28;
        public static readonly ResourceID UILOBBY_NAV_PAGE_SETTINGS = (ResourceID)30;
        public static readonly ResourceID UILOBBYMATCHMAKING = (ResourceID)31;
        public static readonly ResourceID UITUTORIAL = (ResourceID)32;
		public static readonly ResourceID UILOBBY_FRIENDS = (ResourceID)33;
        public static readonly ResourceID UILOBBY_FRIENDS_ITEM = (ResourceID)34;
        public static readonly ResourceID UILOBBY_FRIENDS_ADD_NEW = (ResourceID)35;
        public static readonly ResourceID UILOBBY_FRIENDS_ADD_NEW_CONFIRM = (ResourceID)36;
        public static readonly ResourceID UILOBBY_BUILD_TEAM = (ResourceID)40;
        public static readonly ResourceID UILOBBY_TEAM_PLAYER_PORTRAIT = (ResourceID)41;
        public static readonly ResourceID UILOBBY_TEAM_INVITE_DIALOG = (ResourceID)42;

        /// <summary>
        /// 45 stands alone: 43, 44, 46 and 47 are unused, and 48 and 49 follow below.
        /// </summary>
        public static readonly ResourceID UILOBBY_REWARD_HERO = (ResourceID)45;

        public static readonly ResourceID UITOP_MESSAGE_BAR = (ResourceID)48;
        public static readonly ResourceID UIVERSION = (ResourceID)49;


        /// <summary>
        /// HUD entries start here at 50 and run without a break to 65. 66 is the first unused value
        /// in this stretch.
        /// </summary>
        public static readonly ResourceID UILOADING = (ResourceID)50;
        public static readonly ResourceID UIHUDPOPUP = (ResourceID)51;
        public static readonly ResourceID UIHUDTIMER = (ResourceID)52;
        public static readonly ResourceID UIHUJOYSTICK = (ResourceID)53;
        public static readonly ResourceID UIHUDNAME = (ResourceID)54;
        public static readonly ResourceID UIHUDCROSSHAIRS = (ResourceID)55;
        public static readonly ResourceID UIHUDFIRE = (ResourceID)56;
        public static readonly ResourceID UIHUDACTION = (ResourceID)57;
        public static readonly ResourceID UIHUDCROUCH = (ResourceID)58;
        public static readonly ResourceID UIHUDCANCEL = (ResourceID)59;
        public static readonly ResourceID UIHUDSWAPWEAPON = (ResourceID)60;
        public static readonly ResourceID UIHUDJUMP = (ResourceID)61;
        public static readonly ResourceID UIHUDRELOAD = (ResourceID)62;

        public static readonly ResourceID UIHUDINVENTORY = (ResourceID)63;
        public static readonly ResourceID UIHUDFULLINVENTORY = (ResourceID)64;
        public static readonly ResourceID UIHUDFULLITEMINFO = (ResourceID)65;

        /// <summary>
        /// 67 follows the skipped 66, and 68 to 73 continue in order before 74 is skipped.
        /// </summary>
        public static readonly ResourceID UIHUDSTORAGEBOX = (ResourceID)67;

        public static readonly ResourceID UIHUDSHOP = (ResourceID)68;
        public static readonly ResourceID UIHUDSTALL = (ResourceID)69;
        public static readonly ResourceID UIHUDINVENTORYENTRY = (ResourceID)70;
        public static readonly ResourceID UIHUDINVENTORY_PICKUP = (ResourceID)71;
        public static readonly ResourceID UIHUDINVENTORY_PICKUP_ITEM_HOR = (ResourceID)72;
        public static readonly ResourceID UIHUDINVENTORY_PICKUP_ITEM_VER = (ResourceID)73;

        /// <summary>
        /// 75 to 90 are consecutive. 91 to 94 are skipped before the entries at 95 to 97.
        /// </summary>
        public static readonly ResourceID UIHUD3DCHARACTER = (ResourceID)75;
        public static readonly ResourceID UIHUDFULLSCREENBG = (ResourceID)76;
        public static readonly ResourceID UIHUDTRANSFERSTATION = (ResourceID)77;
        public static readonly ResourceID UIHUDTRANSFERSTATION_LISTITEM = (ResourceID)78;
        public static readonly ResourceID UIHUDCAVEELEVATOR = (ResourceID)79;
        public static readonly ResourceID UIHUDCAVEELEVATOR_LISTITEM = (ResourceID)80;

        public static readonly ResourceID UIHUDSAFEZONEINFO = (ResourceID)81;
        public static readonly ResourceID UIMAPMARK = (ResourceID)82;
        public static readonly ResourceID UIHUDPLAYERREMAININGINFO = (ResourceID)83;
        public static readonly ResourceID UIHUDWEAPONINFO = (ResourceID)84;
        public static readonly ResourceID UIHUDKILLNOTIFICATION = (ResourceID)85;
        public static readonly ResourceID UIHUDDROP = (ResourceID)86;
        public static readonly ResourceID UIHUDQUICKUSEMEDKIT = (ResourceID)87;
        public static readonly ResourceID UIHUDLOCALPLAYERINFO = (ResourceID)88;
        public static readonly ResourceID UIHUDOTHERPLAYERINFO = (ResourceID)89;
        public static readonly ResourceID UIHUDGADGETINFO = (ResourceID)90;

        public static readonly ResourceID UISELECTSERVER = (ResourceID)95;
        public static readonly ResourceID UISELECTHERO = (ResourceID)96;
        public static readonly ResourceID UISELECTMODE = (ResourceID)97;

        /// <summary>
        /// The space after the cast in 98 to 105 does not affect the value, and 106 onward continue
        /// the same count.
        /// </summary>
        public static readonly ResourceID UIHUDACTIONABUTTON = (ResourceID) 98;
        public static readonly ResourceID UIHUDACTIONBBUTTON = (ResourceID) 99;
        public static readonly ResourceID UIHUDULTRABUTTON = (ResourceID) 100;
        public static readonly ResourceID UITARGETARROW = (ResourceID) 101;
        public static readonly ResourceID UIHUDCOUNTDOWN = (ResourceID) 102;
        public static readonly ResourceID UIHUDGAMERESULT = (ResourceID) 103;
        public static readonly ResourceID UICUTSCENE = (ResourceID) 104;
        public static readonly ResourceID UIBUFFTIMER = (ResourceID) 105;
        public static readonly ResourceID UICANCEL_ABILITY_BTN = (ResourceID)106;

        public static readonly ResourceID UINEWTUTORIAL = (ResourceID)107;

        /// <summary>
        /// TEX_CONTROL_TUT_LOADING sits in the UI region and in its numbering at 108 despite its
        /// different prefix. Moving the line to another region would change nothing about its
        /// value.
        /// </summary>
        public static readonly ResourceID TEX_CONTROL_TUT_LOADING = (ResourceID)108;

        public static readonly ResourceID UIDIALOG_SURVEY = (ResourceID)109;

        public static readonly ResourceID UITUTORIALLOADING = (ResourceID)110;


        public static readonly ResourceID UIHUD_OUT_OF_SCREEN_PORTRAIT = (ResourceID)111;

        public static readonly ResourceID UIHUDSIDEBUTTONGROUP = (ResourceID)112;
        public static readonly ResourceID UIHUDRANKINGLIST = (ResourceID)113;
        public static readonly ResourceID UIHUDTASKBOARD = (ResourceID)114;
        public static readonly ResourceID UIHUDTASKBOARD_LISTITEM = (ResourceID)115;
        public static readonly ResourceID UIHUDCHEMREACTION = (ResourceID)116;

        public static readonly ResourceID UIHUDCHEMREACTION_LISTITEM = (ResourceID)117;
        public static readonly ResourceID UIHUDSHOP_LISTITEM = (ResourceID)118;
        public static readonly ResourceID UIHUD_EMOTION_LISTITEM = (ResourceID)119;
        public static readonly ResourceID UIHUDTIP_MANAGER = (ResourceID) 120;
        public static readonly ResourceID UITIP_BASETEXT = (ResourceID) 121;
        public static readonly ResourceID UITIP_BASEICON = (ResourceID) 122;
        public static readonly ResourceID UITIP_BASEHPBAR = (ResourceID) 123;
        public static readonly ResourceID UITIP_USETIP = (ResourceID) 124;
        public static readonly ResourceID UITIP_MONEYCHANGE = (ResourceID)125;
        public static readonly ResourceID UITIP_SPCHANGE = (ResourceID)126;
        public static readonly ResourceID UITIP_EXPCHANGE = (ResourceID)127;
        public static readonly ResourceID UITIP_CROPBASIC = (ResourceID)128;
        public static readonly ResourceID UITIP_ANIMALBASIC = (ResourceID)129;
        public static readonly ResourceID UITIP_HPLOSE = (ResourceID)130;
        public static readonly ResourceID UITIP_CHATTINGPOPUPGENERAL = (ResourceID)131;
        public static readonly ResourceID UITIP_CHEMREACTION = (ResourceID)132;
        public static readonly ResourceID UITIP_FURNITUREEVENT = (ResourceID)133;
        public static readonly ResourceID UITIP_ANIMALHUNGRY = (ResourceID) 134;
        public static readonly ResourceID UI_FULLBG_GENERAL = (ResourceID) 135;
        public static readonly ResourceID UI_FULLBG_NAMEDPET = (ResourceID)136;
        public static readonly ResourceID UI_NAMEDPET = (ResourceID)137;

        public static readonly ResourceID UIHUDFACEANIM_LISTITEMSLOT = (ResourceID)138;
        public static readonly ResourceID UI_FLY2DCOIN = (ResourceID)139;
        public static readonly ResourceID UIHUDFRIEND = (ResourceID)140;


        public static readonly ResourceID UIHUDFRIEND_LISTITEM = (ResourceID)141;
        public static readonly ResourceID UIHUDRANKINGLIST_LISTITEM = (ResourceID)142;
        public static readonly ResourceID UIHUD_NAVIGATION = (ResourceID)143;
        public static readonly ResourceID UIHUD_STORY_TELLING = (ResourceID)144;
        public static readonly ResourceID UICREATECHARACTER = (ResourceID)145;
        /// <summary>
        /// 150 to 152 close the UI block, and 146 to 149 are unused.
        /// </summary>
        public static readonly ResourceID UIHUD_ANNOUNCEMENT = (ResourceID)150;
        public static readonly ResourceID UIACHIEVEMENT_ITEM = (ResourceID)151;
        public static readonly ResourceID UIACHIEVEMENT = (ResourceID)152;
        #endregion

        #region Scene

        /// <summary>
        /// Scene identifiers fill 200 to 206 without gaps, so the next free scene number is 207.
        /// The values 207 to 229 are unused before the in-game block.
        /// </summary>
        public static readonly ResourceID SCENE_FRONTEND = (ResourceID)200;
        public static readonly ResourceID SCENE_BATTLE_FIELD_BRAWLER = (ResourceID)201;
        public static readonly ResourceID SCENE_LOADING = (ResourceID)202;
        public static readonly ResourceID SCENE_BATTLE_WAITING = (ResourceID)203;
        public static readonly ResourceID SCENE_INNER_HOUSE = (ResourceID)204;
        public static readonly ResourceID SCENE_INNER_BARN = (ResourceID)205;
        public static readonly ResourceID SCENE_INNER_CAVE = (ResourceID)206;

        #endregion

        #region Ingame Resources

        /// <summary>
        /// In-game identifiers start at 230. 230 to 242 are consecutive, 243 to 245 and 247 are
        /// unused, and the tutorial entries below skip 256 and 257.
        /// </summary>
        public static readonly ResourceID INGAME_PLAYER_INDICATOR = (ResourceID)230;

        public static readonly ResourceID INGAME_ALPHABLEND_DEFAULT = (ResourceID)231;

        public static readonly ResourceID INGAME_ACTOR_SPRITE = (ResourceID)232;

        public static readonly ResourceID INGAME_CELL_INDICATOR = (ResourceID)233;
        public static readonly ResourceID INGAME_GROUND_ITEM_INDICATOR = (ResourceID)234;

        public static readonly ResourceID INGAME_WINTER_FIELD = (ResourceID)235;
        public static readonly ResourceID INGAME_WINTER_FIELD_EMPTY = (ResourceID)236;

        /// <summary>
        /// PICKUP_CORN_0 at 237 and TOOL_FISHINGDOBBER_0 at 250 are kept in the in-game region
        /// despite their prefixes.
        /// </summary>
        public static readonly ResourceID PICKUP_CORN_0 = (ResourceID)237;

        public static readonly ResourceID INGAME_TEST_CUBE = (ResourceID)238;
        public static readonly ResourceID INGAME_GROUND_FARM = (ResourceID)239;
        public static readonly ResourceID INGAME_GROUND_CAVE = (ResourceID)240;
        public static readonly ResourceID INGAME_GROUND_HOUSE = (ResourceID)241;
        public static readonly ResourceID INGAME_FURNITURE_HOLDER = (ResourceID)242;
        public static readonly ResourceID INGAME_DEFAULT_PICKUP = (ResourceID)246;
        public static readonly ResourceID INGAME_EXCELL_12_12 = (ResourceID)248;
        public static readonly ResourceID INGAME_EXLINK_8_6 = (ResourceID)249;

        /// <summary>
        /// INGAME_EXCELL_TUTORIAL_12_12 holds 248, the same value as INGAME_EXCELL_12_12 two lines
        /// above, so both names give one identifier value.
        /// </summary>
        public static readonly ResourceID INGAME_EXCELL_TUTORIAL_12_12 = (ResourceID)248;
        public static readonly ResourceID TOOL_FISHINGDOBBER_0 = (ResourceID)250;
        public static readonly ResourceID INGAME_WILD_FISH_SMALL = (ResourceID)251;
        public static readonly ResourceID INGAME_WILD_FISH_MEDIUM = (ResourceID)252;
        public static readonly ResourceID INGAME_WILD_FISH_BIG = (ResourceID)253;

        /// <summary>
        /// 254 and 255 end the contiguous run from 248. The tutorial entries resume at 258 and
        /// continue one by one to 269.
        /// </summary>
        public static readonly ResourceID INGAME_3D_AUDIO_SOURCE = (ResourceID)254;
        public static readonly ResourceID INGAME_TUTORIAL_0 = (ResourceID)255;

        public static readonly ResourceID INGAME_TUTORIAL_CAVE = (ResourceID)258;
        public static readonly ResourceID INGAME_TUTORIAL_FISHING = (ResourceID)259;
        public static readonly ResourceID INGAME_TUTORIAL_ANIMAL = (ResourceID)260;
        public static readonly ResourceID INGAME_TUTORIAL_EGG = (ResourceID)261;
        public static readonly ResourceID INGAME_TUTORIAL_SkillBook = (ResourceID)262;
        public static readonly ResourceID INGAME_TUTORIAL_ENTERBIGMARKET = (ResourceID)263;
        public static readonly ResourceID INGAME_TUTORIAL_HOLDWATERCAN = (ResourceID)264;
        public static readonly ResourceID INGAME_TUTORIAL_HOLDAXE = (ResourceID)265;
        public static readonly ResourceID INGAME_TUTORIAL_GETGOLDTREE = (ResourceID)266;
        public static readonly ResourceID INGAME_TUTORIAL_OPENRANK = (ResourceID)267;
        public static readonly ResourceID INGAME_TUTORIAL_ENTERFRIENDZONE = (ResourceID)268;
        public static readonly ResourceID INGAME_TUTORIAL_HOLDHAMMER = (ResourceID)269;


        /// <summary>
        /// Configuration identifiers use 300 to 321 and sit inside the in-game region. 303 is
        /// unused, and 322 onward are free in this class.
        /// </summary>
        public static readonly ResourceID CONFIG_FIRSTNAMEDATA= (ResourceID) 300;
        public static readonly ResourceID CONFIG_LASTNAMEDATA= (ResourceID)301;
        public static readonly ResourceID CONFIG_HERODATA = (ResourceID)302;
        public static readonly ResourceID CONFIG_ABILITY = (ResourceID)304;
        public static readonly ResourceID CONFIG_CAMERASHAKE = (ResourceID)305;
        public static readonly ResourceID CONFIG_GAMECONFIG = (ResourceID)306;
        public static readonly ResourceID CONFIG_MAPDEF = (ResourceID)307;
		public static readonly ResourceID CONFIG_MESSAGE_DEF = (ResourceID)308;
        public static readonly ResourceID CONFIG_TOOLDATA = (ResourceID)309;
        public static readonly ResourceID CONFIG_ITEM = (ResourceID)310;
        public static readonly ResourceID CONFIG_FISH = (ResourceID)311;
        public static readonly ResourceID CONFIG_BUILDING = (ResourceID)312;
        public static readonly ResourceID CONFIG_BUFF = (ResourceID)313;
        public static readonly ResourceID CONFIG_ITEMSOURCE = (ResourceID)314;
        public static readonly ResourceID CONFIG_CHEMREACTION = (ResourceID)315;

        /// <summary>
        /// 316 continues directly from 315; the blank line above does not mark a numeric gap.
        /// </summary>
        public static readonly ResourceID CONFIG_GAMETASK = (ResourceID)316;

        public static readonly ResourceID CONFIG_CAVESPWN = (ResourceID) 317;
        public static readonly ResourceID CONFIG_TREASUREDROP = (ResourceID)318;
        public static readonly ResourceID CONFIG_DAYTIME = (ResourceID)319;
        public static readonly ResourceID CONFIG_ELITEITEM = (ResourceID)320;
        public static readonly ResourceID CONFIG_AVATAR = (ResourceID) 321;

        #region Sound
        /// <summary>
        /// Sound fields are static but not readonly, so any code can assign new values to them at
        /// run time, and readers see whatever was last assigned. The readonly fields elsewhere in
        /// the class are fixed after static initialisation. Sound numbers in this region are not in
        /// file order and range from 719 to 927.
        /// </summary>
        public static ResourceID SOUND_FOOTSTEP = (ResourceID)913;
        public static ResourceID SOUND_JUMP = (ResourceID)914;
        public static ResourceID SOUND_LAND = (ResourceID)915;

        /// <summary>
        /// 816 to 819 are consecutive but sit below the 913 to 915 group, so file order is not
        /// numeric order here.
        /// </summary>
        public static ResourceID SOUND_GLOCK18_FIRE = (ResourceID)816;
        public static ResourceID SOUND_M4A1_FIRE = (ResourceID)817;
        public static ResourceID SOUND_M4A1_CLIPIN = (ResourceID)818;
        public static ResourceID SOUND_M4A1_CLIPOUT = (ResourceID)819;

        /// <summary>
        /// SOUND_PICKUP holds 825, the same value as SFX_PICKUP further down. They are separate
        /// assignable fields, so assigning one does not change the other.
        /// </summary>
        public static ResourceID SOUND_PICKUP = (ResourceID)825;

        public static ResourceID SOUND_INGAME = (ResourceID)912;

        /// <summary>
        /// SOUND_GAMEOVER starts with 912 like SOUND_INGAME, and SOUND_PLAYER_DEATH starts with 915
        /// like SOUND_LAND. Each pair shares one value in two separate fields.
        /// </summary>
        public static ResourceID SOUND_GAMEOVER = (ResourceID)912;
        public static ResourceID SOUND_PLAYER_DEATH = (ResourceID)915;
        public static ResourceID SOUND_PLAYER_RESPAWN = (ResourceID)916;
        public static ResourceID SOUND_ABILITY_READY = (ResourceID)917;
        /// <summary>
        /// SOUND_ULTRA_ABILITY_READY takes 927 yet is placed between 917 and 918. 924 is the only
        /// value from 916 to 927 that no field here uses.
        /// </summary>
        public static ResourceID SOUND_ULTRA_ABILITY_READY = (ResourceID)927;
        public static ResourceID SOUND_ABILITY_START = (ResourceID)918;
        public static ResourceID SOUND_ABILITY_HIT = (ResourceID) 919;

        public static ResourceID SOUND_BRAWLER_SHOT_START= (ResourceID)920;
        public static ResourceID SOUND_BRAWLER_SHOT_HIT = (ResourceID)921;
        public static ResourceID SOUND_BRAWLER_ABILITY_START = (ResourceID)922;
        public static ResourceID SOUND_BRAWLER_ABILITY_HIT = (ResourceID)923;
        public static ResourceID SOUND_COUNT_DOWN = (ResourceID)925;
        public static ResourceID SOUND_ENDING = (ResourceID)926;
        /// <summary>
        /// 875 and 876 form a pair apart from the rest, and 719 is the lowest value in the Sound
        /// region.
        /// </summary>
        public static ResourceID SOUND_ATTACK_PING = (ResourceID)875;
        public static ResourceID SOUND_RETEAT_PING = (ResourceID)876;
        public static ResourceID SOUND_SWING = (ResourceID)719;

        /// <summary>
        /// SFX entries use 825 to 839 and 901 to 902. Within that span, 832 and 834 to 836 are
        /// unused.
        /// </summary>
        public static ResourceID SFX_MONEY_CHANGE = (ResourceID)831;
        public static ResourceID SFX_PICKUP = (ResourceID)825;
        public static ResourceID SFX_PUTDOWN = (ResourceID)826;
        public static ResourceID SFX_THROW = (ResourceID)827;
        public static ResourceID SFX_EAT = (ResourceID)828;
        public static ResourceID SFX_INVENTORYSLOT_CHANGE = (ResourceID)829;
        /// <summary>
        /// SFX_STEP_L and SFX_STEP_R take 901 and 902, separate from the 913 value of
        /// SOUND_FOOTSTEP above.
        /// </summary>
        public static ResourceID SFX_STEP_L = (ResourceID)901;
        public static ResourceID SFX_STEP_R = (ResourceID)902;
        public static ResourceID SFX_INVENTORY_GROUP_SWITCH = (ResourceID)830;
        public static ResourceID SFX_LEVELUP = (ResourceID)833;
        public static ResourceID SFX_HOE = (ResourceID)837;
        public static ResourceID SFX_WATERING = (ResourceID)838;
        public static ResourceID SFX_POURWATER = (ResourceID)839;
        #endregion

        /// <summary>
        /// INGAME_AUDIOMIXER sits outside the Sound region but still inside Ingame Resources, and
        /// like the sound fields it is not readonly.
        /// </summary>
        public static ResourceID INGAME_AUDIOMIXER = (ResourceID)705;
        #endregion

        #region Effect

        /// <summary>
        /// Effect identifiers fill 1000 to 1016 without gaps, skip 1017 and end at 1020. The
        /// comment lines inside this region only label groups and leave the numbering unbroken.
        /// </summary>
        public static readonly ResourceID EFFECT_CHAR_DIE = (ResourceID) 1000;
        public static readonly ResourceID EFFECT_CHAR_HEAL = (ResourceID) 1001;
        public static readonly ResourceID EFFECT_CHAR_HEAL_LOOP = (ResourceID) 1002;
        public static readonly ResourceID EFFECT_OTHER_BROKEN = (ResourceID) 1003;
        public static readonly ResourceID EFFECT_OTHER_WAVE = (ResourceID) 1004;
        public static readonly ResourceID EFFECT_FOOTPRINT = (ResourceID) 1005;
        public static readonly ResourceID EFFECT_SMOKETRAIL = (ResourceID) 1006;
        public static readonly ResourceID EFFECT_EMOTION_EFX = (ResourceID) 1007;
        //grass
        public static readonly ResourceID EFFECT_GRASS_CUT = (ResourceID) 1008;


        //Farm
        public static readonly ResourceID EFFECT_FIELD_SPAWN = (ResourceID)1009;
        public static readonly ResourceID EFFECT_FIELD_WATERED = (ResourceID)1010;
        public static readonly ResourceID EFFECT_WATERING = (ResourceID)1011;
        public static readonly ResourceID EFFECT_POURWATER = (ResourceID)1012;
        public static readonly ResourceID EFFECT_CHARGE_LEVELUP = (ResourceID)1013;
        public static readonly ResourceID EFFECT_CHARGE_UPDATE = (ResourceID)1014;
        public static readonly ResourceID EFFECT_GROUND_FIELD_TO_GRASS = (ResourceID)1015;
        public static readonly ResourceID EFFECT_GROUND_GRASS_TO_SAND = (ResourceID)1016;

        //Fishing
        public static readonly ResourceID EFFECT_FISH_FAKE_BITE = (ResourceID)1018;
        public static readonly ResourceID EFFECT_FISH_REAL_BITE = (ResourceID)1019;
        public static readonly ResourceID EFFECT_FISH_STRUGGLE = (ResourceID)1020;
        #endregion

        #region Buff
        /// <summary>
        /// Buff identifiers run from 7001 to 7018 with no gaps.
        /// </summary>
        public static readonly ResourceID BUFF_ADD_HP = (ResourceID)7001;
        //改变速度
        public static readonly ResourceID BUFF_CHANGE_SPEED = (ResourceID)7002;

        //solider
        public static readonly ResourceID BUFF_ADD_CHARGE = (ResourceID)7003;
        //solider damage up
        public static readonly ResourceID BUFF_ADD_DAMAGE = (ResourceID)7004;

        public static readonly ResourceID BUFF_HOLY_SWARD = (ResourceID)7005;
        public static readonly ResourceID BUFF_ADD_CD = (ResourceID) 7006;
        public static readonly ResourceID BUFF_BLOODLUST = (ResourceID) 7007;
        public static readonly ResourceID BUFF_SOLDIER_ABILITY = (ResourceID) 7008;
        public static readonly ResourceID BUFF_SOLDIER_ULT = (ResourceID) 7009;
        public static readonly ResourceID BUFF_BRAWLER_ULT = (ResourceID) 7010;
        public static readonly ResourceID BUFF_MANIAC_ULT = (ResourceID) 7011;
        public static readonly ResourceID BUFF_DISARM = (ResourceID)7012;
        public static readonly ResourceID BUFF_STUN = (ResourceID)7013;
        public static readonly ResourceID BUFF_STEALTH = (ResourceID)7014;
        public static readonly ResourceID BUFF_INVINCIBLE = (ResourceID)7015;
        public static readonly ResourceID BUFF_CHANGE_SCALE = (ResourceID)7016;
        public static readonly ResourceID BUFF_ADD_MAXHP = (ResourceID)7017;
        public static readonly ResourceID BUFF_ADD_MAXHP_DAMAGE = (ResourceID)7018;

        /// <summary>
        /// BUFF_START equals BUFF_ADD_HP at 7001 and BUFF_END is 8000, so every named buff lies
        /// between these two bounds. The values 7019 to 7999 are unused, so a new buff placed there
        /// stays inside the bounds.
        /// </summary>
        public static readonly ResourceID BUFF_START = (ResourceID)7001;
        public static readonly ResourceID BUFF_END = (ResourceID)8000;
        #endregion

        /// <summary>
        /// Builds a path by putting "Config/", the abbreviation LocLangConvert.GetAbbr gives for
        /// LocManager's current language, and a slash in front of url. For example, if GetAbbr
        /// returns "en" and url is "Hero.csv", the result is "Config/en/Hero.csv". The language is
        /// read at each call, so a later language change alters later results. url is appended
        /// unchanged, so a leading slash in it produces a double slash.
        /// </summary>
        public static string ModifyURLByLang(string url)
        {
            // string.Format fills in the fixed "Config" word and the abbreviation. A null
            // abbreviation is formatted as an empty string, giving "Config//".
            string abbr = string.Format("{0}/{1}/", "Config", LocLangConvert.GetAbbr(TSingleton<LocManager>.instance.CurrentLanguage));
            return abbr + url;
        }
    }
}

/*
 * Declares the message shapes exchanged with the servers: request and response classes for login,
 * registration, account binding, backpack, friends, store, stats, notices, announcements, ranking
 * and game-server lookup, plus chat and friend push messages deriving from
 * SolneZa.TCPClientMessageBase. Most are field-only classes with no behaviour. The one piece of
 * logic is value equality for requests deriving from HTTP_BaseRequest. Equals dispatches to the
 * virtual RequestEquals, which some subclasses override to compare their own fields, while
 * GetHashCode uses only the runtime type.
 */
using System;
using System.Linq;
using System.Security.Cryptography;


namespace message
{
    //有两类消息 控制服务器的HTTP登录消息 和 MOBA具体业务服务器的UDP相关消息
    public class HTTP_BaseRequest
    {
        /// <summary>
        /// Base comparison: null is unequal, and any two objects of the same runtime type are
        /// equal, with no field compared. Subclasses that override this compare their own fields
        /// instead.
        /// </summary>
        protected virtual bool RequestEquals(HTTP_BaseRequest other_request)
        {
            if (other_request == null) return false;

            return this.GetType() == other_request.GetType();
        }

        /// <summary>
        /// Objects that are not requests, null included, fall back to object.Equals, which is
        /// reference equality here.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null && obj is HTTP_BaseRequest)
            {
                return RequestEquals((obj as HTTP_BaseRequest));
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashes only the runtime type, so all instances of one class share a hash value. A
            // dictionary keyed by requests tells them apart through Equals alone.
            return this.GetType().GetHashCode();
        }

    }

    public class HTTP_BaseResponse
    {


    }

    //登录相关
    public class HTTP_LoginReq
    {
        /// <summary>
        /// A plain field bag that does not derive from HTTP_BaseRequest, so two instances compare
        /// by reference.
        /// </summary>
        public string nickname;
        public string login_token;
        public ulong account_id;
        public string game_server_id;
        public string event_time;
        public string game_id;
        public Int32 plat_id;
        public Int32 zone_area_id;
        public string client_version;
        public string system_software;
        public string system_hardware;
        public string telecom_oper;
        public string network;

        public Int32 screen_width;
        public Int32 screen_hight;
        public string dpi;
        public string cpu_hardware;
        public Int32 memory;
        public string gl_render;
        public string gl_version;
        public string device_id;
        public string client_ip;
        public string language;
        public string open_id;
        public UInt32 open_id_type;
        public string device_type;
        public string device_model;
        public string region;
        public string others;
        public UInt32 platform_sdk_id;

        public string serial_a;
        public string board_a;
        public string brand_a;
        public string fingerprint_a;
        public string hardware_a;
        public string manufacturer_a;
        public string device_a;
        public string model_a;
        public string product_a;
        public string bootloader_a;
        public string network_operator_a;
        public string network_type_a;
        public string imei_a;
        public string meid_a;
        public string subscriber_a;
        public string line_1_num_a;


        /// <summary>
        /// Each check flag has a UInt64 companion with the same stem and a _list suffix.
        /// </summary>
        public bool check_emulator_files_a;
        public bool check_emulator_properties_a;
        public bool check_emulator_packages_a;
        public UInt64 check_emulator_files_list_a;
        public UInt64 check_emulator_properties_list_a;
        public UInt64 check_emulator_packages_list_a;
    }

    /// <summary>
    /// The appearance bytes gender, eye_id, skin_id, hair_id and clothes_id have the same names and
    /// byte type as in HTTP_RegisterReq, so values can be copied across directly.
    /// </summary>
    public class HTTP_LoginRes
    {
        public UInt64 account_id;
        public UInt64 clan_id;
        public UInt32 account_type;
        public string region;
        public string noti_region;
        public string nickname;
        public UInt64 create_at;
        public UInt32 level;
        public UInt32 exp;
        public UInt32 coins;
        public UInt32 gems;
        public string notification_channel;
        public string token;
        public UInt32 ttl;
        public string event_log_url;
        public UInt32 voice_server;
        public UInt32 chat_server;
        public string new_active_region;
        public string[] recommend_regions;
        public UInt64 server_time;
        public message.ERole role;

        public bool is_emulator;
        public UInt32 queue_position;
        public UInt32 need_waiting_secs;

        public byte gender;

        public byte eye_id;
        public byte skin_id;
        public byte hair_id;
        public byte clothes_id;

        public UInt64 location_id;
    }

    public class HTTP_LoginRegionChooseReq
    {
        public string region;
    }

    public class HTTP_LoginRegionChooseRes
    {
        public string region;
    }

    public class HTTP_LogoutReq
    {

    }

    public class HTTP_LogoutRes
    {

    }

    public class HTTP_RegisterReq
    {
        public string nickname;
        public UInt32 avatar_id;
        public string access_token;
        public string external_id;
        public UInt32 external_type;
        public UInt32 external_sdk_id;

        public byte gender;

        public byte eye_id;
        public byte skin_id;
        public byte hair_id;
        public byte clothes_id;
    }

    public class HTTP_RegisterRes
    {

    }

    public class HTTP_FBLoginReq
    {
        public string input_token;

    }

    public class HTTP_FBLoginRes 
    {

    }


    public class HTTP_FBLinkReq
    {
        public string input_token;

    }

    public class HTTP_FBLinkRes 
    {

    }

    /// <summary>
    /// 玩家游客绑定 移动平台的账号
    /// </summary>
    public class HTTP_PlatformGuestBindReq 
    {
        /// <summary>
        /// Carries two credential sets: the guest_ fields for the guest account, and the unprefixed
        /// access_token, open_id and platform_type for the platform account being bound.
        /// </summary>
        public UInt64 account_id;

        public string region;

        public string guest_open_id;
        public UInt32 guest_platform_type;
        public string guest_access_token;

        public string access_token;
        public string open_id;
        public UInt32 platform_type;
        public UInt32 platform_sdk_id;

    }

    public class HTTP_PlatformGuestBindRes 
    {
        public UInt32 result;
    }

    //FaceBook 账号玩家注册
    public class HTTP_FBRegisterRes
    {

    }

    public class HTTP_PlatformRegisterReq
    {
        public string nickname;
        public string access_token;
        public string open_id;

        public string region;

        public UInt32 avatar_id;
        public UInt32 platform_type;
        public UInt32 platform_sdk_id;
    }

    public class HTTP_PlatformRegisterRes
    {
        /// <summary>
        /// Starts false, so an instance that is never filled in reports no success.
        /// </summary>
        public bool success = false;
        public string reason;
    }

    public class HTTP_PlatformProfileReq
    {
        public string token;
        public string external_id;
        public UInt32 platform_sdk_id;
    }

    public class HTTP_PlatformProfileRes
    {
        public string external_id;
        public UInt32 external_type;   // type_id
        public string external_name;
        public string external_icon;  //图标 暂时为 登录类型
    }

    //背包 相关
    public class Item
    {
        /// <summary>
        /// left_use_times is the only signed count here, so it can hold negative values while the
        /// other counts cannot.
        /// </summary>
        public UInt32 id;
        public UInt32 cnt;
        public UInt32 expire_time;
        public Int32 left_use_times;

        public UInt32 history_owned_cnt;
        public UInt32 left_expire_time;

        public ItemStatus item_status;
    }

    public class AccountWallet
    {
        public UInt32 coins;
        public UInt32 gems;
    }

    public class SelectedItems
    {
        /// <summary>
        /// Has the same UInt32[] shape as HTTP_ChooseLoadout.loadouts.
        /// </summary>
        public UInt32[] loadouts;
        public UInt32 banner_id;
        public UInt32 head_pic;

        public UInt32[] slots;
    }

    public class HTTP_GetBackpackReq : HTTP_BaseRequest
    {
        public UInt32 item_type;

        /// <summary>
        /// Two backpack requests are equal when item_type matches, for example both 3. Any other
        /// request type goes to the base comparison, whose type test then fails, so the result is
        /// false.
        /// </summary>
        protected override bool RequestEquals(HTTP_BaseRequest other_request)
        {
            if (other_request != null && other_request is HTTP_GetBackpackReq)
            {
                var other = other_request as HTTP_GetBackpackReq;
                return item_type == other.item_type;
            }
            return base.RequestEquals(other_request);
        }
    }

    public class HTTP_GetBackpackRes
    {
        public AccountWallet wallet;
        public SelectedItems selected_items;
        public Item[] items;
    }

    public class HTTP_ChooseLoadout
    {
        public UInt32[] loadouts;
    }

    public class HTTP_GetAccountSelectedItemsRes
    {
        public SelectedItems items;
    }

    public class HTTP_EventLogReq
    {
        public string event_type;
        public string event_payload;
    }

    public class HTTP_ServerStatusRes
    {
        public UInt32 id;
        public string desc;
        public UInt32 enabled;
    }

    //社交相关
    public class EPresence
    {
        public enum AccountPresence
        {
            AccountPresence_NONE = 0,
            AccountPresence_ONLINE = 1,
            AccountPresence_INGROUP = 2,
            AccountPresence_INGAME = 3,
        }
    }

    public class AccountInfoWithPresence
    {
        public UInt64 account_id;
        public UInt32 account_type;
        public string nickname;
        public string external_id;
        public string external_name;
        public UInt32 external_type;
        public string portrait;
        public UInt32 level;
        public UInt32 exp;
        public EPresence.AccountPresence presence;
        public Int32 update_time;  //Int64
        public string region;

        public UInt32 banner_id;
        public UInt32 head_pic;
    }

    /// <summary>
    /// AccountInfoBase, AccountInfoBasic and AccountInfo share account_id, account_type, nickname,
    /// region, level and head_pic. Basic adds exp, the external_ fields, banner_id and gender, and
    /// AccountInfo holds all of Basic's fields plus popularity.
    /// </summary>
    public class AccountInfoBasic {
        public UInt64 account_id;
        public UInt32 account_type;
        public string nickname;
        public UInt32 level;
        public UInt32 exp;
        public string region;
        public string external_id;
        public UInt32 external_type;
        public string external_name;
        public string external_icon;

        public UInt32 banner_id;
        public UInt32 head_pic;

        /// <summary>
        /// gender is UInt32 in the account records but byte in the login and register classes, so
        /// copying between them needs a cast.
        /// </summary>
        public UInt32 gender;
    };


    public class AccountInfoBase {
        public UInt64 account_id;
        public UInt32 account_type;
        public string nickname; // 昵称
        public string region; // 服务器区域ID
        public UInt32 level; //等级
        public UInt32 head_pic; //头像ID
    };


    public class AccountInfo {
        public UInt64 account_id;
        public UInt32 account_type;
        public string nickname;
        public UInt32 level;
        public UInt32 exp;
        public string region;
        public string external_id;
        public UInt32 external_type;
        public string external_name;
        public string external_icon;

        public UInt32 banner_id;
        public UInt32 head_pic;
        public UInt32 gender;
        public Int64 popularity;
    };


    public class IDSlice {
        public UInt64[] account_ids;
    };

    public class HTTP_FriendReq : HTTP_BaseRequest
    {
        public bool need_presence;
        public bool need_stats;

        public bool need_ranking_stats;
        public bool need_casual_stats;

        /// <summary>
        /// Equal when all four flags match. Other request types give false directly rather than
        /// going through the base comparison.
        /// </summary>
        protected override bool RequestEquals(HTTP_BaseRequest other_request)
        {
            if (other_request != null && other_request is HTTP_FriendReq)
            {
                var other = other_request as HTTP_FriendReq;
                return need_presence == other.need_presence && need_stats == other.need_stats && need_ranking_stats == other.need_ranking_stats && need_casual_stats == other.need_casual_stats;
            }
            return false;
        }
    }
    public class HTTP_FriendRes
    {
        public AccountInfoWithPresence[] friends;
    }
    /// <summary>
    /// Has no RequestEquals override, so it uses the base type-only comparison: two instances
    /// compare equal whatever token and flags they hold.
    /// </summary>
    public class HTTP_FaceBookFriendReq : HTTP_BaseRequest{
        public string token;
        public bool need_presence;
        public bool need_stats;
        public bool need_ranking_info;

        public bool need_ranking_stats;
        public bool need_casual_stats;

    }
    public class HTTP_PlatformFriendReq : HTTP_BaseRequest
    {
        public string token;
        public UInt32 platform_sdk_id;
        public Int32 platform_type;
        public bool need_presence;
        public bool need_stats;

        public bool need_ranking_stats;
        public bool need_casual_stats;

        /// <summary>
        /// Compares all seven fields. The string == on token compares contents, and two null tokens
        /// count as equal.
        /// </summary>
        protected override bool RequestEquals(HTTP_BaseRequest other_request)
        {
            if (other_request != null && other_request is HTTP_PlatformFriendReq)
            {
                var other = other_request as HTTP_PlatformFriendReq;
                return need_presence == other.need_presence && need_stats == other.need_stats &&
                token == other.token &&
                platform_sdk_id == other.platform_sdk_id &&
                platform_type == other.platform_type &&
                need_ranking_stats == other.need_ranking_stats &&
                need_casual_stats == other.need_casual_stats;
            }
            return false;
        }
    }
    /// <summary>
    /// Same shape as HTTP_FriendRes but not related to it by type.
    /// </summary>
    public class HTTP_AccountFriendRes
    {
        public AccountInfoWithPresence[] friends;
    }
    /// <summary>
    /// Adds no fields; it is an HTTP_FriendRes and carries that class's friends array.
    /// </summary>
    public class HTTP_FaceBookFriendRes : HTTP_FriendRes
    {
    }

    public class HTTP_FriendRequestReq
    {

    }
    public class HTTP_AddFriendReq
    {
        public UInt64 adder;
        public UInt64 addee;
    }
    public class HTTP_ConfirmAddRes
    {
        public AccountInfoWithPresence adder;
    }
    public class HTTP_RemoveFriendReq
    {
        public UInt64 remover;
        public UInt64 removee;
    }
    public class HTTP_SearchFriendReq
    {
        public string nickname;
    }
    public class HTTP_SearchFriendRes
    {
        public AccountInfoBasic[] infos;
    }
    public class HTTP_SearchFriendWithIDReq
    {
        public UInt64 account_id;
    }
    /// <summary>
    /// Derives from AccountInfoBasic, so the response is the account record itself rather than a
    /// wrapper around it.
    /// </summary>
    public class HTTP_SearchFriendWithIDRes : AccountInfoBasic
    {
    }

    //商店相关消息
    public class StoreDesc {
        public UInt32 store_id; // 商店ID
        public UInt32 item_id; //道具ID
        public string name; //商品名称
        public string desc; //商品描述
        public UInt32 coins_price; //金币价格
        public UInt32 gems_price; //宝石价格
        public StoreTag tag_type; //标签类型
        public UInt32 tag_value; //标签值
        public UInt32 limited_purchase_times; //限购次数
        public UInt32 purchase_times; //玩家已经购买的次数
        public bool is_new;
    };

    public class HTTP_GetStoreReq
    {

    }

    public class HTTP_GetStoreRes
    {
        public StoreDesc[] store_items;
    }

    public class HTTP_PurchaseReq
    {
        public UInt32 store_item_id;
        /// <summary>
        /// Has the same Int64 type as ExchangeChangeData.trans_id.
        /// </summary>
        public Int64 trans_id;
        public UInt32 cnt;
        public UInt32 currency_type; //货币类型
    }

    public class HTTP_GetPlayerStatsReq
    {
        //查看某个玩家的游戏统计数据
        public UInt64 account_id;

        //统计数据 ID 当前 暂时 填0
        public UInt32 stats_type;
    }

    public class HTTP_GetPlayerStatsRes
    {

        public double mmr;

        public UInt32 games_played;     //匹配游戏

        public UInt32 wins;    //胜利次数 (非匹配)

        public UInt32 kills;

        public UInt32 ranking_points;

        //详细统计数据 JSON string
        public string detailed_stats;
    };


    public class ExchangeChangeData
    {
        //每次操作的流水ID，服务器端维护
        public Int64 trans_id;

        public Item[] add_item_list; //增加的道具列表
        public Item[] del_item_list;   //删除的道具列表

        //因为某些活动，这次可能会给玩家增加金币或钻石，typescript里没有，只会返回变更量，根据协议定义暂时不做修改
        public Int32 coins_delta;
        /// <summary>
        /// Both deltas are signed so they can be negative, while the wallet totals elsewhere are
        /// unsigned.
        /// </summary>
        public Int32 gems_delta;
    };


    /// <summary>
    /// Returns the change record together with the resulting coin and gem totals.
    /// </summary>
    public class HTTP_PurchaseRes
    {
        public ExchangeChangeData data;
        public uint coins;
        public uint gems;
    }
    // 开启页数据
    public class HTTP_SplashBannerDataReq
    {
        public string language;
    }

    //////////////////////////////////////////////////////////////

    public class HTTP_GetPresenceByAccountIdsReq {
        public UInt64[] account_ids;
    }

    public class HTTP_GetPresenceByAccountIdsRes {
        public AccountInfoWithPresence[] presences;
    }

    public class AccountIDReq {
        public UInt64 account_id;
    }

    public class TwoAccountIDsReq {
        public UInt64 subject_id;
        public UInt64 object_id;
    }

    public class GeneralQueryReq {
        public string text;
    }

    public class AccountInfoBasicSliceRes {
        public AccountInfoBasic[] accounts;
    }

    public class AccountInfoSliceRes {
        public AccountInfo[] accounts;
    }

    public class UpdatePushNotificationTokenReq {
        public UInt64 account_id;
        public string token;
    }

    public class GeneralRes {
        public int result;
    }

    //服务器相关

    public class HTTP_FindGameServerRes
    {
        public string server_addr;
        public string version;
        public string region;
        public string secret;
        public string server_grpc_addr;
        public int server_load;
        public int server_capacity;
        public int server_status; //ServerStatus
        public UInt64 match_id;
        /// <summary>
        /// 比赛专属ID-（内部使用，用于区分同个Match不同玩家）
        /// </summary>
        public UInt64 match_user_id;
    };


    //公告相关消息
    public class Notice {
        public UInt32 type;
        public UInt32 status;
        public UInt32 seq_id;
        public UInt64 target_id; // 通知的关注对象
        public UInt32 create_at; //minute
        public UInt32 expire_at; //minute
        public string title;
        public string content;
        public UInt64 source_id; // 触发通知的来源
        public string source_name; // 来源名称
        public AccountInfoBasic source_account; // 触发人的账号信息
        public bool need_push;
    };

    public class ReadNoticeReq {
        public UInt64 target_id;
        /// <summary>
        /// offset is UInt32 while limit is a signed int; RankingReq below uses int for both.
        /// </summary>
        public UInt32 offset;
        public int limit; // how many notices will be read
        public int filter_notice_type;
    };

    //之前公告读过的内容如何移除
    public class RemoveNoticeReq {
        /// <summary>
        /// Addresses notices by the same target_id, type and seq_id fields that Notice carries.
        /// </summary>
        public UInt64 target_id;
        public UInt32 type;
        public UInt32[] seq_id_list;
    };

    public class NoticeRes {
        /// <summary>
        /// length travels as its own field beside data and is not derived from the array here.
        /// </summary>
        public int length;
        public Notice[] data;
    };


    public class ReadAnnouncementReq {
        public UInt32 offset;
        public int limit; // how many notices will be read
        public string language; //需要读取的公告语言, empty返回所有语言的公告
        public int filter_announce_type;
    };

    public class Announcement {
        public UInt32 type;
        public UInt32 status;
        public UInt32 seq_id;
        public bool need_push;
        public int priority; //公告优先级, 越大越高
        public UInt32 create_at;
        public UInt32 start_at; // 公告开始的时间
        public UInt32 expire_at; // 公告的有效期
        public int interval_time; // 几何内有效
        public int repeat_num; // 重复次数
        public string language;
        public string title; // 公告标题
        public string brief; // 公告简介
        public string content; // 公告具体内容
    };

    public class AnnouncementRes {
        /// <summary>
        /// Sent alongside the page of announcements held in data.
        /// </summary>
        public UInt32 max_seq_id;
        public Announcement[] data;
    };

    //排行榜相关消息
    public class RankingReq {
        public RankingType type; // 排行榜类型
        public UInt64 account_id;
        public int offset;
        public int limit;
    };

    public class RankingData {
        public UInt64 account_id;
        public UInt32 position;
        /// <summary>
        /// score is signed while position is unsigned.
        /// </summary>
        public int score;
        public AccountInfoBasic profile;
    };

    public class RankingRes {
        public RankingData self_data;
        public RankingData[] data;
    };

    public class RecommandReq
    {
        public UInt64 account_id;
        /// <summary>
        /// Int64, the same type as AccountInfo.popularity.
        /// </summary>
        public Int64 popularity;
    }

    //聊天相关消息
    public class ChatMessage : SolneZa.TCPClientMessageBase
    {
        public int channel_type; //1-世界, 2-国家区域, 3-私聊, 4-低优先级世宿界聊天, 默认为1世界频道
        public UInt32 timestamp;
        public UInt64 receiver_id;
        public UInt64 sender_id;
        public string sender_name;
        public string content;
    };


    public class TCP_NtfHolder : SolneZa.TCPClientMessageBase
    {
        public UInt32 ret; //EPushCode
        public UInt32 cmd; //缓存ChatMessage.TYP
        public string data;
    };


    /// <summary>
    /// A plain class, unlike the three TCP_Friend classes below, which derive from the TCP message
    /// base.
    /// </summary>
    public class FriendNotification {
        public message.EFriendActionType action_type;
        public AccountInfoBasic from;
        public AccountInfoBasic to;
    }

    public class TCP_FriendRemoveRes : SolneZa.TCPClientMessageBase
    {
        public UInt64 remover;
    }

    public class TCP_FriendRequestRes : SolneZa.TCPClientMessageBase
    {
        public UInt64 adder;
    }

    public class TCP_FriendConfirmRes : SolneZa.TCPClientMessageBase
    {
        public AccountInfoWithPresence addee;
    }
}

/*
 * Builds telemetry events for network disconnects, HTTP errors, login and in-game actions, and
 * posts them as JSON to a log server. Each Log method creates one event object and copies its
 * arguments into public fields. The network events also copy device and screen facts from Unity's
 * SystemInfo and Screen. The method then hands the event to SendEventLog. Every event derived from
 * EventLoggerBase records the farm owner and local user IDs when it is constructed. SendEventLog
 * labels the request with the payload's runtime class name and serializes its public fields with
 * LitJson, so class and field names form the wire format.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using SolneZa;
using LitJson;
using message;
using Winter;

namespace COW
{
    static class GameEventLogger
    {
        /// <summary>
        /// Common fields for every sent event. The two IDs are field initializers, so they are read
        /// when each event is constructed, not when it is sent. Construction therefore depends on
        /// FarmManager.instance being available.
        /// </summary>
        public class EventLoggerBase
        {
            /// <summary>
            /// No method here assigns this field, so it is serialized with its default value unless
            /// a caller sets it.
            /// </summary>
            public string region;

            public UInt64 homeOwnerID = Winter.FarmManager.instance.OwnerUserID;
            public UInt64 userID = GameFacade.LocalPlayerUserID;
        }

        /// <summary>
        /// Only LogDisconnectFromNetwork fills this event, copying device details so the server
        /// sees the hardware and network context of the drop.
        /// </summary>
        public class EventDisconnectFromNetwork : EventLoggerBase
        {
            public UInt64 account_id;
            public string system_software;
            public string system_hardware;
            public int screen_width;
            public int screen_hight;
            public string dpi;
            public string cpu_hardware;
            public int memory;
            public string gl_render;
            public string gl_version;
            public string network;
            /// <summary>
            /// The enum is stored as its integer value, so reordering NetworkSessionType changes
            /// what stored numbers mean.
            /// </summary>
            public int disconnection_type; // NetworkSessionType
        }

        // http error log
        public class EventErrorInHTTP : EventLoggerBase
        {
            public UInt64 account_id;
            public string system_software;
            public string system_hardware;
            public string network;
            public string url;
        }

        #region Cow Specified

        // 化学反应即时生效
        public class Evt_ChemReactionImmediate : EventLoggerBase
        {
            public UInt16 chemReactionID;
        }

        // 开始钓鱼
        public class Evt_FishingStart : EventLoggerBase
        {
            public int cellX;
            public int cellZ;
        }

        // 成功钓到鱼
        public class Evt_FishingResult : EventLoggerBase
        {
            public UInt16 fishID;
        }

        // 成功抓到动物蛋
        public class Evt_AnimalCatch : EventLoggerBase
        {
            public UInt16 EggItemID;
        }

        // 购买动物蛋
        public class Evt_AnimalBuyEgg : EventLoggerBase
        {
            public UInt16 EggItemID;
            public UInt16 ItemCount;
        }

        // 在市场里购买
        public class Evt_BuyFromSystem : EventLoggerBase
        {
            public UInt16 ItemID;
            public UInt16 ItemCount;
        }

        // 摊位-管理
        public class Evt_StallManage : EventLoggerBase
        {
            public UInt16 StallID;
        }

        // 勘探站操作（进入/退出）
        public class Evt_Explore : EventLoggerBase
        {
            public byte ExploreLevel;
            public byte Enter;	// 0 - 退出；1 - 进入
        }

        // 拾起，放下家具
        public class Evt_PickupFurniture : EventLoggerBase
        {
            public UInt16 FurnitureDataID;
            public byte Success; // 1 - 成功; 0 - 失败
        }

        /// <summary>
        /// Unlike the pickup event, a drop carries no success flag.
        /// </summary>
        public class Evt_DropFurniture : EventLoggerBase
        {
            public UInt16 FurnitureDataID;
        }

        // 拾起，放下建筑
        public class Evt_PickupBuilding : EventLoggerBase
        {
            public UInt16 BuildingDataID;
            public byte Success; // 1 - 成功; 0 - 失败
        }

        public class Evt_DropBuilding : EventLoggerBase
        {
            public UInt16 BuildingDataID;
        }

        // 拾起，放下物品
        public class Evt_PickupItem : EventLoggerBase
        {
            public UInt16 ItemID;
        }

        /// <summary>
        /// A drop carries the item ID plus where it went, encoded as a byte.
        /// </summary>
        public class Evt_DropItem : EventLoggerBase
        {
            public UInt16 ItemID;
            public byte IsFar; // 1 - 丢地上; 0 - 放在就近家具上
        }

        // 拾起，放下动物
        public class Evt_PickupAnimal : EventLoggerBase
        {
            public UInt16 InteractID;
        }

        public class Evt_DropAnimal : EventLoggerBase
        {
            public UInt16 InteractID;
        }

        #endregion

        // log in
        public class EventLoginInfo
        {
            /// <summary>
            /// This class does not derive from EventLoggerBase. It therefore cannot be passed to
            /// SendEventLog and has no homeOwnerID or userID; LoginInfo returns it to the caller
            /// instead.
            /// </summary>
            public UInt64 account_id;
            public string game_server_id;
            public string event_time;
            public string game_id;
            public int plat_id;
            public int zone_area_id;
            public string client_version;
            public string system_software;
            public string system_hardware;
            public string telecom_oper;
            public string network;
            public int screen_width;
            public int screen_hight;
            public string dpi;
            public string cpu_hardware;
            public int memory;
            public string gl_render;
            public string gl_version;
            public string device_id;
            public string client_ip;
            public string language;
            public string open_id;
            public System.UInt32 open_id_type;
            public string device_type;
            public string device_model;
            public string region;
            public string others;

            /// <summary>
            /// LoginInfo never assigns the fields ending in _a, so they keep their defaults (null,
            /// false or 0) unless the caller fills them.
            /// </summary>
            public string serial_a;
            public string board_a;
            public string brand_a;
            public string fingerprint_a;
            public string hardware_a;
            public string manufacturer_a;
            public string bootloader_a;
            public string device_a;
            public string model_a;
            public string product_a;
            public string network_operator_a;
            public string network_type_a;
            public string imei_a;
            public string meid_a;
            public string subscriber_a;
            public string line_1_num_a;
            public bool check_emulator_files_a;
            public bool check_emulator_properties_a;
            public bool check_emulator_packages_a;
            public System.UInt64 check_emulator_files_list_a;
            public System.UInt64 check_emulator_properties_list_a;
            public System.UInt64 check_emulator_packages_list_a;
        }

        /// <summary>
        /// Captures device, display and network state at the moment of the disconnect and sends it.
        /// The network label is chosen in order: WIFI if IsUsingWIFI is true, otherwise
        /// CarrierDataNetwork if the carrier check passes, otherwise Others.
        /// </summary>
        public static void LogDisconnectFromNetwork(NetworkSessionType networkSessionType)
        {
            var evt = new EventDisconnectFromNetwork();
            evt.account_id = GameFacade.LocalPlayerUserID;
            evt.system_software = SystemInfo.operatingSystem;
            evt.system_hardware = SystemInfo.deviceType.ToString();
            evt.screen_width = Screen.width;
            evt.screen_hight = Screen.height;
            evt.dpi = Screen.dpi.ToString();
            // Joins processor type, frequency and core count with " | ". For example, an
            // eight-core 2000 MHz chip named ARM64 gives "ARM64 | 2000 | 8".
            evt.cpu_hardware = SystemInfo.processorType + " | " + SystemInfo.processorFrequency + " | " + SystemInfo.processorCount;
            evt.memory = SystemInfo.systemMemorySize;
            evt.gl_render = SystemInfo.graphicsDeviceName;
            evt.gl_version = SystemInfo.graphicsDeviceVersion;
            var networkType = "Others";
            if (NetworkInternetStats.IsUsingWIFI())
            {
                networkType = "WIFI";
            }
            else if (NetworkInternetStats.IsUsingCarrierDataNetwork())
            {
                networkType = "CarrierDataNetwork";
            }
            evt.network = networkType;
            evt.disconnection_type = (int)networkSessionType;
            SendEventLog(evt);
        }

        /// <summary>
        /// Reports a failed HTTP request with a reduced device profile (no screen, CPU or GPU
        /// details) plus the URL. The network label follows the same WIFI, carrier, Others order.
        /// </summary>
        public static void LogErrorInHTTP(string url)
        {
            var evt = new EventErrorInHTTP();
            evt.account_id = GameFacade.LocalPlayerUserID;
            evt.system_software = SystemInfo.operatingSystem;
            evt.system_hardware = SystemInfo.deviceType.ToString();

            var networkType = "Others";
            if (NetworkInternetStats.IsUsingWIFI())
            {
                networkType = "WIFI";
            }
            else if (NetworkInternetStats.IsUsingCarrierDataNetwork())
            {
                networkType = "CarrierDataNetwork";
            }

            evt.network = networkType;
            evt.url = url;
            SendEventLog(evt);
        }

        /// <summary>
        /// The action logs from here on share one pattern: construct the event, which captures the
        /// owner and user IDs, copy the arguments, and send.
        /// </summary>
        public static void LogEvtChemReactionImmediate(UInt16 chemReactionID)
        {
            Evt_ChemReactionImmediate evt = new Evt_ChemReactionImmediate();
            evt.chemReactionID = chemReactionID;

            SendEventLog(evt);
        }

        public static void LogFishingStart(int cellX, int cellZ)
        {
            Evt_FishingStart evt = new Evt_FishingStart();
            evt.cellX = cellX;
            evt.cellZ = cellZ;

            SendEventLog(evt);
        }

        public static void LogFishingResult(UInt16 fishID)
        {
            Evt_FishingResult evt = new Evt_FishingResult();
            evt.fishID = fishID;

            SendEventLog(evt);
        }

        public static void LogCaughtAnimalEgg(UInt16 eggItemID)
        {
            Evt_AnimalCatch evt = new Evt_AnimalCatch();
            evt.EggItemID = eggItemID;

            SendEventLog(evt);
        }

        public static void LogAnimalBuylEgg(UInt16 eggItemID, UInt16 count)
        {
            Evt_AnimalBuyEgg evt = new Evt_AnimalBuyEgg();
            evt.EggItemID = eggItemID;
            evt.ItemCount = count;

            SendEventLog(evt);
        }

        public static void LogBuyFromSystem(UInt16 itemID, UInt16 count)
        {
            Evt_BuyFromSystem evt = new Evt_BuyFromSystem();
            evt.ItemID = itemID;
            evt.ItemCount = count;

            SendEventLog(evt);
        }

        public static void LogManageStall(UInt16 stallID)
        {
            Evt_StallManage evt = new Evt_StallManage();
            evt.StallID = stallID;

            SendEventLog(evt);
        }

        /// <summary>
        /// The bool is stored as byte 1 for true and 0 for false, so the payload holds a number
        /// rather than a JSON boolean.
        /// </summary>
        public static void LogExplore(byte level, bool enter)
        {
            Evt_Explore evt = new Evt_Explore();
            evt.ExploreLevel = level;
            evt.Enter = enter ? (byte)1 : (byte)0;

            SendEventLog(evt);
        }

        /// <summary>
        /// Failed attempts are logged too, with Success set to 0, rather than the send being
        /// skipped.
        /// </summary>
        public static void LogPickupFurniture(UInt16 funitureDataID, bool success)
        {
            Evt_PickupFurniture evt= new Evt_PickupFurniture();
            evt.FurnitureDataID = funitureDataID;
            evt.Success = success ? (byte)1 : (byte)0;

            SendEventLog(evt);
        }

        public static void LogDropFurniture(UInt16 funitureDataID)
        {
            Evt_DropFurniture evt= new Evt_DropFurniture();
            evt.FurnitureDataID = funitureDataID;

            SendEventLog(evt);
        }

        public static void LogPickupBuilding(UInt16 buildingDataID, bool success)
        {
            Evt_PickupBuilding evt= new Evt_PickupBuilding();
            evt.BuildingDataID = buildingDataID;
            evt.Success = success ? (byte)1 : (byte)0;

            SendEventLog(evt);
        }

        public static void LogDropBuilding(UInt16 buildingDataID)
        {
            Evt_DropBuilding evt= new Evt_DropBuilding();
            evt.BuildingDataID = buildingDataID;

            SendEventLog(evt);
        }

        public static void LogPickupItem(UInt16 itemID)
        {
            Evt_PickupItem evt = new Evt_PickupItem();
            evt.ItemID = itemID;

            SendEventLog(evt);
        }

        /// <summary>
        /// isFar true becomes 1 and false becomes 0, following the IsFar field convention.
        /// </summary>
        public static void LogDropItem(UInt16 itemID, bool isFar)
        {
            Evt_DropItem evt = new Evt_DropItem();
            evt.ItemID = itemID;
            evt.IsFar = isFar ? (byte)1 : (byte)0;

            SendEventLog(evt);
        }

        public static void LogPickupAnimal(UInt16 interactID)
        {
            Evt_PickupAnimal evt = new Evt_PickupAnimal();
            evt.InteractID = interactID;

            SendEventLog(evt);
        }

        public static void LogDropAnimal(UInt16 interactID)
        {
            Evt_DropAnimal evt= new Evt_DropAnimal();
            evt.InteractID = interactID;

            SendEventLog(evt);
        }

        /// <summary>
        /// Returns without sending when no log server address is configured, so every Log method is
        /// a no-op in that case. Otherwise event_type is the runtime class name, for example
        /// "Evt_FishingStart". event_payload is the LitJson text of all public fields, including
        /// the inherited IDs, so renaming a class or field changes what the server receives.
        /// </summary>
        static void SendEventLog(EventLoggerBase payload)
        {
            if (string.IsNullOrEmpty(GameConfig.LogServerAddr))
                return;

            var req = new HTTP_EventLogReq();
            req.event_type = payload.GetType().Name;
            req.event_payload = JsonMapper.ToJson(payload);
            SolneZa.HttpManager.instance.RequestPost(GameConfig.LogServerAddr, ServiceMessageTypeHTTP.LogEvent.ToString(), req);
        }

        /// <summary>
        /// Uses the device's local time, 24-hour clock, ordered year-month-day then
        /// hour:minute:second.
        /// </summary>
        private static string GetCurrentDateTime()
        {
            return System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        // login
        public static EventLoginInfo LoginInfo()
        {
            // Builds the login record without sending it. account_id, open_id, region and similar
            // identity fields are left at zero or empty, while game_id and plat_id are set to
            // fixed values.
            var evt = new EventLoginInfo();
            evt.account_id = 0;
            var networkType = "Others";
            if (NetworkInternetStats.IsUsingWIFI()) {
                networkType = "WIFI";
            }
            else if (NetworkInternetStats.IsUsingCarrierDataNetwork()) {
                networkType = "CarrierDataNetwork";
            }
            evt.game_server_id = string.Empty;
            evt.event_time = GetCurrentDateTime();
            evt.game_id = "winter";
            evt.zone_area_id = 0;
            evt.client_version = SolneZa.ResHotUpdater.instance.Version;
            evt.system_software = SystemInfo.operatingSystem;
            evt.system_hardware = SystemInfo.deviceType.ToString();
            evt.telecom_oper = PlatformUtility.GetNetworkName();
            evt.network = networkType;
            evt.screen_width = Screen.width;
            evt.screen_hight = Screen.height;
            evt.dpi = Screen.dpi.ToString();
            evt.cpu_hardware = SystemInfo.processorType + " | " + SystemInfo.processorFrequency + " | " + SystemInfo.processorCount;
            evt.memory = SystemInfo.systemMemorySize;
            evt.gl_render = SystemInfo.graphicsDeviceName;
            evt.gl_version = SystemInfo.graphicsDeviceVersion;
            // The device identifier and GameConfig.DevID are joined with no separator.
            evt.device_id = PlatformUtility.DeviceIdentifier + GameConfig.DevID;
            evt.client_ip = Network.player.ipAddress;
            // The current localization language is converted to its abbreviation by
            // LocLangConvert.
            evt.language = LocLangConvert.GetAbbr(SolneZa.LocManager.instance.CurrentLanguage);
            evt.open_id = string.Empty;
            evt.open_id_type = 0;
            evt.device_type = SystemInfo.deviceType.ToString();
            evt.device_model = SystemInfo.deviceModel;
            evt.region = string.Empty;
            evt.others = string.Empty;
            evt.plat_id = 1;
            return evt;
        }

    }
}

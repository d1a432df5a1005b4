// Stands in for the game server (UDP) on 127.0.0.1:PORT. It speaks MatchGameClient's framing
// (CONNECT / CONNECT_ACK, DATA, RELIABLE with a sequence number and ACK, DISCONNECT), answers the
// join sequence from what it holds for the account and the home (what the client pushed last,
// else a new player's defaults), relays what one player sends to the others in the room, keeps
// the market stalls' shops, answers pings and time sync and sees players leave. It does not
// compute farm results: requests whose result the real server computes get no answer (the README
// lists them).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using message;
using SolneZa;

namespace Servers
{
    public class GameServer
    {
        private const double ResendInterval = 0.2;
        private const int MaxResends = 8;
        private const double SyncTimeInterval = 2.0;
        /// <summary>A client silent this long (seconds) has left; its game sends a ping every second.</summary>
        private const double SilenceLimit = 10.0;
        /// <summary>The client's simulation step (COWGameEntry's Time.fixedDeltaTime) in ms: server ticks count these.</summary>
        private const double TickMs = 33.0;
        /// <summary>Hero.csv's max_hp and max_sp, the same for every hero: a new player's HP and SP.</summary>
        private const int NewPlayerHpSp = 100;
        private const byte LeaveMapID = byte.MaxValue;
        /// <summary>The market stall's slots (its item's capacity, Item.csv 5704): a shop's prices.</summary>
        private const int StallSlots = 12;

        /// <summary>
        /// Messages a client sends that the others get under the same id and the sender's PlayerID:
        /// the S2C form is the PlayerID byte followed by the client's message.
        /// </summary>
        private static readonly HashSet<uint> RelayedWithPlayerID = new HashSet<uint>
        {
            (uint)MatchUDPMessageID.RUDP_PLAYER_MAP_CHANGE,
            (uint)MatchUDPMessageID.RUDP_SEND_MESSAGE,
            (uint)MatchUDPMessageID.RUDP_FIRE_PICKUP,
            (uint)MatchUDPMessageID.RUDP_FIRE_DROP,
            (uint)MatchUDPMessageID.RUDP_FIRE_COLLECT,
            (uint)MatchUDPMessageID.RUDP_PlayerShow_Dance,
            (uint)MatchUDPMessageID.RUDP_PlayerShow_Face,
            (uint)MatchUDPMessageID.RUDP_GS_TALK,
        };

        /// <summary>Notices about animals and pickups, and kept storage boxes, that the others get as they are.</summary>
        private static readonly HashSet<uint> RelayedAsSent = new HashSet<uint>
        {
            (uint)MatchUDPMessageID.RUDP_STORAGE_BOX_SINGLE,
            (uint)MatchUDPMessageID.RUDP_ANIMAL_OUTPUT_START,
            (uint)MatchUDPMessageID.RUDP_ANIMAL_IMPRESSION,
            (uint)MatchUDPMessageID.RUDP_AI_MOVE_TO_NTF,
            (uint)MatchUDPMessageID.RUDP_SET_NICK_NAME_NTF,
            (uint)MatchUDPMessageID.RUDP_PICKUP_LANDED_NTF,
            (uint)MatchUDPMessageID.RUDP_PICKUP_DIE,
        };

        private class Session
        {
            public IPEndPoint EndPoint;
            public ushort NextSendSeq;
            public ushort NextRecvSeq;
            public readonly Dictionary<ushort, Pending> Pending = new Dictionary<ushort, Pending>();
            public readonly Dictionary<ushort, byte[]> Early = new Dictionary<ushort, byte[]>();
            public double LastReceivedAt;
            public double LastSyncAt;
            public Room Room;
            public PPlayerJoinInfo Player;
        }

        private class Pending
        {
            public byte[] Datagram;
            public double SentAt;
            public int Resends;
        }

        private class Room
        {
            public ulong OwnerID;
            public double StartedAt;
            public readonly List<Session> Players = new List<Session>();
        }

        /// <summary>A home as the stand-in holds it: its houses (BuildingID 0 the farm) and maps.</summary>
        private class Home
        {
            public SL_HouseInfo[] Houses;
            public readonly SortedDictionary<byte, SL_Map> Maps = new SortedDictionary<byte, SL_Map>();
        }

        private readonly object m_Lock = new object();
        private readonly UdpClient m_Udp;
        private readonly int m_RoomSize;
        private readonly System.Diagnostics.Stopwatch m_Clock = System.Diagnostics.Stopwatch.StartNew();
        private readonly Dictionary<IPEndPoint, Session> m_Sessions = new Dictionary<IPEndPoint, Session>();
        private readonly Dictionary<ulong, Room> m_Rooms = new Dictionary<ulong, Room>();
        private readonly Dictionary<ulong, Home> m_Homes = new Dictionary<ulong, Home>();
        private readonly Dictionary<ulong, C2S_RUDP_Offline_Earnings_NTF> m_Pushed = new Dictionary<ulong, C2S_RUDP_Offline_Earnings_NTF>();
        private volatile bool m_Running;

        public int Port { get; private set; }

        /// <summary>
        /// When false the server drops what it receives and sends nothing, as a server gone silent.
        /// </summary>
        public bool Answering = true;

        public GameServer(int port, int roomSize)
        {
            m_RoomSize = roomSize;
            m_Udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            Port = ((IPEndPoint)m_Udp.Client.LocalEndPoint).Port;
        }

        private double Now
        {
            get { return m_Clock.Elapsed.TotalSeconds; }
        }

        public void Start()
        {
            m_Running = true;
            new Thread(Run) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public void Stop()
        {
            m_Running = false;
            m_Udp.Close();
        }

        private void Run()
        {
            while (m_Running)
            {
                try
                {
                    if (m_Udp.Client.Poll(20000, SelectMode.SelectRead))
                    {
                        IPEndPoint from = null;
                        byte[] datagram = m_Udp.Receive(ref from);
                        if (Answering)
                        {
                            lock (m_Lock)
                            {
                                Receive(from, datagram);
                            }
                        }
                    }
                    if (Answering)
                    {
                        lock (m_Lock)
                        {
                            Tick();
                        }
                    }
                }
                catch (SocketException)
                {
                    // A client that went away answers with a refusal; its session times out.
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private void Receive(IPEndPoint from, byte[] datagram)
        {
            if (datagram.Length == 0)
            {
                return;
            }
            Session session;
            m_Sessions.TryGetValue(from, out session);
            if (datagram[0] == MatchGameClient.CONNECT)
            {
                if (session == null)
                {
                    session = new Session { EndPoint = from, LastSyncAt = Now };
                    m_Sessions[from] = session;
                }
                session.LastReceivedAt = Now;
                SendRaw(session, new byte[] { MatchGameClient.CONNECT_ACK });
                return;
            }
            if (session == null)
            {
                return;
            }
            session.LastReceivedAt = Now;
            switch (datagram[0])
            {
                case MatchGameClient.DATA:
                    if (datagram.Length >= 5)
                    {
                        Handle(session, BitConverter.ToUInt32(datagram, 1), Payload(datagram, 5));
                    }
                    break;
                case MatchGameClient.RELIABLE:
                    if (datagram.Length >= 7)
                    {
                        ReceiveReliable(session, BitConverter.ToUInt16(datagram, 1), datagram);
                    }
                    break;
                case MatchGameClient.ACK:
                    if (datagram.Length >= 3)
                    {
                        session.Pending.Remove(BitConverter.ToUInt16(datagram, 1));
                    }
                    break;
                case MatchGameClient.DISCONNECT:
                    Drop(session);
                    break;
            }
        }

        /// <summary>
        /// Acks each reliable datagram and handles it once, in sequence order, keeping those that
        /// come early.
        /// </summary>
        private void ReceiveReliable(Session session, ushort seq, byte[] datagram)
        {
            byte[] ack = new byte[] { MatchGameClient.ACK, 0, 0 };
            BitConverter.GetBytes(seq).CopyTo(ack, 1);
            SendRaw(session, ack);
            if ((short)(seq - session.NextRecvSeq) < 0)
            {
                return;
            }
            session.Early[seq] = datagram;
            byte[] next;
            while (m_Sessions.ContainsKey(session.EndPoint) && session.Early.TryGetValue(session.NextRecvSeq, out next))
            {
                session.Early.Remove(session.NextRecvSeq);
                session.NextRecvSeq++;
                Handle(session, BitConverter.ToUInt32(next, 3), Payload(next, 7));
            }
        }

        private static byte[] Payload(byte[] datagram, int offset)
        {
            byte[] payload = new byte[datagram.Length - offset];
            Array.Copy(datagram, offset, payload, 0, payload.Length);
            return payload;
        }

        private static T Read<T>(byte[] payload) where T : UDPClientMessageBase, new()
        {
            T msg = new T();
            msg.UnSerialize(new BinaryReader(new MemoryStream(payload)));
            return msg;
        }

        private void Handle(Session session, uint msgId, byte[] payload)
        {
            Room room = session.Room;
            switch ((MatchUDPMessageID)msgId)
            {
                case MatchUDPMessageID.RUDP_JOIN_MATCH:
                    Join(session, Read<C2S_RUDP_JoinMatch_Req>(payload));
                    return;
                case MatchUDPMessageID.UDP_PING:
                    SendData(session, msgId, payload);
                    return;
                case MatchUDPMessageID.UDP_SYNC_SERVER_TIME:
                    return;
            }
            if (room == null)
            {
                return;
            }
            switch ((MatchUDPMessageID)msgId)
            {
                case MatchUDPMessageID.UDP_PLAYER_STATE_SYNC:
                {
                    C2S_UDP_PlayerState_Req req = Read<C2S_UDP_PlayerState_Req>(payload);
                    req.PlayerState.PlayerID = session.Player.PlayerID;
                    session.Player.Position = req.PlayerState.Position;
                    S2C_UDP_PlayerState_Res res = new S2C_UDP_PlayerState_Res { TickCount = req.TickCount, PlayerStates = new[] { req.PlayerState } };
                    foreach (Session other in Others(session))
                    {
                        SendData(other, msgId, Bytes(res));
                    }
                    return;
                }
                case MatchUDPMessageID.UDP_UPDATE_PING_TIME:
                    foreach (Session each in room.Players)
                    {
                        SendData(each, msgId, WithPlayerID(session, payload));
                    }
                    return;
                case MatchUDPMessageID.RUDP_PLAYER_MAP_CHANGE:
                    if (Read<C2S_RUDP_MapChange_Req>(payload).MapID == LeaveMapID)
                    {
                        Leave(session);
                        return;
                    }
                    break;
                case MatchUDPMessageID.RUDP_PLAYER_INVENTORY_CURRENT_SLOT:
                {
                    session.Player.CurrentInventorySlot = Read<C2S_RUDP_Inventory_Current_Slot>(payload).Slot;
                    SL_Player held = PushedPlayer(session.Player.UserID);
                    SL_InventoryItem item = held != null && session.Player.CurrentInventorySlot < held.InventoryItems.Length
                        ? held.InventoryItems[session.Player.CurrentInventorySlot] : null;
                    session.Player.CurrentItemDataID = item != null ? item.ItemDataID : (ushort)0;
                    session.Player.CurrentItemCount = item != null && item.CountList != null ? (byte)item.CountList.Sum(c => c) : (byte)0;
                    S2C_RUDP_3P_Current_Item current = new S2C_RUDP_3P_Current_Item
                    {
                        PlayerID = session.Player.PlayerID,
                        ItemDataID = session.Player.CurrentItemDataID,
                        Count = session.Player.CurrentItemCount,
                    };
                    foreach (Session other in Others(session))
                    {
                        SendReliable(other, (uint)MatchUDPMessageID.RUDP_3P_CURRENT_ITEM, Bytes(current));
                    }
                    return;
                }
                case MatchUDPMessageID.RUDP_OFFLINE_EARNINGS_NTF:
                    m_Pushed[session.Player.UserID] = Read<C2S_RUDP_Offline_Earnings_NTF>(payload);
                    return;
                case MatchUDPMessageID.RUDP_STORAGE_BOX_SINGLE:
                {
                    SL_StorageBox box = Read<SL_StorageBox>(payload);
                    SL_Map map = HomeOf(room.OwnerID, 0).Maps.Values.First();
                    map.StorageBoxes = map.StorageBoxes.Where(b => b.UniqueID != box.UniqueID).Concat(new[] { box }).ToArray();
                    break;
                }
                case MatchUDPMessageID.RUDP_SHOP_START:
                case MatchUDPMessageID.RUDP_SHOP_SET_PRICE:
                case MatchUDPMessageID.RUDP_SHOP_OPEN_NTF:
                case MatchUDPMessageID.RUDP_SHOP_END:
                    Shop(session, (MatchUDPMessageID)msgId, payload);
                    return;
            }
            if (RelayedWithPlayerID.Contains(msgId))
            {
                foreach (Session other in Others(session))
                {
                    SendReliable(other, msgId, WithPlayerID(session, payload));
                }
            }
            else if (RelayedAsSent.Contains(msgId))
            {
                foreach (Session other in Others(session))
                {
                    SendReliable(other, msgId, payload);
                }
            }
            else
            {
                Console.WriteLine("game server: " + (MatchUDPMessageID)msgId + " (" + msgId + ") from player " + session.Player.PlayerID + ", not answered");
            }
        }

        /// <summary>
        /// The join sequence: the result, the home, its maps, the players (the joiner's own first,
        /// then those already in the room, who get the joiner's), the joiner's SL_Player, the
        /// match start and the join's end.
        /// </summary>
        private void Join(Session session, C2S_RUDP_JoinMatch_Req req)
        {
            Leave(session);
            Room room;
            if (!m_Rooms.TryGetValue(req.RoomID, out room))
            {
                room = new Room { OwnerID = req.HostUserID, StartedAt = Now };
                m_Rooms[req.RoomID] = room;
            }
            byte playerID = 1;
            while (room.Players.Any(p => p.Player.PlayerID == playerID))
            {
                playerID++;
            }
            if (room.Players.Count >= m_RoomSize || playerID > (byte)COW.PlayerID.MAXPLAYERID)
            {
                SendReliable(session, (uint)MatchUDPMessageID.RUDP_JOIN_MATCH,
                    Bytes(new S2C_RUDP_JoinMatch_Res { Reason = MatchUDPMessageErrorCode.ERR_JOINMATCH_FAILED_ROOM_FULL }));
                return;
            }

            SL_Player player = PushedPlayer(req.UserID) ?? new SL_Player
            {
                UserID = req.UserID,
                HP = NewPlayerHpSp,
                SP = NewPlayerHpSp,
                SkillsExp = new uint[0],
                InventoryItems = new SL_InventoryItem[0],
                Position = req.InitPosition,
                UnlockedItemIDs = new ushort[0],
                UnlockedChemReactionIDs = new ushort[0],
                GameTasksInfo = new SL_GameTasksInfo { DailyTaskInfo = new SL_DailyTaskInfo { DailyTasks = new SL_SingleDailyTask[0] } },
                ActiveChemReactionList = new SL_ActiveChemReaction[0],
                FarmDex = new SL_FarmDex[0],
            };
            session.Room = room;
            session.Player = new PPlayerJoinInfo
            {
                UserID = req.UserID,
                PlayerID = playerID,
                TeamID = (byte)COW.ETeamID.kPlayer,
                HeroID = (ushort)req.HeroID,
                NickName = req.NickName,
                Position = req.InitPosition,
                Gender = req.Gender,
                EyeID = req.EyeID,
                SkinID = req.SkinID,
                HairID = req.HairID,
                ClothesID = req.ClothesID,
                CurrentInventorySlot = player.CurrentInventorySlot,
            };
            Console.WriteLine("game server: " + req.UserID + " joins room " + req.RoomID + " as player " + playerID);

            uint tick = ServerTick(room);
            SendReliable(session, (uint)MatchUDPMessageID.RUDP_JOIN_MATCH, Bytes(new S2C_RUDP_JoinMatch_Res
            {
                Reason = MatchUDPMessageErrorCode.SUCCESS,
                TeamID = session.Player.TeamID,
                MatchTime = (int)((Now - room.StartedAt) * 1000),
            }));
            // The home and its maps come before the players: a joining player stands on a grid
            // that the maps have loaded, and knows whether the home is its own.
            Home home = HomeOf(room.OwnerID, req.MapID);
            SendReliable(session, (uint)MatchUDPMessageID.RUDP_HOMEINFO_NTF, Bytes(new S2C_RUDP_HomeInfo_NTF { UserID = room.OwnerID, HomeHouseInfo = home.Houses }));
            foreach (KeyValuePair<byte, SL_Map> map in home.Maps)
            {
                SendReliable(session, (uint)MatchUDPMessageID.RUDP_INISTATE_MAP, Bytes(new S2C_RUDP_INI_State_Map { MapID = map.Key, SL_MapData = map.Value }));
            }
            SendReliable(session, (uint)MatchUDPMessageID.RUDP_PLAYER_JOIN, Bytes(new S2C_RUDP_PlayerJoin_Res { Player = session.Player, TickCount = tick }));
            foreach (Session other in room.Players)
            {
                SendReliable(session, (uint)MatchUDPMessageID.RUDP_PLAYER_JOIN, Bytes(new S2C_RUDP_PlayerJoin_Res { Player = other.Player, TickCount = tick }));
                SendReliable(other, (uint)MatchUDPMessageID.RUDP_PLAYER_JOIN, Bytes(new S2C_RUDP_PlayerJoin_Res { Player = session.Player, TickCount = tick }));
            }
            room.Players.Add(session);

            SendReliable(session, (uint)MatchUDPMessageID.RUDP_SINGLE_PLAYER, Bytes(player));
            SendReliable(session, (uint)MatchUDPMessageID.RUDP_MATCH_START, Bytes(new S2C_RUDP_MatchStart_Res { PendingTime = 0, ServerTickCount = (int)tick }));
            SendReliable(session, (uint)MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE, Bytes(new S2C_RUDP_PlayerJoin_Done_Res { PlayerID = playerID }));
            SyncTime(session);
        }

        /// <summary>
        /// The stalls' shops, kept in the home's farm map: started (not open) or renamed on the box
        /// asked; a slot's price, opened or paused, ended, each for the sender's own shop only. The
        /// room gets the shop after each change (an ended one with StartTime 0), the others the open flag.
        /// </summary>
        private void Shop(Session session, MatchUDPMessageID msgId, byte[] payload)
        {
            SL_Map map = HomeOf(session.Room.OwnerID, 0).Maps.Values.First();
            SL_Shop shop = map.Shops.FirstOrDefault(s => s.ShopOwnerID == session.Player.UserID);
            switch (msgId)
            {
                case MatchUDPMessageID.RUDP_SHOP_START:
                {
                    C2S_RUDP_Shop_Start req = Read<C2S_RUDP_Shop_Start>(payload);
                    if (shop == null)
                    {
                        shop = new SL_Shop
                        {
                            UniqueID = req.BoxUniqueID,
                            ShopOwnerID = session.Player.UserID,
                            Prices = new ushort[StallSlots],
                            InventoryBackup = new SL_InventoryItem[0],
                            StartTime = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
                            TradeRecords = new SL_TradeRecord[0],
                        };
                        map.Shops = map.Shops.Concat(new[] { shop }).ToArray();
                    }
                    shop.ShopName = req.ShopName;
                    break;
                }
                case MatchUDPMessageID.RUDP_SHOP_SET_PRICE:
                {
                    C2S_RUDP_Shop_SetPrice req = Read<C2S_RUDP_Shop_SetPrice>(payload);
                    if (shop == null || shop.UniqueID != req.BoxUniqueID || req.SlotIndex >= shop.Prices.Length)
                    {
                        return;
                    }
                    shop.Prices[req.SlotIndex] = req.Price;
                    break;
                }
                case MatchUDPMessageID.RUDP_SHOP_OPEN_NTF:
                    if (shop == null)
                    {
                        return;
                    }
                    shop.IsOpen = Read<C2S_RUDP_Shop_Open_NTF>(payload).IsOpen;
                    foreach (Session other in Others(session))
                    {
                        SendReliable(other, (uint)msgId, Bytes(new S2C_RUDP_Shop_Open_NTF { BoxUniqueID = shop.UniqueID, IsOpen = shop.IsOpen }));
                    }
                    return;
                case MatchUDPMessageID.RUDP_SHOP_END:
                {
                    if (shop == null || shop.UniqueID != Read<C2S_RUDP_Shop_End>(payload).BoxUniqueID)
                    {
                        return;
                    }
                    map.Shops = map.Shops.Where(s => s != shop).ToArray();
                    shop.StartTime = 0;
                    break;
                }
            }
            foreach (Session each in session.Room.Players)
            {
                SendReliable(each, (uint)MatchUDPMessageID.RUDP_SHOP_SINGLE, Bytes(shop));
            }
        }

        /// <summary>The SL_Player the account pushed last (OFFLINE_EARNINGS_NTF), or null.</summary>
        private SL_Player PushedPlayer(ulong userID)
        {
            C2S_RUDP_Offline_Earnings_NTF pushed;
            return m_Pushed.TryGetValue(userID, out pushed) ? pushed.PlayerInfo : null;
        }

        /// <summary>
        /// The farm's market stall (InteractData furniture 55, closed), where the farm scene's booth
        /// stands: (3, 0, 5) from the farm grid's centre.
        /// </summary>
        private static SL_Furniture MarketStall
        {
            get
            {
                return new SL_Furniture
                {
                    BoxElementInfo = new SL_BoxElement { UniqueID = 1, CenterPosition = new PVector3Int { X = 300, Z = 500 }, BuffList = new SL_BuffInfo[0], TriggerBoxElementIDs = new ushort[0] },
                    InteractEntityInfo = new SL_InteractEntity { ID = 55 },
                };
            }
        }

        /// <summary>
        /// The owner's home; a new home is the farm alone (BuildingID 0, its map farmMapID) with
        /// its market stall.
        /// </summary>
        private Home HomeOf(ulong ownerID, byte farmMapID)
        {
            Home home;
            if (!m_Homes.TryGetValue(ownerID, out home))
            {
                home = new Home();
                home.Houses = new[]
                {
                    new SL_HouseInfo
                    {
                        BuildingID = 0,
                        FloorList = new[]
                        {
                            new SL_FloorInfo { RoomList = new byte[] { 0 }, MapIDList = new[] { farmMapID }, WallPaper = new ushort[] { 0 }, GroundPaper = new ushort[] { 0 } },
                        },
                    },
                };
                home.Maps[farmMapID] = new SL_Map
                {
                    Animals = new SL_Animal[0],
                    Fields = new SL_Field[0],
                    Furnitures = new[] { MarketStall },
                    Minerals = new SL_Mineral[0],
                    Pickups = new SL_Pickup[0],
                    Buildings = new SL_Building[0],
                    StorageBoxes = new SL_StorageBox[0],
                    Shops = new SL_Shop[0],
                    WildFishes = new SL_WildFish[0],
                    InteractTriggers = new SL_InteractTrigger[0],
                    InteractorInfos = new SL_InteractorListInfo[0],
                };
                m_Homes[ownerID] = home;
            }
            return home;
        }

        private uint ServerTick(Room room)
        {
            // Zero reads as "no server tick yet" on the client, so the count starts at 1.
            return 1 + (uint)((Now - room.StartedAt) * 1000 / TickMs);
        }

        private void SyncTime(Session session)
        {
            session.LastSyncAt = Now;
            SendData(session, (uint)MatchUDPMessageID.UDP_SYNC_SERVER_TIME, Bytes(new S2C_UDP_SyncServerTime_Req { ServerGameTickCount = ServerTick(session.Room) }));
        }

        /// <summary>
        /// Resends what is not acknowledged, syncs the time of the players in rooms and drops the
        /// sessions that went silent or stopped acknowledging.
        /// </summary>
        private void Tick()
        {
            double now = Now;
            foreach (Session session in m_Sessions.Values.ToList())
            {
                if (now - session.LastReceivedAt > SilenceLimit || session.Pending.Values.Any(p => p.Resends >= MaxResends))
                {
                    Drop(session);
                    continue;
                }
                foreach (Pending pending in session.Pending.Values.Where(p => now - p.SentAt >= ResendInterval))
                {
                    pending.Resends++;
                    pending.SentAt = now;
                    SendRaw(session, pending.Datagram);
                }
                if (session.Room != null && now - session.LastSyncAt >= SyncTimeInterval)
                {
                    SyncTime(session);
                }
            }
        }

        /// <summary>The player leaves its room; the others get PlayerQuit.</summary>
        private void Leave(Session session)
        {
            Room room = session.Room;
            if (room == null)
            {
                return;
            }
            session.Room = null;
            room.Players.Remove(session);
            Console.WriteLine("game server: player " + session.Player.PlayerID + " leaves");
            foreach (Session other in room.Players)
            {
                SendReliable(other, (uint)MatchUDPMessageID.RUDP_PLAYER_QUIT, Bytes(new S2C_RUDP_PlayerQuit_Res { PlayerID = session.Player.PlayerID }));
            }
        }

        private void Drop(Session session)
        {
            Leave(session);
            m_Sessions.Remove(session.EndPoint);
        }

        private static IEnumerable<Session> Others(Session session)
        {
            return session.Room.Players.Where(p => p != session).ToList();
        }

        private static byte[] WithPlayerID(Session session, byte[] payload)
        {
            byte[] bytes = new byte[payload.Length + 1];
            bytes[0] = session.Player.PlayerID;
            payload.CopyTo(bytes, 1);
            return bytes;
        }

        private static byte[] Bytes(UDPClientMessageBase msg)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            msg.Serialize(writer);
            writer.Flush();
            return stream.ToArray();
        }

        /// <summary>A datagram: DATA, id, message; or RELIABLE, sequence number, id, message.</summary>
        private static byte[] Datagram(ushort? seq, uint msgId, byte[] payload)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(seq.HasValue ? MatchGameClient.RELIABLE : MatchGameClient.DATA);
            if (seq.HasValue)
            {
                writer.Write(seq.Value);
            }
            writer.Write(msgId);
            writer.Write(payload);
            writer.Flush();
            return stream.ToArray();
        }

        private void SendData(Session session, uint msgId, byte[] payload)
        {
            SendRaw(session, Datagram(null, msgId, payload));
        }

        private void SendReliable(Session session, uint msgId, byte[] payload)
        {
            byte[] datagram = Datagram(session.NextSendSeq, msgId, payload);
            session.Pending[session.NextSendSeq] = new Pending { Datagram = datagram, SentAt = Now };
            session.NextSendSeq++;
            SendRaw(session, datagram);
        }

        private void SendRaw(Session session, byte[] datagram)
        {
            try
            {
                m_Udp.Send(datagram, datagram.Length, session.EndPoint);
            }
            catch (SocketException)
            {
            }
        }
    }
}

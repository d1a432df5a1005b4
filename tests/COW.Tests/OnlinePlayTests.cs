/*
 * Exercises the game's online play with xUnit, in two ways. Tests that boot a GamePlayer run it
 * against an in-process login server and GameServer on free ports, with Peer clients acting as
 * other players in the same room. Tests of MatchGameClient's framing connect it to a bare
 * UdpClient on loopback instead of a server. The fixture copies the DevConfig server lists and the
 * static UDPParameters at construction and restores them in Dispose, because Boot and the resend
 * tests change them. RunUntil is the main loop: it runs engine frames, keeps m_Game recording
 * whichever match client the current game holds, and updates peers until a condition holds or 20
 * seconds pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using message;
using Player;
using Servers;
using SolneZa;
using UnityEngine;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// Online play: MatchGameClient's framing against a bare UDP socket, then the jobs
    /// against the stand-in login service and game server (in-process, free ports).
    /// </summary>
    [Collection("Player")]
    public partial class OnlinePlayTests : IDisposable
    {
        /// <summary>
        /// Keeps every connect result and disconnect reason in arrival order, so a test can assert
        /// the whole list, e.g. {true} for one successful connect or {false} for a refused one.
        /// </summary>
        sealed class Session : ISessionHanlder
        {
            public readonly List<bool> Connected = new List<bool>();
            public readonly List<DisconnectedReason> Lost = new List<DisconnectedReason>();
            public void OnConnected(bool result) { Connected.Add(result); }
            public void OnDisconnected(DisconnectedReason reason) { Lost.Add(reason); }
        }

        /// <summary>The login service and the game server on free ports.</summary>
        sealed class Online : IDisposable
        {
            /// <summary>
            /// Its GameServerAddress is pointed at the game server in the constructor, so a login's
            /// answer sends the client there.
            /// </summary>
            public readonly LoginJobTests.LoginServer Login = new LoginJobTests.LoginServer();
            public readonly GameServer Game;

            /// <summary>
            /// roomSize caps the players per room; AFullRoomRefusesTheJoin passes 1 so a single
            /// peer fills the room.
            /// </summary>
            public Online(int roomSize = 8)
            {
                // Port 0 here, with the real port read back from Game.Port after Start, as the
                // address and the peers use it.
                Game = new GameServer(0, roomSize);
                Game.Start();
                Login.Login.GameServerAddress = "127.0.0.1:" + Game.Port;
            }

            /// <summary>
            /// Stops the game server before the login service, the reverse of the order they come
            /// up in.
            /// </summary>
            public void Dispose()
            {
                Game.Stop();
                Login.Dispose();
            }
        }

        /// <summary>
        /// What a game client receives, in order: a handler beside the game's own for every id.
        /// </summary>
        sealed class Received
        {
            /// <summary>
            /// Raw payload bytes per message id in arrival order; decoding waits for Of, so one
            /// recording serves any message type.
            /// </summary>
            public readonly List<KeyValuePair<uint, byte[]>> All = new List<KeyValuePair<uint, byte[]>>();
            public MatchGameClient Client;

            /// <summary>
            /// Attach can run again for a new client, and All keeps what earlier clients received,
            /// so tests clear it themselves when they want one join alone.
            /// </summary>
            public void Attach(MatchGameClient client)
            {
                Client = client;
                // One handler per value of MatchUDPMessageID; ReadBytes(ushort.MaxValue) takes up
                // to 65535 bytes, which is the rest of the message body.
                foreach (uint id in Enum.GetValues(typeof(MatchUDPMessageID)))
                    client.RegisterHandler<BinaryReader>(id, r => All.Add(new KeyValuePair<uint, byte[]>(id, r.ReadBytes(ushort.MaxValue))));
            }

            public IEnumerable<uint> Ids { get { return All.Select(m => m.Key); } }

            public bool Has(MatchUDPMessageID id) { return All.Any(m => m.Key == (uint)id); }

            /// <summary>
            /// Decodes each matching payload into a fresh T, so repeated messages come back as
            /// separate objects in arrival order.
            /// </summary>
            public List<T> Of<T>(MatchUDPMessageID id) where T : UDPClientMessageBase, new()
            {
                return All.Where(m => m.Key == (uint)id).Select(m =>
                {
                    T msg = new T();
                    msg.UnSerialize(new BinaryReader(new MemoryStream(m.Value)));
                    return msg;
                }).ToList();
            }
        }

        /// <summary>Another player's game, as a bare client of the game's own class.</summary>
        sealed class Peer : IDisposable
        {
            /// <summary>
            /// Its own Session and Received, apart from the game's m_Game, so the peer's view of
            /// the room is checked independently.
            /// </summary>
            public readonly Session Session = new Session();
            public readonly Received Received = new Received();
            public readonly MatchGameClient Client;

            public Peer(Online online)
            {
                Client = new MatchGameClient(Session);
                Received.Attach(Client);
                Client.Connect("127.0.0.1", online.Game.Port);
                // The client reports its connect only while Update is pumped, so the wait drives
                // Client.Update itself.
                Until(() => Session.Connected.Count > 0, "the peer's connect", Client.Update);
            }

            public void Join(ulong room, ulong user, ulong host)
            {
                // The host user id decides whose home the peer enters; tests pass the room's
                // owner, e.g. Join(user, 42, user) to enter the game player's own home.
                Client.Send((uint)MatchUDPMessageID.RUDP_JOIN_MATCH, new C2S_RUDP_JoinMatch_Req { UserID = user, RoomID = room, HostUserID = host, NickName = "Peer" + user, MapID = 1, HeroID = 102 }, 2);
                Until(() => Received.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE), "the peer's join", Client.Update);
            }

            /// <summary>
            /// Closing ends the peer's session, which the game sees as that player leaving.
            /// </summary>
            public void Dispose() { Client.Close(); }
        }

        /// <summary>
        /// A data folder unique to each test instance, so saved prefs, logs and saves never leak
        /// between tests; deleted in Dispose.
        /// </summary>
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-online-" + Path.GetRandomFileName());
        /// <summary>
        /// Copies taken before any test changes the DevConfig lists, so Dispose can put both lists
        /// back.
        /// </summary>
        readonly List<DevConfig.GameServerInfo> m_Backends = new List<DevConfig.GameServerInfo>(DevConfig.Instance().BackendServers);
        readonly List<DevConfig.GameServerInfo> m_GameServers = new List<DevConfig.GameServerInfo>(DevConfig.Instance().GameServers);
        readonly Received m_Game = new Received();
        /// <summary>
        /// Originals of the static resend limit and deactive time, restored in Dispose because
        /// ASessionIsLostAfterItsResendLimit overwrites the limit.
        /// </summary>
        readonly int m_MaxResends = UDPParameters.MAX_RESEND_COUNT;
        readonly double m_DeactiveTime = UDPParameters.DEFAULT_DEACTIVE_TIME;
        /// <summary>
        /// The bare socket bound to a free loopback port; its port is the address the framing tests
        /// give MatchGameClient.Connect.
        /// </summary>
        readonly UdpClient m_Raw = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        /// <summary>
        /// Filled by Receive with the client's endpoint, so RawSend can only answer after Next has
        /// taken at least one datagram.
        /// </summary>
        IPEndPoint m_Client;

        /// <summary>
        /// Runs after each test; the tests' Online servers are disposed by their own using blocks.
        /// </summary>
        public void Dispose()
        {
            UDPParameters.MAX_RESEND_COUNT = m_MaxResends;
            UDPParameters.DEFAULT_DEACTIVE_TIME = m_DeactiveTime;
            m_Raw.Close();
            DevConfig.Instance().BackendServers.Clear();
            DevConfig.Instance().BackendServers.AddRange(m_Backends);
            DevConfig.Instance().GameServers.Clear();
            DevConfig.Instance().GameServers.AddRange(m_GameServers);
            // DirectoryNotFoundException is an IOException, so a folder that a framing test never
            // created is ignored too.
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        /// <summary>
        /// data lets a test boot from another folder; by default every Boot in one test reuses
        /// m_Data, so a second Boot sees the first one's saves.
        /// </summary>
        GamePlayer Boot(Online online, Action<InGameFixture> scene = null, string data = null)
        {
            var player = new GamePlayer(data ?? m_Data);
            new InGameFixture { OnSceneLoaded = scene ?? FarmGrid };
            player.Boot();
            // Reset after Boot so no owner id from an earlier test carries over into this login.
            GameConfig.GameServerMatchOwnerID = 0;
            // The backend list holds only this login service, so the login can reach no other
            // server.
            DevConfig.Instance().BackendServers.Clear();
            DevConfig.Instance().BackendServers.Add(new DevConfig.GameServerInfo { ip = "127.0.0.1", port = (ushort)online.Login.Login.Port, desc = "test" });
            DevConfig.Instance().GameServers.Add(new DevConfig.GameServerInfo { ip = "127.0.0.1", port = (ushort)online.Game.Port, desc = "test" });
            return player;
        }

        /// <summary>The farm scene's grid of the home's farm (under a parent, as the scene's grids are).</summary>
        static void FarmGrid(InGameFixture fixture)
        {
            // MapType Farm is what AssertJoined's FindMatchGridOfUsage(EMapType.Farm) looks up to
            // read the farm's map id.
            var grid = new GameObject("FarmGrid");
            grid.transform.SetParent(new GameObject("Farm").transform, false);
            grid.AddComponent<MatchGrid>().MapType = EMapType.Farm;
        }

        /// <summary>
        /// Frames until the condition holds (the servers answer on the real clock), the game's
        /// client watched and the peers updated meanwhile.
        /// </summary>
        void RunUntil(Func<bool> done, string what, params Peer[] peers)
        {
            // Each step runs one engine frame, then the other work of that frame.
            Until(done, what, () =>
            {
                EngineLoop.RunFrame();
                MultiplePlayerGame game = GameFacade.CurrentGame as MultiplePlayerGame;
                // Re-attaches whenever the current MultiplePlayerGame holds a client other than
                // the recorded one, so messages after a new game starts are still caught.
                if (game != null && game.GetOnlineMatchClient() != null && game.GetOnlineMatchClient() != m_Game.Client)
                    m_Game.Attach(game.GetOnlineMatchClient());
                // Peers are updated on every step, so their acks and handlers keep running while
                // the game is waited on.
                foreach (Peer peer in peers) peer.Client.Update();
            });
        }

        /// <summary>A guest login of a new device account, up to the end of its join.</summary>
        ulong GuestLogin(Online online, GamePlayer player, string name, params Peer[] peers)
        {
            // Skip leaves the login screen for the dev helper, and "wait 1" lets that screen open
            // before the guest button is clicked.
            InGameFixture.Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
            // A device without an account gets character creation after the guest login; the wait
            // ends when its done button appears.
            RunUntil(() => GamePlayer.FindWidget("BtnAvatarDone") != null, "character creation", peers);
            InGameFixture.Run(player, "type nicknameIpt " + name, "click BtnAvatarDone");
            RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE), "the join", peers);
            // The account is found by the device's unique id in the login store, which holds the
            // id that the join used.
            return online.Login.Find(0, SystemInfo.deviceUniqueIdentifier).Id;
        }

        static string Text(string path)
        {
            // Fails with the path in the message instead of a null reference when the widget is
            // missing.
            GameObject go = GamePlayer.FindWidget(path);
            Assert.True(go != null, "no widget " + path);
            return go.GetComponent<UILabel>().text;
        }

        /// <summary>
        /// done is checked before each step, so a condition that already holds costs no step; an
        /// exception from each ends the wait and propagates.
        /// </summary>
        static void Until(Func<bool> done, string what, Action each)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                // One 20-second limit for every wait; the servers answer on the real clock, so
                // waits are measured in time, not frames.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out waiting for " + what);
                each();
                Thread.Sleep(2);
            }
        }

        /// <summary>The next datagram the bare socket gets, the client updating meanwhile.</summary>
        byte[] Next(MatchGameClient client, byte kind)
        {
            // Datagrams of other kinds are dropped, e.g. a resend arriving while the test waits
            // for an ACK.
            while (true)
            {
                Until(() => m_Raw.Available > 0, "a datagram", client.Update);
                // Receive also records the client's endpoint in m_Client for RawSend.
                byte[] datagram = m_Raw.Receive(ref m_Client);
                if (datagram[0] == kind) return datagram;
            }
        }

        void RawSend(params byte[] datagram)
        {
            m_Raw.Send(datagram, datagram.Length, m_Client);
        }

        /// <summary>
        /// seq is written in the machine's byte order (low byte first on little-endian machines),
        /// matching the ACK {ACK, seq, 0} that the tests expect; the last byte arrives at a
        /// RUDP_SEND_MESSAGE handler as MsgID, e.g. Reliable(1, 2) delivers 2.
        /// </summary>
        static byte[] Reliable(ushort seq, byte msgId)
        {
            byte[] seqBytes = BitConverter.GetBytes(seq);
            return new byte[] { MatchGameClient.RELIABLE, seqBytes[0], seqBytes[1], 118, 0, 0, 0, 1, msgId };
        }

        /// <summary>
        /// The handshake: the client sends CONNECT, the bare socket answers CONNECT_ACK, and the
        /// session must report exactly one true.
        /// </summary>
        MatchGameClient Connect(Session session)
        {
            var client = new MatchGameClient(session);
            Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)m_Raw.Client.LocalEndPoint).Port));
            // Next must come before RawSend, because it is what learns the client's endpoint.
            Next(client, MatchGameClient.CONNECT);
            RawSend(MatchGameClient.CONNECT_ACK);
            Until(() => session.Connected.Count > 0, "the connect", client.Update);
            Assert.Equal(new[] { true }, session.Connected);
            return client;
        }

        /// <summary>
        /// The join sequence as the client got it: the result, the home and its farm map, its own
        /// player, its SL_Player, the match start and the join's end, then the time sync.
        /// </summary>
        byte AssertJoined(ulong user, ulong owner)
        {
            // Only the first appearance of each listed id is compared, in order, so other messages
            // and repeats may come between them.
            var sequence = new[] { MatchUDPMessageID.RUDP_JOIN_MATCH, MatchUDPMessageID.RUDP_HOMEINFO_NTF, MatchUDPMessageID.RUDP_INISTATE_MAP,
                MatchUDPMessageID.RUDP_PLAYER_JOIN, MatchUDPMessageID.RUDP_SINGLE_PLAYER, MatchUDPMessageID.RUDP_MATCH_START, MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE };
            Assert.Equal(sequence.Select(id => (uint)id), m_Game.Ids.Where(id => sequence.Contains((MatchUDPMessageID)id)).Distinct());
            Assert.Equal(MatchUDPMessageErrorCode.SUCCESS, m_Game.Of<S2C_RUDP_JoinMatch_Res>(MatchUDPMessageID.RUDP_JOIN_MATCH).Single().Reason);
            // The first PLAYER_JOIN describes the client's own player; later ones are players who
            // join after it.
            PPlayerJoinInfo self = m_Game.Of<S2C_RUDP_PlayerJoin_Res>(MatchUDPMessageID.RUDP_PLAYER_JOIN)[0].Player;
            Assert.Equal(user, self.UserID);
            // A player id fits 1 to 127.
            Assert.InRange(self.PlayerID, 1, 127);
            Assert.Equal(user, m_Game.Of<SL_Player>(MatchUDPMessageID.RUDP_SINGLE_PLAYER).Single().UserID);
            S2C_RUDP_HomeInfo_NTF home = m_Game.Of<S2C_RUDP_HomeInfo_NTF>(MatchUDPMessageID.RUDP_HOMEINFO_NTF).Single();
            Assert.Equal(owner, home.UserID);
            // The home has exactly one house, with BuildingID 0.
            Assert.Equal(0, home.HomeHouseInfo.Single().BuildingID);
            // The farm map id is looked up by the map's name "Brawler"; the home's first floor,
            // the initial map state and the farm grid must all carry it.
            byte farm = (byte)GameMapsManager.instance.GetMapIDFromName("Brawler");
            Assert.Equal(farm, home.HomeHouseInfo[0].FloorList[0].MapIDList[0]);
            Assert.Equal(farm, m_Game.Of<S2C_RUDP_INI_State_Map>(MatchUDPMessageID.RUDP_INISTATE_MAP).Single().MapID);
            Assert.Equal(self.PlayerID, m_Game.Of<S2C_RUDP_PlayerJoin_Done_Res>(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE).Single().PlayerID);
            // The time sync comes after the join ends, so it is waited for in frames before the
            // game's own state is checked.
            RunUntil(() => m_Game.Has(MatchUDPMessageID.UDP_SYNC_SERVER_TIME) && GameFacade.CurrentMatch().IsInGame(), "the time sync and the match");
            Assert.True(((MultiplePlayerGame)GameFacade.CurrentGame).ServerTickCountArrived());

            // The local player stands on the home's farm at the spawner, the HUD open.
            Player local = GameFacade.CurrentLocalPlayer();
            // Cast to byte to compare with the id from the wire.
            Assert.Equal(self.PlayerID, (byte)local.PlayerID);
            Assert.Equal(user, local.UserID);
            Assert.True(local.IsLocalHosted);
            Assert.Equal(InGameFixture.SpawnPoint, local.Position);
            Assert.Equal(owner, Winter.FarmManager.instance.OwnerUserID);
            Assert.Equal(farm, MatchGridManager.instance.FindMatchGridOfUsage(EMapType.Farm).MapID);
            Assert.Contains("UIHudInventory/hpBarSlider [UISlider]", GamePlayer.DescribeUI());
            // Returned so tests can match this player against what peers receive.
            return self.PlayerID;
        }

        [Fact]
        public void AGuestLoginFindsTheGameServerAndJoinsItsHome()
        {
            // A guest login of a new device joins its own home: the room id is the user's id, and
            // the port comes from the login's answer.
            using (var online = new Online())
            {
                GamePlayer player = Boot(online);
                ulong user = GuestLogin(online, player, "Alice");
                Assert.Equal(user, GameConfig.GameServerMatchID);
                Assert.Equal(online.Game.Port, GameConfig.GameServerPort);
                AssertJoined(user, user);
            }
        }

        [Fact]
        public void EnterGameMGJoinsTheChosenServerWithTheDevHelpersRoomAndUser()
        {
            // The peer connects before the game boots, so it only has to join later.
            using (var online = new Online())
            using (var peer = new Peer(online))
            {
                GamePlayer player = Boot(online);
                // The dev helper path: pick this game server from the list, then type the room and
                // user ids instead of logging in.
                InGameFixture.Run(player, "click btnSkip", "wait 1", "click ScrollView/127.0.0.1:" + online.Game.Port, "click SelectButton",
                    "type RoomIDInput 4321", "type UserIDInput 777", "click BtnEnterGameMG");
                RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE), "the join", peer);
                // The home's owner is the typed user 777, even though the room typed is 4321.
                AssertJoined(777, 777);

                // The room is the one typed: a player joining room 4321 meets this one.
                peer.Join(4321, 5, 5);
                // The peer's first PLAYER_JOIN is its own, so the second one is the game's player.
                RunUntil(() => peer.Received.Of<S2C_RUDP_PlayerJoin_Res>(MatchUDPMessageID.RUDP_PLAYER_JOIN).Count == 2, "the players", peer);
                Assert.Equal(777ul, peer.Received.Of<S2C_RUDP_PlayerJoin_Res>(MatchUDPMessageID.RUDP_PLAYER_JOIN)[1].Player.UserID);
            }
        }

        [Fact]
        public void TwoPlayersInOneRoomSeeEachOtherJoinMoveChatDanceAndLeave()
        {
            // One peer plays the other player, and a third one later watches this player quit.
            using (var online = new Online())
            using (var peer = new Peer(online))
            {
                GamePlayer player = Boot(online);
                ulong user = GuestLogin(online, player, "Hanna");
                byte self = AssertJoined(user, user);

                // The other player joins the same home: each sees the other.
                peer.Join(user, 42, user);
                // Two PLAYER_JOIN on the game side: its own, then the peer's.
                RunUntil(() => m_Game.Of<S2C_RUDP_PlayerJoin_Res>(MatchUDPMessageID.RUDP_PLAYER_JOIN).Count == 2, "the other's join", peer);
                // The peer's own id is its first PLAYER_JOIN, as it is for the game's player.
                byte other = peer.Received.Of<S2C_RUDP_PlayerJoin_Res>(MatchUDPMessageID.RUDP_PLAYER_JOIN)[0].Player.PlayerID;
                Assert.NotEqual(self, other);
                Assert.Equal(user, peer.Received.Of<S2C_RUDP_PlayerJoin_Res>(MatchUDPMessageID.RUDP_PLAYER_JOIN)[1].Player.UserID);
                Player remote = GameFacade.CurrentMatch().GetPlayer((PlayerID)other);
                Assert.False(remote.IsLocalHosted);
                Assert.Equal(42ul, remote.UserID);

                // Moving: the other's state moves its player here; the stick's moves reach the other.
                var target = new Vector3(2f, 0f, 3f);
                // The state is sent again on every step until the remote player is within 0.1 of
                // the target, so the wait does not hang on one state.
                RunUntil(() =>
                {
                    peer.Client.Send((uint)MatchUDPMessageID.UDP_PLAYER_STATE_SYNC, new C2S_UDP_PlayerState_Req
                    {
                        TickCount = (uint)Time.frameCount,
                        PlayerState = new PSyncedPlayerState { PlayerID = other, Position = target.PackVector3(), Rotation = Vector3.forward.PackVector3(), TargetDirection = ProtoUtil.PackVector2(Vector3.zero), Velocity = Vector3.zero.PackVector3() },
                    });
                    return (remote.Position - target).magnitude < 0.1f;
                }, "the other's move", peer);
                // Pushes the stick right for one second, then lets go.
                InGameFixture.Run(player, "stick 1 0", "wait 1", "stick 0 0");
                // The move counts once a state the peer receives puts this player more than 0.5
                // right of the spawn point.
                RunUntil(() => peer.Received.Of<S2C_UDP_PlayerState_Res>(MatchUDPMessageID.UDP_PLAYER_STATE_SYNC)
                    .Any(m => m.PlayerStates[0].PlayerID == self && ProtoUtil.UnPackVector3(m.PlayerStates[0].Position).x > InGameFixture.SpawnPoint.x + 0.5f), "the move", peer);

                // Chat from the HUD's input reaches the other; the other's talk shows over its player.
                InGameFixture.Run(player, "click btnChattingEmotion", "click tabBtnKeyboard", "type ChattingIpt hello", "click btnChattingGeneralBtn");
                RunUntil(() => peer.Received.Has(MatchUDPMessageID.RUDP_GS_TALK), "the chat", peer);
                S2C_RUDP_GSTalk talk = peer.Received.Of<S2C_RUDP_GSTalk>(MatchUDPMessageID.RUDP_GS_TALK).Single();
                // The content the peer receives is the HUD's text with its prefix, sent under this
                // player's id.
                Assert.Equal(new object[] { self, "0#0#hello" }, new object[] { talk.PlayerID, talk.Content });
                peer.Client.Send((uint)MatchUDPMessageID.RUDP_GS_TALK, new C2S_RUDP_GSTalk { Content = "0#0#hi" }, 2);
                RunUntil(() => GamePlayer.DescribeUI().Contains("chattingPopup/LabelChattingTxt [TextFxNGUI] \"hi\""), "the other's chat", peer);

                // The other dances: its player here plays the dance.
                peer.Client.Send((uint)MatchUDPMessageID.RUDP_PlayerShow_Dance, new C2S_RUDP_PlayerShow_Dance { DanceID = 2 }, 2);
                // isBoredAnimStart on the remote player's anim component is the sign that the
                // dance started.
                RunUntil(() => remote.GetComponentInChildren<PlayerAnimComponent>().isBoredAnimStart, "the dance", peer);

                // The other leaves; then this one quits and the other sees it go.
                peer.Client.Close();
                // No peers are passed, since the closed peer must no longer be updated.
                RunUntil(() => GameFacade.CurrentMatch().GetPlayer((PlayerID)other) == null, "the other's leave");
                // A third peer joins the same home so someone is there to see the quit.
                using (var third = new Peer(online))
                {
                    third.Join(user, 43, user);
                    // The quit command ends the game and returns false.
                    Assert.False(player.Execute("quit", new StringWriter()));
                    RunUntil(() => third.Received.Of<S2C_RUDP_PlayerQuit_Res>(MatchUDPMessageID.RUDP_PLAYER_QUIT).Any(m => m.PlayerID == self), "the quit", third);
                }
            }
        }

        [Fact]
        public void AVisitorGetsTheOwnersHomeAndItsOwnPlayer()
        {
            // The owner enters home 777 before the game logs in, so the visit finds it there.
            using (var online = new Online())
            using (var owner = new Peer(online))
            {
                owner.Join(777, 777, 777);
                GamePlayer player = Boot(online);
                ulong user = GuestLogin(online, player, "Ida", owner);
                AssertJoined(user, user);
                // Version 0: the server's player record of a first login.
                Assert.Equal(0, m_Game.Of<SL_Player>(MatchUDPMessageID.RUDP_SINGLE_PLAYER).Single().Version);

                // Cleared so that only the visit's join sequence is asserted next.
                m_Game.All.Clear();
                // The console command visits user 777's home, starting a new join.
                RemoteConsoleBase.instance.ExecuteCommand("visitfriend 777");
                RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE), "the visit", owner);
                // Same user, now in home 777, which is also the match id.
                AssertJoined(user, 777);
                Assert.Equal(777ul, GameConfig.GameServerMatchID);
                // The owner's own id is its first PLAYER_JOIN, as this game now sees it.
                byte host = owner.Received.Of<S2C_RUDP_PlayerJoin_Res>(MatchUDPMessageID.RUDP_PLAYER_JOIN)[0].Player.PlayerID;
                Assert.Equal(777ul, GameFacade.CurrentMatch().GetPlayer((PlayerID)host).UserID);
                Assert.Contains(owner.Received.Of<S2C_RUDP_PlayerJoin_Res>(MatchUDPMessageID.RUDP_PLAYER_JOIN), m => m.Player.UserID == user);

                // Its save, a version newer than the server's player, was pushed and comes back at
                // the next login's join.
                m_Game.All.Clear();
                // The same data folder and device: the guest login finds the account, so it joins
                // with no character creation.
                player = Boot(online);
                InGameFixture.Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
                RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE), "the join", owner);
                Assert.Equal(1, m_Game.Of<SL_Player>(MatchUDPMessageID.RUDP_SINGLE_PLAYER).Single().Version);
            }
        }

        static string Loc(string key, params object[] args)
        {
            // The text the game itself shows, so dialog assertions follow the current language.
            return TsiU.TSingleton<LocManager>.instance.DoLoc(key, args);
        }

        /// <summary>The device's guest account, made before the game logs in so its id is known.</summary>
        static ulong RegisterDevice(Online online, string name)
        {
            Account account;
            // Register runs under the store's Lock; a null result means success, with the new
            // account given out.
            lock (online.Login.Store.Lock)
            {
                Assert.Null(online.Login.Store.Register(new HTTP_RegisterReq { nickname = name }, 0, SystemInfo.deviceUniqueIdentifier, out account));
            }
            return account.Id;
        }

        [Fact]
        public void AFullRoomRefusesTheJoinWithTheRoomFullDialogAndGoesBack()
        {
            // A room of 1: the peer's join fills the user's home before the game's login.
            using (var online = new Online(1))
            using (var peer = new Peer(online))
            {
                GamePlayer player = Boot(online);
                // Registering the device first gives the user id needed for the peer's join and
                // skips character creation.
                ulong user = RegisterDevice(online, "Fiona");
                peer.Join(user, 9, user);
                InGameFixture.Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
                RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_JOIN_MATCH), "the join", peer);
                // The refusal is the only join message: no player is created for this client.
                Assert.Equal(MatchUDPMessageErrorCode.ERR_JOINMATCH_FAILED_ROOM_FULL, m_Game.Of<S2C_RUDP_JoinMatch_Res>(MatchUDPMessageID.RUDP_JOIN_MATCH).Single().Reason);
                Assert.False(m_Game.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN));
                RunUntil(() => GamePlayer.FindWidget("UIDialogInfo/DialogPanel/LabelDesc") != null, "the dialog", peer);
                // The dialog formats the error code into the text; the next check makes sure the
                // key itself was resolved.
                Assert.Equal(Loc("UITXT_GENERAL_ROOM_FULL", MatchUDPMessageErrorCode.ERR_JOINMATCH_FAILED_ROOM_FULL), Text("UIDialogInfo/DialogPanel/LabelDesc"));
                Assert.DoesNotContain("UITXT_GENERAL_ROOM_FULL", Text("UIDialogInfo/DialogPanel/LabelDesc"));
                InGameFixture.Run(player, "click UIDialogInfo/DialogPanel/btnOK");
                // OK leads back to the front end's main lobby stage.
                RunUntil(() => GameFacade.CurrentGame is FrontEndGame && LobbyManager.instance.LobbyStageId == ELobbyStage.ELobbyStage_Main, "the lobby", peer);
            }
        }

        [Fact]
        public void AServerGoneSilentDropsTheSessionWithTheNetworkDialog()
        {
            using (var online = new Online())
            {
                GamePlayer player = Boot(online);
                RegisterDevice(online, "Gina");
                InGameFixture.Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
                RunUntil(() => m_Game.Has(MatchUDPMessageID.UDP_SYNC_SERVER_TIME), "the join");
                // From here the server stops answering this session.
                online.Game.Answering = false;
                Stopwatch silent = Stopwatch.StartNew();
                RunUntil(() => GamePlayer.FindWidget("UIDialogInfo/DialogPanel/LabelDesc") != null, "the dialog");
                // The dialog must come between 9 and 12 seconds after the silence starts.
                Assert.InRange(silent.Elapsed.TotalSeconds, 9, 12);
                Assert.False(m_Game.Client.IsConnected());
                Assert.Equal(Loc("TXT_COMMON_NETWORKE_FAIL_AND_TRY"), Text("UIDialogInfo/DialogPanel/LabelDesc"));
            }
        }

        [Fact]
        public void AReliableMessageIsResentUntilAcknowledged()
        {
            MatchGameClient client = Connect(new Session());
            // On the reliable channel the datagram carries sequence 0.
            Assert.True(client.Send((uint)MatchUDPMessageID.RUDP_SEND_MESSAGE, new C2S_RUDP_Send_Message { MsgID = 7 }, (byte)ChannelType.ReliableSequenced));
            byte[] first = Next(client, MatchGameClient.RELIABLE);
            Assert.Equal(new byte[] { MatchGameClient.RELIABLE, 0, 0, 118, 0, 0, 0, 7 }, first);
            // With no ACK the identical datagram is sent again.
            Assert.Equal(first, Next(client, MatchGameClient.RELIABLE));

            // ACK with sequence 0 ends the resends; for one second after it, no RELIABLE datagram
            // may arrive.
            RawSend(MatchGameClient.ACK, 0, 0);
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed < TimeSpan.FromSeconds(1))
            {
                client.Update();
                IPEndPoint from = null;
                while (m_Raw.Available > 0) Assert.NotEqual(MatchGameClient.RELIABLE, m_Raw.Receive(ref from)[0]);
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void ReliableMessagesAreAcknowledgedAndDeliveredOnceInOrder()
        {
            var session = new Session();
            MatchGameClient client = Connect(session);
            var delivered = new List<byte>();
            client.RegisterHandler<S2C_RUDP_Send_Message>((uint)MatchUDPMessageID.RUDP_SEND_MESSAGE, msg => delivered.Add(msg.MsgID));

            // Sequence 1 before 0: it is acked at once, but held until 0 is delivered.
            RawSend(Reliable(1, 2));
            client.Update();
            Assert.Equal(new byte[] { MatchGameClient.ACK, 1, 0 }, Next(client, MatchGameClient.ACK));
            Assert.Empty(delivered);
            // Both copies of sequence 0 are acked, and 1 is acked again, yet each message is
            // delivered once, in order {1, 2}.
            RawSend(Reliable(0, 1));
            RawSend(Reliable(0, 1));
            RawSend(Reliable(1, 2));
            foreach (byte seq in new byte[] { 0, 0, 1 }) Assert.Equal(new byte[] { MatchGameClient.ACK, seq, 0 }, Next(client, MatchGameClient.ACK));
            Assert.Equal(new byte[] { 1, 2 }, delivered);

            // A handler that throws (a game handler may) holds back none of the messages after it.
            client.RegisterHandler<S2C_RUDP_Send_Message>((uint)MatchUDPMessageID.RUDP_SEND_MESSAGE, msg => { if (msg.MsgID == 3) throw new InvalidOperationException(); });
            RawSend(Reliable(2, 3));
            // The exception leaves through Update and ends the otherwise endless wait.
            Assert.Throws<InvalidOperationException>(() => Until(() => false, "the throw", client.Update));
            RawSend(Reliable(3, 4));
            // Message 4 still arrives after the throw, and the session stays open.
            Until(() => delivered.Count == 4, "the next message", client.Update);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, delivered);
            Assert.Empty(session.Lost);
        }

        [Fact]
        public void ASessionIsLostAfterItsResendLimit()
        {
            // Before the connect, MultiplePlayerGame allows 5 resends: a server that never answers
            // fails the connect after the first CONNECT and 5 more.
            UDPParameters.MAX_RESEND_COUNT = 5;
            // The connect must report false after the limit.
            var refused = new Session();
            var client = new MatchGameClient(refused);
            client.Connect("127.0.0.1", ((IPEndPoint)m_Raw.Client.LocalEndPoint).Port);
            // Six CONNECTs: the first one plus 5 resends.
            for (int i = 0; i < 6; i++) Next(client, MatchGameClient.CONNECT);
            Until(() => refused.Connected.Count > 0, "the failed connect", client.Update);
            Assert.Equal(new[] { false }, refused.Connected);

            // Once connected it allows 8: a reliable message never acknowledged loses the session.
            var session = new Session();
            client = Connect(session);
            // Set after the connect, so it applies to this session's reliable resends.
            UDPParameters.MAX_RESEND_COUNT = 8;
            client.Send((uint)MatchUDPMessageID.RUDP_SEND_MESSAGE, new C2S_RUDP_Send_Message { MsgID = 7 }, (byte)ChannelType.ReliableSequenced);
            // Nine RELIABLE datagrams: the first one plus 8 resends, each left unacknowledged.
            for (int i = 0; i < 9; i++) Next(client, MatchGameClient.RELIABLE);
            Until(() => session.Lost.Count > 0, "the lost session", client.Update);
            Assert.Equal(new[] { DisconnectedReason.TimeOut }, session.Lost);
            Assert.False(client.IsConnected());
        }
    }
}

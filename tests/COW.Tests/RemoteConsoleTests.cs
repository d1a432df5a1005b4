/*
 * Exercises the game's TCP remote console end to end. Each test boots or starts the game
 * in-process and records Unity log text. It connects a TcpClient to the address the console
 * reports, writes newline-separated commands, and runs frames so they take effect before checking
 * widgets, PlayerPrefs, scene objects or files. Listen must be hooked before the console logs, and
 * Connect must run before any Send because Send uses the client it stores. Dispose closes the
 * client, quits the engine loop, restores the player speed factor and deletes the per-test data
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using Player;
using SolneZa;
using TsiU;
using UnityEngine;
using Winter;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The remote console's jobs: lines sent over TCP to the console the start creates, run between
    /// the frames of the game booted in-process.
    /// </summary>
    [Collection("Player")]
    public class RemoteConsoleTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own random data folder under
        /// the temp path.
        /// </summary>
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-console-" + Path.GetRandomFileName());
        /// <summary>
        /// Saved so Dispose can undo the setplayerspeed command, which changes this shared static.
        /// </summary>
        readonly float m_Speed = GameConfig.PlayerSpeedFactor;
        /// <summary>
        /// Receives the text of every Unity log message once Listen is hooked; stack traces and log
        /// types are dropped.
        /// </summary>
        readonly List<string> m_Log = new List<string>();
        TcpClient m_Client;

        /// <summary>Every boot of the tests listens at a free port: the README's may be held by a running game.</summary>
        [ModuleInitializer]
        internal static void FreePort()
        {
            // Port 0 makes the OS pick a free port, so the real port is known only from LocalAddr
            // after the console starts.
            RemoteConsoleBase.Port = 0;
        }

        public void Dispose()
        {
            if (m_Client != null) m_Client.Close();
            EngineLoop.Quit();
            GameConfig.PlayerSpeedFactor = m_Speed;
            // An IOException while deleting is swallowed so cleanup cannot fail a test that
            // already passed.
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        /// <summary>Boots to the dev helper screen and connects to the console at the address it logged.</summary>
        GamePlayer Boot()
        {
            var player = new GamePlayer(m_Data);
            // Hooked before Boot so the console's "Listening on" line, written during boot, is
            // captured.
            Listen();
            player.Boot();
            // Connect runs first and returns the address it reached, so this checks that the
            // logged address is the one that accepts connections.
            Assert.Contains("[RemoteConsole] Listening on " + Connect(), m_Log);
            // The skip button leads on to the dev helper screen the tests run against.
            InGameFixture.Run(player, "click btnSkip", "wait 1");
            return player;
        }

        void Listen()
        {
            Application.logMessageReceived += (text, stack, type) => m_Log.Add(text);
        }

        string Connect()
        {
            string address = RemoteConsoleBase.instance.LocalAddr;
            m_Client = new TcpClient();
            // LocalAddr is parsed as an IP-and-port endpoint, which a port-0 listener only has
            // once bound.
            m_Client.Connect(IPEndPoint.Parse(address));
            return address;
        }

        /// <summary>Sends the text over the console's connection, then runs frames.</summary>
        void Send(GamePlayer player, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            m_Client.GetStream().Write(bytes, 0, bytes.Length);
            // Commands run between frames, so without this short wait the assertions would see the
            // state from before the write.
            InGameFixture.Run(player, "wait 0.1");
        }

        List<string> ConsoleWarnings()
        {
            // Any console line except the listening banner counts as a warning, such as unknown
            // commands and command failures.
            return m_Log.FindAll(l => l.StartsWith("[RemoteConsole] ") && !l.StartsWith("[RemoteConsole] Listening"));
        }

        static float Slider(string path)
        {
            return GamePlayer.FindWidget(path).GetComponent<UISlider>().value;
        }

        static string Text(string path)
        {
            return GamePlayer.FindWidget(path).GetComponent<UILabel>().text;
        }

        static string Sprite(string path)
        {
            return GamePlayer.FindWidget(path).GetComponent<UISprite>().spriteName;
        }

        /// <summary>The farm scene's grid, where things are dropped and picked up and monsters spawn.</summary>
        static void FarmGrid(InGameFixture fixture)
        {
            var farm = new GameObject("Farm");
            MatchGrid grid = farm.AddComponent<MatchGrid>();
            grid.MapType = EMapType.Farm;
            // Half-extents of 10 on each axis give the grid room for the drop, pickup and spawn
            // commands.
            grid.XHalf = 10;
            grid.ZHalf = 10;
        }

        static bool Shown(string path)
        {
            return GamePlayer.FindWidget(path) != null;
        }

        [Fact]
        public void LoginScreenCommandsChangeLanguageDialogsButtonsAndPrefs()
        {
            GamePlayer player = Boot();

            Send(player, "setlang id\n");
            Assert.Equal("Tamu", Text("BtnGuestLogin/Label"));
            Assert.Equal(LocLang.Indonesia, TSingleton<LocManager>.instance.GetLocLangSetting());

            Send(player, "showinfo Hello there\n");
            Assert.Equal("Hello there", Text("UIDialogInfo/DialogPanel/LabelDesc"));
            InGameFixture.Run(player, "click btnOK", "wait 1");
            Assert.False(Shown("UIDialogInfo/DialogPanel"));
            Send(player, "showconfirm Sure?\n");
            Assert.Equal("Sure?", Text("UIDialogConfirm/DialogPanel/LabelDesc"));
            InGameFixture.Run(player, "click btnNo", "wait 1");
            Assert.False(Shown("UIDialogConfirm/DialogPanel"));
            Send(player, "showtimed Bye\n");
            Assert.True(Shown("UIDialogTimedMessage/Content/LabelDesc"));
            InGameFixture.Run(player, "wait 2");
            Assert.False(Shown("UIDialogTimedMessage/Content/LabelDesc"));

            Send(player, "toggleserverselection\n");
            Assert.False(Shown("loginPanel/BtnEnterGameSG"));
            Assert.False(Shown("loginPanel/BtnShowDebugInfo"));
            Send(player, "toggleserverselection\n");
            Assert.True(Shown("loginPanel/BtnEnterGameSG"));
            Assert.True(Shown("loginPanel/BtnShowDebugInfo"));

            // Both lines arrive in one write; the unknown first command is logged and the second
            // still runs.
            Send(player, "nosuch 1\ndeleteplayerprefs\n");
            Assert.Contains("[RemoteConsole] Unknown command: nosuch", m_Log);
            Assert.False(PlayerPrefs.HasKey("Loc.Language"));
            // Sets the key again so the test can tell that playerprefsclear also removes it.
            PlayerPrefs.SetString("Loc.Language", "en");
            Send(player, "playerprefsclear\n");
            Assert.False(PlayerPrefs.HasKey("Loc.Language"));

            // The console stops with the game.
            Assert.False(player.Execute("quit", new StringWriter()));
            Assert.Throws<SocketException>(() => new TcpClient().Connect((IPEndPoint)m_Client.Client.RemoteEndPoint));
        }

        [Fact]
        public void OfflineGameCommandsShowOnTheHudAndInTheSave()
        {
            InGameFixture fixture;
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture, FarmGrid);
            Listen();
            Connect();

            Send(player, "addgold 100\nadditem 5101 3\naddexp 0 50\n");
            // Two seconds lets the HUD's money count-up reach its value before the label is read.
            InGameFixture.Run(player, "wait 2");
            Assert.Equal("100", Text("UIHudInventory/moneyLabel"));
            // a small change counts faster than the big one before it, and the label ends on the total
            Send(player, "addgold 20\naddgold -10\n");
            // Totals add up: 100 + 20 - 10 = 110.
            InGameFixture.Run(player, "wait 2");
            Assert.Equal("110", Text("UIHudInventory/moneyLabel"));
            Assert.Equal("x3", Text("itemSlotGroup/slotInst_0/amountLabel"));
            Assert.Equal("+3", Text("sideInfoBanner/countLabel"));
            // The exp bar shows half full after the addexp 0 50 command.
            Assert.Equal(0.5f, Slider("UIHudInventory/expBarSlider"));

            Send(player, "addtool 1001\n");
            Assert.Equal("Icon_Hoe", Sprite("slotInst_1/itemIconSpr"));
            // Selecting slot 0 makes it the stack droppickup takes from; afterwards one
            // PickupEntity exists and the label reads x0 until pickup restores x3.
            InGameFixture.Run(player, "click slotInst_0");
            Send(player, "droppickup 1\n");
            InGameFixture.Run(player, "wait 1");
            Assert.Equal("x0", Text("itemSlotGroup/slotInst_0/amountLabel"));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<PickupEntity>());
            Send(player, "pickup\n");
            InGameFixture.Run(player, "wait 1");
            Assert.Equal("x3", Text("itemSlotGroup/slotInst_0/amountLabel"));
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<PickupEntity>());
            Send(player, "spawnmonster 60\n");
            Assert.True(UnityEngine.Object.FindObjectOfType<Animal>().IsMonster);

            // Only the direction of change is checked, so the amounts per point of damage or
            // stamina do not matter.
            float hp = Slider("hpBarSlider"), sp = Slider("spBarSlider");
            Send(player, "takedamage 10\naddsp -3\n");
            Assert.True(Slider("hpBarSlider") < hp);
            Assert.True(Slider("spBarSlider") < sp);
            hp = Slider("hpBarSlider");
            sp = Slider("spBarSlider");
            Send(player, "addhp 5\naddsp 2\n");
            Assert.True(Slider("hpBarSlider") > hp);
            Assert.True(Slider("spBarSlider") > sp);
            hp = Slider("hpBarSlider");
            // With invincibility on, the same 10 damage must leave the HP slider unchanged.
            Send(player, "toggleinvincible\ntakedamage 10\n");
            Assert.Equal(hp, Slider("hpBarSlider"));

            Player local = GameFacade.CurrentLocalPlayer();
            float x = local.Position.x;
            InGameFixture.Run(player, "stick 1 0", "wait 1", "stick 0 0", "wait 1");
            float walked = local.Position.x - x;
            // Doubles the speed; the check asks for only 1.5 times the first walk, so a first walk
            // of 2 units passes with anything over 3.
            Send(player, "setplayerspeed " + (2f * GameConfig.PlayerSpeedFactor) + "\n");
            x = local.Position.x;
            InGameFixture.Run(player, "stick 1 0", "wait 1", "stick 0 0", "wait 1");
            Assert.True(local.Position.x - x > 1.5f * walked, walked + " then " + (local.Position.x - x));

            // The save lands under the test's own data folder, which did not exist before sl_save.
            string save = Path.Combine(m_Data, "Data", "Player.s");
            Assert.False(File.Exists(save));
            Send(player, "sl_save\n");
            Assert.True(File.Exists(save));
            // Each command adds one blind player, so two separate lines must give two.
            Send(player, "addblindplayers 1\naddblindplayers 1\n");
            Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<PlayerBlind>().Length);
            Assert.Empty(ConsoleWarnings());
        }

        [Fact]
        public void OnlineOnlyCommandsDoNothingOffline()
        {
            GamePlayer player = Boot();
            string ui = GamePlayer.DescribeUI();
            BaseGame game = GameFacade.CurrentGame;
            ulong match = GameConfig.GameServerMatchID;

            // Three online-only commands; offline the game object, match ID and UI must all stay
            // as they were and no warning may be logged.
            Send(player, "servercommand addgold 100\nsl_pushplayerinfo2server\nvisitfriend 42\n");
            InGameFixture.Run(player, "wait 1");

            Assert.Same(game, GameFacade.CurrentGame);
            Assert.Equal(match, GameConfig.GameServerMatchID);
            Assert.Equal(ui, GamePlayer.DescribeUI());
            Assert.Empty(ConsoleWarnings());
        }

        [Fact]
        public void LinesRunInAnyCaseSkipEmptyOnesAndOutliveAFailingCommand()
        {
            GamePlayer player = Boot();

            // A line may come in pieces; an empty line is no command; a command that throws is logged.
            Send(player, "\r\n   \nSetWindForce not-a-number\nSHOW");
            // Completes the pending "SHOW" into SHOWINFO, so upper-case names still run and the
            // earlier failure did not stop the console.
            Send(player, "INFO after\r\n");

            Assert.Contains("[RemoteConsole] SetWindForce failed: The input string 'not-a-number' was not in a correct format.", m_Log);
            // Only the SetWindForce failure is logged; the empty lines produce no warning.
            Assert.Single(ConsoleWarnings());
            Assert.Equal("after", Text("UIDialogInfo/DialogPanel/LabelDesc"));
        }
    }
}

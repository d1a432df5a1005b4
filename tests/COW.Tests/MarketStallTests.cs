using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using message;
using Player;
using SolneZa;
using UnityEngine;
using Winter;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The market stall issue, online: the farm scene's booth stands at the stall that the game
    /// server's new home holds (furniture 55 at (3, 0, 5)).
    /// </summary>
    public partial class OnlinePlayTests
    {
        static readonly Vector3 Stall = new Vector3(3f, 0f, 5f);

        static void StallScene(InGameFixture fixture)
        {
            FarmGrid(fixture);
            InGamePanelTests.Trigger(EMenuID.MarketBooth, Stall);
        }

        /// <summary>The stick toward the stall (-x from the spawn point) until the player stands in the booth.</summary>
        static void WalkToTheBooth(GamePlayer player)
        {
            InGameFixture.Run(player, "stick -1 0", "wait 3", "stick 0 0", "wait 1");
        }

        static List<string> FloatingTexts()
        {
            var floated = new List<string>();
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.FLOATING_TEXT, data => floated.Add((string)data[0]));
            return floated;
        }

        [Fact]
        public void Stall1_TheOwnerWalksIntoItsFarmsBooth_TheSellerScreenOpensAndAsksTheServerForTheStall_ItsCloseShutsIt()
        {
            TextWriter console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                using (var online = new Online())
                {
                    GamePlayer player = Boot(online, StallScene);
                    GuestLogin(online, player, "Selma");
                    FurnitureHolder stall = UnityEngine.Object.FindObjectsOfType<FurnitureHolder>().Single();
                    Assert.True(stall.IsStall());
                    Assert.Equal(12, stall.Capacity);

                    WalkToTheBooth(player);
                    Assert.Equal(GameFacade.CurrentLocalPlayer().Gold.ToString(), Text("UIHudStall/LabelMyMoney"));
                    RunUntil(() => log.ToString().Contains("RUDP_SHOP_START (588) from player"), "the stall request at the game server");
                    InGameFixture.Run(player, "click UIHudStall/btnClose", "wait 1");
                    Assert.Null(GamePlayer.FindWidget("UIHudStall/LabelMyMoney"));
                }
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        sealed class Board : INoticeOwner
        {
            public readonly List<Notice> Notes = new List<Notice>();
            public void OnNoticeReceived(ulong ownerID, NoticeRes noticeRes) { Notes.AddRange(noticeRes.data); }
        }

        [Fact]
        public void Stall2_AVisitorsJoinLeavesTheGreetingOnTheOwnersBoard_TheBoardAnswersTheNotesAfterTheOffsetAsked()
        {
            using (var online = new Online())
            using (var owner = new Peer(online))
            {
                Servers.Account olga;
                lock (online.Login.Store.Lock)
                {
                    Assert.Null(online.Login.Store.Register(new HTTP_RegisterReq { nickname = "Olga" }, 0, "olgas-phone", out olga));
                }
                owner.Join(olga.Id, olga.Id, olga.Id);
                GamePlayer player = Boot(online);
                GuestLogin(online, player, "Vera", owner);
                Assert.Empty(olga.Notices);

                RemoteConsoleBase.instance.ExecuteCommand("visitfriend " + olga.Id);
                RunUntil(() => olga.Notices.Count == 1, "the greeting", owner);
                Notice greeting = olga.Notices[0];
                Assert.Equal(new object[] { (uint)ENoticeType.BoardVisit, "Vera" }, new object[] { greeting.type, greeting.source_name });
                Assert.Contains(greeting.content, new[] { 1, 2, 3 }.Select(i => Loc("WTXT_TUTORIAL_GUEST_VISIT_" + i)));

                // A note left on the board comes after the greeting; the board answers those after the offset.
                Winter.MarketManager.instance.LeaveMessage(olga.Id, "fresh eggs?");
                RunUntil(() => olga.Notices.Count == 2, "the note", owner);
                var all = new Board();
                var after = new Board();
                UIModelMessaging board = UIModelManager.instance.GetModel<UIModelMessaging>();
                board.GetNotices(olga.Id, 0, 0, all);
                board.GetNotices(olga.Id, 1, 0, after);
                RunUntil(() => all.Notes.Count == 2 && after.Notes.Count == 1, "the board", owner);
                Assert.Equal(new[] { greeting.content, "fresh eggs?" }, all.Notes.Select(n => n.content));
                Assert.Equal("fresh eggs?", after.Notes.Single().content);
            }
        }

        [Fact]
        public void Stall3_AVisitorWalkingIntoTheBoothOfAStallNotOpenIsToldTheShopIsClosed_OfflineTheBoothOpensNothing()
        {
            using (var online = new Online())
            using (var owner = new Peer(online))
            {
                owner.Join(777, 777, 777);
                GamePlayer player = Boot(online, StallScene);
                GuestLogin(online, player, "Vito", owner);
                m_Game.All.Clear();
                RemoteConsoleBase.instance.ExecuteCommand("visitfriend 777");
                RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE) && GameFacade.CurrentMatch().IsInGame(), "the visit", owner);
                List<string> floated = FloatingTexts();
                WalkToTheBooth(player);
                Assert.Contains(Loc("WTXT_SHOP_IS_CLOSED"), floated);
                Assert.Null(GamePlayer.FindWidget("UIHudStall/LabelMyMoney"));
            }

            InGameFixture fixture;
            GamePlayer offline = InGameFixture.StartOfflineGame(m_Data, out fixture, f => InGamePanelTests.Furniture(55, EMenuID.MarketBooth, InGamePanelTests.Ahead));
            InGamePanelTests.WalkIn(offline);
            Assert.True(UnityEngine.Object.FindObjectsOfType<FurnitureHolder>().Single().IsStall());
            Assert.Null(GamePlayer.FindWidget("UIHudStall/LabelMyMoney"));
        }
    }
}

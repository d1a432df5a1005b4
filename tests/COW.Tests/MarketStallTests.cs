/*
 * Drives the market stall end to end against the servers that Online starts, with a booted game
 * client walking into the farm scene's booth. The helpers set up the scene, steer the player with
 * stick commands, and read the shop messages that m_Game records. The first test has the owner
 * stock, price, open, pause and stop its own stall. The second follows notes left for an owner
 * through the login service onto its board. The third has a bare Peer act as the stall owner while
 * the booted client visits and buys. Server replies arrive asynchronously, so most checks poll
 * with RunUntil instead of asserting at once.
 */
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
    /// The market stall, online: the farm scene's booth stands at the stall that the game
    /// server's new home holds (furniture 55 at (3, 0, 5)).
    /// </summary>
    public partial class OnlinePlayTests
    {
        /// <summary>
        /// Used by StallScene as the point where the MarketBooth menu is triggered.
        /// </summary>
        static readonly Vector3 Stall = new Vector3(3f, 0f, 5f);

        /// <summary>
        /// Builds the farm grid first, then attaches the booth menu at Stall. Boot receives this
        /// method as its scene setup.
        /// </summary>
        static void StallScene(InGameFixture fixture)
        {
            FarmGrid(fixture);
            InGamePanelTests.Trigger(EMenuID.MarketBooth, Stall);
        }

        /// <summary>The stick toward the stall (-x from the spawn point) until the player stands in the booth.</summary>
        static void WalkToTheBooth(GamePlayer player)
        {
            // Holds the stick for three seconds, then releases it. The last wait gives the booth
            // time to react before callers start polling for slots.
            InGameFixture.Run(player, "stick -1 0", "wait 3", "stick 0 0", "wait 1");
        }

        /// <summary>
        /// Subscribes on the current game's dispatcher, so call it only once the game is running.
        /// The returned list keeps growing as texts float, and callers clear it between phases.
        /// </summary>
        static List<string> FloatingTexts()
        {
            var floated = new List<string>();
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.FLOATING_TEXT, data => floated.Add((string)data[0]));
            return floated;
        }

        /// <summary>
        /// Path prefix for the stall slot widgets. Slot appends a space and the index to it.
        /// </summary>
        const string Slots = "UIHudStall/shopGroupPanel/stallSlotInstGroup/";

        /// <summary>A stall slot, by its index (the screen names them " 0" to " 11").</summary>
        static GameObject Slot(int index)
        {
            // For example, Slot(2) looks up "…/stallSlotInstGroup/ 2". The result is null while
            // that widget isn't shown.
            return GamePlayer.FindWidget(Slots + " " + index);
        }

        List<SL_Shop> ShopsSent()
        {
            // Every RUDP_SHOP_SINGLE message recorded so far, in arrival order, so Last() is the
            // newest shop state.
            return m_Game.Of<SL_Shop>(MatchUDPMessageID.RUDP_SHOP_SINGLE);
        }

        [Fact]
        public void TheOwnerLaysOutPricesOpensPausesAndStopsItsStall_TheNextWalkInStartsANewShop()
        {
            using (var online = new Online())
            {
                GamePlayer player = Boot(online, StallScene);
                ulong selma = GuestLogin(online, player, "Selma");
                // Single() throws if the scene holds no FurnitureHolder or more than one.
                FurnitureHolder stall = UnityEngine.Object.FindObjectsOfType<FurnitureHolder>().Single();
                Assert.True(stall.IsStall());
                // Puts three turnips (item 5201) in the bag; the drag below takes them from bag
                // slot 0.
                Assert.True(RemoteConsoleBase.instance.ExecuteCommand("additem 5201 3"));

                WalkToTheBooth(player);
                // The slot widgets appear asynchronously; the test waits for the last one, index
                // 11.
                RunUntil(() => Slot(11) != null, "the stall's slots");
                Assert.Equal(GameFacade.CurrentLocalPlayer().Gold.ToString(), Text("UIHudStall/LabelMyMoney"));
                // Probes indices 0 to 19 to show that exactly twelve slots exist and none lie
                // beyond 11.
                Assert.Equal(12, Enumerable.Range(0, 20).Count(i => Slot(i) != null));
                // The first shop message names Selma as the owner and reports the shop as not yet
                // open.
                Assert.Equal(new object[] { selma, false }, new object[] { ShopsSent().Single().ShopOwnerID, ShopsSent().Single().IsOpen });

                // The turnips from the bag into slot 2: they show at their sell price.
                InGameFixture.Run(player, "drag UIHudFullInventory/groupPanel/slotGroup/slotInst_0 " + Slots + " 2", "wait 1");
                // Reads the stall's own slot 2 to confirm the drag moved the item there.
                ItemBase turnips = stall.GetBySlot(2);
                Assert.Equal(5201, turnips.GetDataID());
                int price = turnips.GetSellPrice_All();
                // The amount the test expects each press to move the price by: a tenth of the sell
                // price, at least 1. A price of 25 gives a step of 2; a price of 7 gives 7/10 = 0,
                // raised to 1.
                int step = Math.Max(price / 10, 1);
                // The price counts as set only once the server's shop message carries it.
                RunUntil(() => ShopsSent().Last().Prices[2] == price, "the slot's price at the server");
                Assert.Equal(price.ToString(), Text(Slots + " 2/priceLabel"));

                // + twice and − once, each press from the price the server keeps.
                UICamera.SimulateClick(Slot(2));
                InGameFixture.Run(player, "click BtnSetPriceIncrease");
                // Each press waits for the server's new value before the next press. Otherwise a
                // press could start from a stale price.
                RunUntil(() => ShopsSent().Last().Prices[2] == price + step, "the raised price");
                InGameFixture.Run(player, "click BtnSetPriceIncrease");
                RunUntil(() => ShopsSent().Last().Prices[2] == price + 2 * step, "the price raised again");
                InGameFixture.Run(player, "click BtnSetPriceDecrease");
                RunUntil(() => ShopsSent().Last().Prices[2] == price + step, "the lowered price");
                // Net effect is +2 −1, so the label ends one step above the sell price.
                Assert.Equal((price + step).ToString(), Text(Slots + " 2/priceLabel"));

                // Open, then pause: the stall's stage follows.
                InGameFixture.Run(player, "click BtnToggleInventory", "wait 1");
                // Stage index 1 is the open stall and 0 the paused one. The same button toggles
                // between them.
                Assert.Equal(1, stall.Content.CurrentStage.Index);
                InGameFixture.Run(player, "click BtnToggleInventory", "wait 1");
                Assert.Equal(0, stall.Content.CurrentStage.Index);

                // Stop: the turnips go back to the bag, the shop ends, the screen closes.
                int shops = ShopsSent().Count;
                InGameFixture.Run(player, "click BtnStopStall", "wait 1");
                RunUntil(() => ShopsSent().Count > shops, "the ended shop");
                // A StartTime of 0 marks the ended shop.
                Assert.Equal(0u, ShopsSent().Last().StartTime);
                // The seller screen is gone once its money label can't be found.
                Assert.Null(GamePlayer.FindWidget("UIHudStall/LabelMyMoney"));
                Assert.Null(stall.GetBySlot(2));
                // The three turnips are back in bag slot 0.
                Assert.Equal(3u, GameFacade.CurrentLocalPlayer().GetInventory().GetBySlot(0).GetCount());

                // Steps away in +x so that WalkToTheBooth enters the booth afresh.
                InGameFixture.Run(player, "stick 1 0", "wait 3", "stick 0 0", "wait 1");
                WalkToTheBooth(player);
                // Entering again produces a further shop message beyond the ended one.
                RunUntil(() => ShopsSent().Count > shops + 1, "a new shop");
                Assert.NotEqual(0u, ShopsSent().Last().StartTime);
                // The new shop has a nonzero start time and all twelve prices at zero.
                Assert.Equal(new ushort[12], ShopsSent().Last().Prices);

                // With the bag full, a stop keeps the turnips in the stall.
                InGameFixture.Run(player, "drag UIHudFullInventory/groupPanel/slotGroup/slotInst_0 " + Slots + " 2", "wait 1");
                Inventory bag = GameFacade.CurrentLocalPlayer().GetInventory();
                // Fills each empty bag slot with tool 1001 until no slot is free.
                while (bag.GetAllItemSlots().Contains(null))
                    Assert.True(RemoteConsoleBase.instance.ExecuteCommand("addtool 1001"));
                InGameFixture.Run(player, "click BtnStopStall", "wait 1");
                // With no room in the bag, the turnips stay in stall slot 2.
                Assert.Equal(5201, stall.GetBySlot(2).GetDataID());
            }
        }

        /// <summary>
        /// Collects the notices that UIModelMessaging.GetNotices delivers. Each callback appends
        /// its batch to Notes.
        /// </summary>
        sealed class Board : INoticeOwner
        {
            public readonly List<Notice> Notes = new List<Notice>();
            public void OnNoticeReceived(ulong ownerID, NoticeRes noticeRes) { Notes.AddRange(noticeRes.data); }
        }

        [Fact]
        public void TheOwnersBoardShowsTheNotesLeftForIt_AMessageTypedThereJoinsThem_TheDeleteEmptiesItForGood()
        {
            const string BoardText = "UIHudStall/detailAndMsgContainer/msgBoardGroup/chatAreaTextList";
            // Olga's own phone: a data folder of its own, whose device is Olga's account.
            string olgasPhone = m_Data + "-olga";
            Directory.CreateDirectory(olgasPhone);
            File.WriteAllText(Path.Combine(olgasPhone, "DeviceId.txt"), "olgas-phone");
            try
            {
                using (var online = new Online())
                {
                    Servers.Account olga;
                    // Registers under the store's lock, because the store is shared with the
                    // running login service.
                    lock (online.Login.Store.Lock)
                    {
                        // A null result means registration succeeded; olga receives the new
                        // account.
                        Assert.Null(online.Login.Store.Register(new HTTP_RegisterReq { nickname = "Olga" }, 0, "olgas-phone", out olga));
                    }
                    GamePlayer player = Boot(online);
                    GuestLogin(online, player, "Vera");
                    // Vera visits Olga's farm. The test then expects the login service to store
                    // one greeting notice for Olga.
                    RemoteConsoleBase.instance.ExecuteCommand("visitfriend " + olga.Id);
                    RunUntil(() => olga.Notices.Count == 1, "the greeting");
                    Notice greeting = olga.Notices[0];
                    Assert.Equal(new object[] { (uint)ENoticeType.BoardVisit, "Vera" }, new object[] { greeting.type, greeting.source_name });
                    // The greeting text is one of three localized visit texts.
                    Assert.Contains(greeting.content, new[] { 1, 2, 3 }.Select(i => Loc("WTXT_TUTORIAL_GUEST_VISIT_" + i)));
                    Winter.MarketManager.instance.LeaveMessage(olga.Id, "fresh eggs?");
                    RunUntil(() => olga.Notices.Count == 2, "the note");
                    var after = new Board();
                    // Requests Olga's notices from the client side. The wait below expects exactly
                    // one note back: the one left by LeaveMessage.
                    UIModelManager.instance.GetModel<UIModelMessaging>().GetNotices(olga.Id, 1, 0, after);
                    RunUntil(() => after.Notes.Count == 1, "the notes after the first");
                    Assert.Equal("fresh eggs?", after.Notes.Single().content);

                    // Olga at home: her booth, her stall opened, her board.
                    m_Game.All.Clear();
                    // Boots a fresh client from Olga's folder, with the stall scene.
                    player = Boot(online, StallScene, olgasPhone);
                    InGameFixture.Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
                    // Olga is in once her join is done and the match reports being in game.
                    RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE) && GameFacade.CurrentMatch().IsInGame(), "Olga's join");
                    Assert.Equal(olga.Id, GameFacade.CurrentLocalPlayer().UserID);
                    WalkToTheBooth(player);
                    RunUntil(() => Slot(0) != null, "the stall's slots");
                    // Opens the stall, after which the board is shown and filled.
                    InGameFixture.Run(player, "click BtnToggleInventory", "wait 1");
                    // The board lists each note as "name: content", oldest first, joined by
                    // newlines.
                    RunUntil(() => Text(BoardText) == "Vera: " + greeting.content + "\nVera: fresh eggs?", "the board");

                    InGameFixture.Run(player, "type msgInput back at six", "click BtnLeaveMsg_small");
                    RunUntil(() => Text(BoardText).EndsWith("\nOlga: back at six"), "the typed message on the board");
                    // Sending the message clears the input box.
                    Assert.Equal("", GamePlayer.FindWidget("msgInput").GetComponent<UIInput>().value);

                    InGameFixture.Run(player, "click BtnDelMsg");
                    // The delete reaches the login service and removes every one of Olga's notices
                    // there.
                    RunUntil(() => olga.Notices.Count == 0, "the board's delete at the login service");
                    Assert.Equal("", Text(BoardText));

                    // The screen again, a board poll later: still empty.
                    InGameFixture.Run(player, "click UIHudStall/btnClose", "wait 1", "stick 1 0", "wait 3", "stick 0 0");
                    WalkToTheBooth(player);
                    InGameFixture.Run(player, "wait 7");
                    Assert.Equal("", Text(BoardText));
                }
            }
            finally
            {
                // Removes Olga's folder even if an assertion failed.
                Directory.Delete(olgasPhone, true);
            }
        }

        /// <summary>The owner's game (a bare client) starts its stall on the booth, stocks slot 0 with three turnips at the price and opens it.</summary>
        static void OpenTheStall(Peer owner, ushort price)
        {
            // Starts the shop for box 1 with an empty name. The box is pushed right after, before
            // the price is set.
            owner.Client.Send((uint)MatchUDPMessageID.RUDP_SHOP_START, new C2S_RUDP_Shop_Start { BoxUniqueID = 1, ShopName = "" }, 2);
            PushTheBox(owner);
            owner.Client.Send((uint)MatchUDPMessageID.RUDP_SHOP_SET_PRICE, new C2S_RUDP_Shop_SetPrice { BoxUniqueID = 1, SlotIndex = 0, Price = price }, 2);
            PauseOrOpen(owner, true);
        }

        /// <summary>The owner's stall box (three turnips in slot 0) to the game server, as closing its seller screen pushes it.</summary>
        static void PushTheBox(Peer owner)
        {
            // An empty slot is sent with ItemDataID ushort.MaxValue and empty level and count
            // lists.
            var empty = new SL_InventoryItem { ItemDataID = ushort.MaxValue, LevelList = new byte[0], CountList = new byte[0] };
            var turnips = new SL_InventoryItem { ItemDataID = 5201, Param1 = 3, LevelList = new byte[0], CountList = new byte[0] };
            // Twelve items, turnips then eleven empties, one for each stall slot.
            owner.Client.Send((uint)MatchUDPMessageID.RUDP_STORAGE_BOX_SINGLE, new SL_StorageBox { UniqueID = 1, InventoryItems = new[] { turnips }.Concat(Enumerable.Repeat(empty, 11)).ToArray() }, 2);
        }

        static void PauseOrOpen(Peer owner, bool open)
        {
            // IsOpen true opens the stall; false pauses it.
            owner.Client.Send((uint)MatchUDPMessageID.RUDP_SHOP_OPEN_NTF, new C2S_RUDP_Shop_Open_NTF { IsOpen = open }, 2);
        }

        /// <summary>The visitor at the open stall: the buyer screen shows the turnips at the price.</summary>
        void AssertTheBuyerScreen(GamePlayer player, ushort price)
        {
            WalkToTheBooth(player);
            RunUntil(() => Slot(0) != null, "the buyer screen");
            // Slot 0 shows the localized item name, the price and "x3".
            Assert.Equal(new[] { Loc("WTOOLITEM_NAME_5201"), price.ToString(), "x3" }, new[] { Text(Slots + " 0/nameLabel"), Text(Slots + " 0/priceLabel"), Text(Slots + " 0/amountLabel") });
            // The buyer screen has no price buttons, which tells it apart from the seller screen.
            Assert.Null(GamePlayer.FindWidget("BtnSetPriceIncrease"));
        }

        [Fact]
        public void AVisitorSeesTheOpenStallsItemAndPrice_BuysWithGoldEnoughOnly_APausedStallIsClosedToIt()
        {
            // Captures the console so the test can find the game server's log of the buy.
            TextWriter console = Console.Out;
            var log = new StringWriter();
            // The synchronized wrapper keeps writes from different threads from interleaving in
            // the shared log.
            Console.SetOut(TextWriter.Synchronized(log));
            try
            {
                using (var online = new Online())
                using (var owner = new Peer(online))
                {
                    Servers.Account otto;
                    lock (online.Login.Store.Lock)
                    {
                        Assert.Null(online.Login.Store.Register(new HTTP_RegisterReq { nickname = "Otto" }, 0, "ottos-phone", out otto));
                    }
                    // The bare Peer joins as Otto, so it plays the stall owner.
                    owner.Join(otto.Id, otto.Id, otto.Id);
                    GamePlayer player = Boot(online, StallScene);
                    GuestLogin(online, player, "Vito", owner);
                    // Clears the recorded messages so the join check below refers to the visit.
                    m_Game.All.Clear();
                    RemoteConsoleBase.instance.ExecuteCommand("visitfriend " + otto.Id);
                    RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE) && GameFacade.CurrentMatch().IsInGame(), "the visit", owner);
                    FurnitureHolder stall = UnityEngine.Object.FindObjectsOfType<FurnitureHolder>().Single();
                    List<string> floated = FloatingTexts();
                    var tips = new List<string>();
                    GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.CHAT_MSG_DATA_SHOW_NTF, data => tips.Add((string)data[0]));

                    // Not started yet: closed.
                    WalkToTheBooth(player);
                    // Before the shop starts, walking in only floats the closed text.
                    Assert.Contains(Loc("WTXT_SHOP_IS_CLOSED"), floated);

                    // Opened while the visitor is there, priced above its gold.
                    ushort price = (ushort)(GameFacade.CurrentLocalPlayer().Gold + 1);
                    OpenTheStall(owner, price);
                    // Waits for the stall to reach the open stage with turnips in slot 0.
                    RunUntil(() => stall.Content.CurrentStage.Index == 1 && stall.GetBySlot(0) != null, "the open stall", owner);
                    // Steps out; AssertTheBuyerScreen then walks back in.
                    InGameFixture.Run(player, "stick 1 0", "wait 3", "stick 0 0");
                    AssertTheBuyerScreen(player, price);

                    // The owner's box again while the screen is open: the game server keeps the owner's price, the screen drawn again shows it.
                    m_Game.All.Clear();
                    PushTheBox(owner);
                    RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_STORAGE_BOX_SINGLE), "the owner's box", owner);
                    InGameFixture.Run(player, "wait 2", "click UIHudStall/btnClose", "wait 1", "stick 1 0", "wait 3", "stick 0 0");
                    // After the box push, the shop state the owner received still carries its
                    // price in slot 0.
                    Assert.Equal(price, owner.Received.Of<SL_Shop>(MatchUDPMessageID.RUDP_SHOP_SINGLE).Last().Prices[0]);
                    AssertTheBuyerScreen(player, price);
                    UICamera.SimulateClick(Slot(0));
                    InGameFixture.Run(player, "click BtnPurchase", "wait 1");
                    // A purchase without enough gold shows the not-enough-gold tip and sends no
                    // buy message.
                    Assert.Equal(Loc("WTXT_GOLD_NOT_ENOUGH"), tips.Last());
                    Assert.DoesNotContain("RUDP_SHOP_BUY", log.ToString());
                    // One more gold makes the visitor's gold equal the price exactly.
                    RemoteConsoleBase.instance.ExecuteCommand("addgold 1");
                    InGameFixture.Run(player, "click BtnPurchase");
                    // Only the game server's log line shows that the buy arrived.
                    RunUntil(() => log.ToString().Contains("RUDP_SHOP_BUY (591) from player"), "the buy at the game server", owner);

                    // Paused: the screen closes, the next walk-in is told the shop is closed.
                    floated.Clear();
                    // Pausing from the owner's side closes the visitor's open screen.
                    PauseOrOpen(owner, false);
                    RunUntil(() => GamePlayer.FindWidget("UIHudStall/LabelMyMoney") == null, "the screen closed", owner);
                    Assert.Equal(0, stall.Content.CurrentStage.Index);
                    InGameFixture.Run(player, "stick 1 0", "wait 3", "stick 0 0");
                    floated.Clear();
                    WalkToTheBooth(player);
                    // The walk-in floats exactly one text, the closed notice, and opens no screen.
                    Assert.Equal(new[] { Loc("WTXT_SHOP_IS_CLOSED") }, floated);
                    Assert.Null(GamePlayer.FindWidget("UIHudStall/LabelMyMoney"));

                    // Opened again while the visitor is away: back, it finds the stall open.
                    RemoteConsoleBase.instance.ExecuteCommand("visitfriend 0");
                    RunUntil(() => Winter.FarmManager.instance.OwnerUserID != otto.Id, "the way home", owner);
                    // Reopens the stall while the visitor is away from the farm.
                    PauseOrOpen(owner, true);
                    m_Game.All.Clear();
                    RemoteConsoleBase.instance.ExecuteCommand("visitfriend " + otto.Id);
                    RunUntil(() => m_Game.Has(MatchUDPMessageID.RUDP_PLAYER_JOIN_DONE) && GameFacade.CurrentMatch().IsInGame(), "the visit again", owner);
                    AssertTheBuyerScreen(player, price);
                }
            }
            finally
            {
                // Restores the console on every path out of the online part.
                Console.SetOut(console);
            }

            InGameFixture fixture;
            // An offline game with furniture 55 as a market booth placed ahead of the player.
            GamePlayer offline = InGameFixture.StartOfflineGame(m_Data, out fixture, f => InGamePanelTests.Furniture(55, EMenuID.MarketBooth, InGamePanelTests.Ahead));
            InGamePanelTests.WalkIn(offline);
            Assert.True(UnityEngine.Object.FindObjectsOfType<FurnitureHolder>().Single().IsStall());
            // Offline, the booth is still a stall, but walking in opens no stall screen.
            Assert.Null(GamePlayer.FindWidget("UIHudStall/LabelMyMoney"));
        }
    }
}

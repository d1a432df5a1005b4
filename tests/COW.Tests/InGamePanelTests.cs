/*
 * Checks the in-game panels' jobs on the offline game: the bag, the shop, the task board, the
 * character tab, the storage box, the cooker and the transfer station, plus one online test
 * against a local login and game server. Each test builds scene objects through the in-game
 * fixture, often a menu trigger two steps ahead that WalkIn reaches, runs console commands
 * directly, and drives widgets with scripted click, drag and wait lines. Results are read both
 * from game state and from UILabel text found by widget path. Shared helpers build triggers, the
 * farm grid and scene-placed box elements, which the game spawns for real when the map loads.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using Servers;
using SolneZa;
using UnityEngine;
using Winter;
using Xunit;

namespace COW.Tests
{
    /// <summary>The in-game panels' jobs, each on the offline game over the in-game fixture.</summary>
    [Collection("Player")]
    public class InGamePanelTests : IDisposable
    {
        /// <summary>
        /// Path prefix of the full inventory's panel. Slot and mode-button paths are built from it
        /// where a bare name would match more than one widget.
        /// </summary>
        const string Bag = "UIHudFullInventory/groupPanel/";

        /// <summary>
        /// A random folder per test instance, so saves from one test never reach another.
        /// </summary>
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-panels-" + Path.GetRandomFileName());

        public void Dispose()
        {
            // An IOException, such as from a file still in use, is swallowed so cleanup never
            // fails a passing test.
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        /// <summary>Two steps ahead of the spawn point: where the fixture puts a menu trigger.</summary>
        internal static readonly Vector3 Ahead = InGameFixture.SpawnPoint + new Vector3(0f, 0f, 2f);

        /// <summary>The stick forward until the player stands in the trigger ahead.</summary>
        internal static void WalkIn(GamePlayer player)
        {
            // Three seconds forward reach the trigger two units ahead, and the extra second lets
            // its menu open.
            Run(player, "stick 0 1", "wait 3", "stick 0 0", "wait 1");
        }

        static void Run(GamePlayer player, params string[] lines)
        {
            InGameFixture.Run(player, lines);
        }

        /// <summary>Console commands, as typed into the game's remote console.</summary>
        static void Console(params string[] lines)
        {
            // ExecuteCommand reports whether the line was accepted. The line itself is the failure
            // message, so a mistyped command names itself.
            foreach (string line in lines) Assert.True(RemoteConsoleBase.instance.ExecuteCommand(line), line);
        }

        static string Text(string path)
        {
            GameObject go = GamePlayer.FindWidget(path);
            Assert.True(go != null, "no widget " + path);
            // A missing widget fails with its path, not a null reference.
            return go.GetComponent<UILabel>().text;
        }

        static T Widget<T>(string path) where T : Component
        {
            GameObject go = GamePlayer.FindWidget(path);
            Assert.True(go != null, "no widget " + path);
            return go.GetComponent<T>();
        }

        /// <summary>A touch on the list row (of a grid of like rows) that shows the text.</summary>
        static void Row(string text)
        {
            // Only active labels inside a UIGrid count, which leaves out the detail panel that may
            // show the same name. Single fails if the text matches two rows.
            UILabel label = UnityEngine.Object.FindObjectsOfType<UILabel>().Single(l => l.text == text && l.gameObject.activeInHierarchy && l.GetComponentInParent<UIGrid>() != null);
            // The label's parent is the row's clickable object.
            UICamera.SimulateClick(label.transform.parent.gameObject);
            // One frame lets the selection update the panel before the caller reads it.
            EngineLoop.RunFrame();
        }

        /// <summary>Frames until the condition holds; the services answer on the real clock.</summary>
        static void Until(Func<bool> done, string what)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                // Real time rather than game time, because the servers answer on their own
                // threads; twenty seconds at most.
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out waiting for " + what);
                EngineLoop.RunFrame();
            }
        }

        static string Slot(int i)
        {
            // A bag slot's amount label, such as "x5" for a stack of five.
            return Text(Bag + "slotGroup/slotInst_" + i + "/amount");
        }

        static string Loc(string key)
        {
            return LocManager.instance.DoLoc(key);
        }

        static Player Local
        {
            get { return GameFacade.CurrentLocalPlayer(); }
        }

        /// <summary>A menu trigger of the farm scene: walking into its box opens its menu.</summary>
        internal static MenuTrigger Trigger(EMenuID menu, Vector3 position)
        {
            // The name carries the menu ID.
            var go = new GameObject("MenuTrigger_" + menu);
            go.transform.position = position;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.isTrigger = true;
            // One by two by one, the same trigger size as the cave elevator.
            box.size = new Vector3(1f, 2f, 1f);
            MenuTrigger trigger = go.AddComponent<MenuTrigger>();
            trigger.mDestMenu = menu;
            // Opens on entering the box, without the player having to focus on it.
            trigger.TriggerByFocusingBox = false;
            return trigger;
        }

        /// <summary>
        /// The farm's grid and a piece of furniture placed in the scene (the game spawns its holder
        /// when the map loads), with its menu trigger.
        /// </summary>
        internal static void Furniture(ushort interactID, EMenuID menu, Vector3 position)
        {
            FarmGrid();
            // The holder is spawned by the game from this placed element when the map loads, so
            // the panel has a real furniture holder behind it.
            Placed<BoxElement>(interactID, position);
            Trigger(menu, position);
        }

        /// <summary>The farm's grid.</summary>
        static void FarmGrid()
        {
            var grid = new GameObject("MatchGrid");
            // The grid sits under a Farm object, the same nesting that StartSavedFarm builds.
            grid.transform.SetParent(new GameObject("Farm").transform, false);
            MatchGrid matchGrid = grid.AddComponent<MatchGrid>();
            matchGrid.XHalf = 10;
            matchGrid.ZHalf = 10;
        }

        /// <summary>A box element placed in the scene, which the game spawns for real when the map loads.</summary>
        internal static T Placed<T>(ushort interactID, Vector3 position) where T : BoxElement
        {
            var box = new GameObject("Scene" + typeof(T).Name);
            box.transform.position = position;
            T element = box.AddComponent<T>();
            element.InteractID = interactID;
            // Marks the element as one the game spawns from the scene at map load.
            element.AutoSceneSpawn = true;
            return element;
        }

        [Fact]
        public void BagOpensWithItemInfo_SortSplitOneSelectAndClose()
        {
            InGameFixture fixture;
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture);
            // One of item 5201 and five of item 5101 land in slots 0 and 1.
            Console("additem 5201 1", "additem 5101 5");

            Run(player, "click InventoryBtn", "wait 1");
            Assert.Equal("x1", Slot(0));
            Assert.Equal("x5", Slot(1));
            Assert.NotNull(GamePlayer.FindWidget("UIHudFullItemInfo/groupPanel/container/itemDetailInfoGroup/itemTitleLabel"));

            Run(player, "click slotInst_1", "wait 1");
            Assert.Equal(1, Local.GetInventory().CurrentSelect);
            // Selecting slot 1 fills the item panel with that stack's name and its count of five.
            Assert.Equal(Local.GetInventory().GetBySlot(1).GetLocalizedName(), Text("itemTitleLabel"));
            Assert.Equal("x5", Text("itemAmountLabel"));
            // the item's text, not its localization keys
            Assert.DoesNotContain("WTOOLITEM_NAME_", Text("itemTitleLabel"));
            Assert.DoesNotContain("WTOOLITEM_DESC_", Text("itemDetailLabel"));
            Assert.DoesNotContain("UITXT_ITEM_QUALITY", Text("itemLevelTitleLabel"));

            Run(player, "click " + Bag + "inventoryModeGroup/BtnSplitOne", "wait 1");
            // Splitting one off the selected stack of five leaves four and puts one in the next
            // free slot.
            Assert.Equal("x4", Slot(1));
            Assert.Equal("x1", Slot(2));

            Run(player, "click BtnSort", "wait 1");
            // Sorting merges the two 5101 stacks back into five at slot 0, moves the single 5201
            // to slot 1, and empties slot 2.
            Assert.Equal("x5", Slot(0));
            Assert.Equal(5101, Local.GetInventory().GetBySlot(0).GetDataID());
            Assert.Equal("x1", Slot(1));
            Assert.Null(Local.GetInventory().GetBySlot(2));

            // a fish shown after a crop splits by its own levels
            Console("additem 5101 2 2", "additem 5301 1 1", "additem 5301 2 3");
            // Selecting slot 2, the fish stack, and splitting by its second level moves the two
            // fish of level 3 into slot 3.
            Run(player, "click slotInst_0", "wait 1", "click slotInst_2", "wait 1", "click BtnOpenSplitPanel", "click splitItemSlotBtn_1", "click BtnSplitSelected", "wait 1");
            ItemEntity split = (ItemEntity)Local.GetInventory().GetBySlot(3);
            Assert.Equal(5301, split.GetDataID());
            Assert.Equal(new byte[] { 3 }, split.LevelList);
            Assert.Equal(new byte[] { 2 }, split.CountList);

            Assert.NotNull(GamePlayer.FindWidget("UIHudFullInventory"));
            Run(player, "click BtnClose", "wait 1");
            Assert.Null(GamePlayer.FindWidget("UIHudFullInventory"));
            Assert.Null(GamePlayer.FindWidget("UIHudFullItemInfo"));
        }

        [Fact]
        public void ShopBuysOneAndFiveSellsOneAndAllFromTheBagAndDisablesWhatTheGoldCannotPay()
        {
            InGameFixture fixture;
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture, f => Trigger(EMenuID.Shop, Ahead));
            Console("addgold 100");
            WalkIn(player);
            Assert.Equal(ItemManager.instance.GetItemData(5101).GetLocalizedName(), Text("UIHudShop/container/infoGroupPanel/itemDetailInfoGroup/itemTitleLabel"));
            Assert.Equal("100", Text("UIHudShop/container/LabelMyMoney"));
            Assert.DoesNotContain("WTOOLITEM_NAME_", Text("UIHudShop/container/infoGroupPanel/itemDetailInfoGroup/itemTitleLabel"));
            Assert.DoesNotContain("WTOOLITEM_DESC_", Text("UIHudShop/container/infoGroupPanel/itemDetailInfoGroup/itemDetailLabel"));

            Run(player, "click BtnPurchase", "wait 1");
            // One item costs 10, so 100 gold becomes 90 and the first slot holds one.
            Assert.Equal(90, Local.Gold);
            Assert.Equal("90", Text("UIHudShop/container/LabelMyMoney"));
            Assert.Equal(1u, Local.GetInventory().GetBySlot(0).GetCount());
            Run(player, "click BtnPurchase5", "wait 1");
            // Five more cost 50, leaving 40 gold and six in the stack.
            Assert.Equal(40, Local.Gold);
            Assert.Equal(6u, Local.GetInventory().GetBySlot(0).GetCount());

            Run(player, "click BtnToggleInventory", "wait 1", "click slotInst_0", "click BtnSellOne", "wait 1");
            // Selling one pays 5, and selling the remaining five pays 25, reaching 70 with the
            // slot empty.
            Assert.Equal(45, Local.Gold);
            Assert.Equal("x5", Slot(0));
            Run(player, "click BtnSellAll", "wait 1");
            Assert.Equal(70, Local.Gold);
            Assert.Null(Local.GetInventory().GetBySlot(0));

            // five of the second row (20 gold each) cost more than the 70 held
            Run(player, "click BtnToggleItemInfo", "wait 1");
            Row(ItemManager.instance.GetItemData(5401).GetLocalizedName());
            // One at 20 is affordable, so its button stays enabled; five at 100 is not, so that
            // button is disabled and clicking it changes nothing.
            Assert.True(Widget<UIButton>("BtnPurchase").isEnabled);
            Assert.False(Widget<UIButton>("BtnPurchase5").isEnabled);
            Run(player, "click BtnPurchase5", "wait 1");
            Assert.Equal(70, Local.Gold);
            Assert.Null(Local.GetInventory().GetBySlot(0));
        }

        [Fact]
        public void ShopUnlocksAHouseRoomOffline_TheButtonRefusesARoomTheGoldCannotPay()
        {
            InGameFixture fixture;
            // the farm scene's house building (building 1 of Building.csv), which a new offline farm spawns with its first room
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture, f =>
            {
                FarmGrid();
                // Building data 1 is the house, placed away from the walk path. The new offline
                // farm gives it its first room, room 0.
                Placed<Building>(401, new Vector3(-5f, 0f, -5f)).BuildingDataID = 1;
                Trigger(EMenuID.Shop, Ahead);
            });
            House house = FarmManager.instance.HouseList.Single();
            Assert.True(house.IsRoomEnabled(0, 0));
            Console("addgold 700");
            WalkIn(player);

            Run(player, "click categoryBtn_houseUpgrade", "wait 1", "click btnMyHouse", "wait 1");
            // "-" shows that the room on the page is already unlocked.
            Assert.Equal("-", Text("unlockPriceLabel"));
            Run(player, "click btnUnLock1", "wait 1");
            // Room 1 is priced at 500, which the 700 held can pay.
            Assert.Equal("500", Text("unlockPriceLabel"));
            Run(player, "click BtnUnlockMyHouseRoom", "wait 1");
            // offline the room is enabled at once; the price is the page's check, no gold is taken
            Assert.Equal(700, Local.Gold);
            Assert.True(house.IsRoomEnabled(0, 1));
            Assert.Equal(new uint[] { 101, 102 }, house.GetFloor(0).GetRoomMapIDList());
            Assert.Equal("-", Text("unlockPriceLabel"));
            // Once room 1 is open, the page shows it as unlocked and the unlock button is
            // disabled.
            Assert.False(Widget<UIButton>("BtnUnlockMyHouseRoom").isEnabled);

            Run(player, "click btnUnLock2", "wait 1");
            // Room 2 is priced at 800, more than the 700 held, so the button stays disabled and
            // the click does not open the room.
            Assert.Equal("800", Text("unlockPriceLabel"));
            Assert.False(Widget<UIButton>("BtnUnlockMyHouseRoom").isEnabled);
            Run(player, "click BtnUnlockMyHouseRoom", "wait 1");
            Assert.False(house.IsRoomEnabled(0, 2));
        }

        [Fact]
        public void TaskBoardListsTheMainAndDailyTasks_ClaimAndRefreshSendNothingOffline()
        {
            InGameFixture fixture;
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture, f => Trigger(EMenuID.TaskBoard, Ahead));
            // what the game server pushes: main task 1 of GameTask, a daily task for two turnips
            Local.SetMainTask(1);
            // Only the item 5201, the count of two and the 30 gold reward are checked among these
            // arguments.
            Local.AddDailyTask(0, 5201, 2, 1, 0, 0, 0, 30, 5);
            WalkIn(player);
            Assert.Equal(Loc("WTASK_NAME_1"), Text("mainTaskNameLabel"));
            Assert.Equal("50", Text("mainTaskGoldBonusLabel"));
            Assert.Equal("30", Text("UIHudTaskBoardListItem(Clone)/btn/bonusGoldLabel"));

            Run(player, "click mainTaskGroup", "wait 1");
            // The main task's conditions are not met, so its claim button is disabled.
            Assert.False(Widget<UIButton>("BtnGetReward").isEnabled);
            Console("additem 5201 3");
            // Three turnips satisfy the daily task's two, so selecting it enables the claim.
            Run(player, "click UIHudTaskBoardListItem(Clone)/btn", "wait 1");
            Assert.Equal("30", Text("LabelRewardMoney"));
            Assert.True(Widget<UIButton>("BtnGetReward").isEnabled);

            Run(player, "click BtnGetReward", "wait 1", "click BtnRefreshDailyBtn", "wait 1");
            // Offline, claiming and refreshing reach no server: gold stays 0, the one daily task
            // stays, and the three turnips are not taken.
            Assert.Equal(0, Local.Gold);
            Assert.Single(Local.TaskInfo.DailyTasks);
            Assert.Equal(3u, Local.GetInventory().GetBySlot(0).GetCount());

            Run(player, "click UIHudTaskBoard/groupPanel/BtnClose", "wait 1");
            Assert.Null(GamePlayer.FindWidget("UIHudTaskBoard"));
        }

        [Fact]
        public void CharacterTabOfTheItemInfoShowsTheHeroStatsAndLevels()
        {
            InGameFixture fixture;
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture);
            Run(player, "click InventoryBtn", "wait 1", "click TabCharacter", "wait 1");
            // The labels read current over max, such as "80/100".
            Assert.Equal(Local.CurHP + "/" + Local.MaxHP, Text("currentHPLabel"));
            Assert.Equal(Local.CurSP + "/" + Local.MaxSP, Text("currentSPLabel"));
            Assert.Equal(Local.SkillSet.GetSkillLevel(EPlayerSkillType.Character).ToString(), Text("lvLabel"));
            Assert.Equal(Local.NickName, Text("nicknameLabel"));
            Assert.Equal("Lv." + Local.SkillSet.GetSkillLevel(EPlayerSkillType.Veggies), Text("skillLvLabelVeggies"));
            // The item panel's title is gone while the character tab shows.
            Assert.Null(GamePlayer.FindWidget("itemTitleLabel"));

            Run(player, "click TabItemInfo", "wait 1");
            Assert.Null(GamePlayer.FindWidget("currentHPLabel"));
            Assert.NotNull(GamePlayer.FindWidget("itemTitleLabel"));
        }

        [Fact]
        public void StorageBoxTakesAnItemFromTheBagAndGivesItBack_KeepsItAcrossASaveAndLoad()
        {
            const string Box = "UIHudStorageBox/groupPanel/slotGroup/";
            InGameFixture fixture;
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture, f => Furniture(301, EMenuID.Storage, Ahead));
            Console("additem 5201 3", "additem 5101 4");
            WalkIn(player);
            FurnitureHolder holder = UnityEngine.Object.FindObjectsOfType<FurnitureHolder>().Single();
            // The storage furniture's holder has fifteen slots.
            Assert.Equal(15, holder.Capacity);

            // The drag moves the whole stack of three from the bag's first slot into box slot 2,
            // emptying the bag slot.
            Run(player, "drag " + Bag + "slotGroup/slotInst_0 " + Box + "slotInst_2", "wait 1");
            Assert.Equal("x3", Text(Box + "slotInst_2/amount"));
            Assert.Equal(5201, holder.GetBySlot(2).GetDataID());
            Assert.Null(Local.GetInventory().GetBySlot(0));
            // The four of 5101 go into box slot 0 and then back out to bag slot 3, so both moves
            // are tested and box slot 0 ends empty.
            Run(player, "drag " + Bag + "slotGroup/slotInst_1 " + Box + "slotInst_0", "wait 1",
                "drag " + Box + "slotInst_0 " + Bag + "slotGroup/slotInst_3", "wait 1");
            Assert.Null(holder.GetBySlot(0));
            Assert.Equal(4u, Local.GetInventory().GetBySlot(3).GetCount());

            Console("sl_save");
            // A second boot in the same data folder, which holds the save just written. The
            // fixture is created again before Boot, so the box is rebuilt when the scene loads.
            player = new GamePlayer(m_Data);
            fixture = new InGameFixture { OnSceneLoaded = f => Furniture(301, EMenuID.Storage, Ahead) };
            player.Boot();
            // the farm's setting that makes the offline game build its maps from the save
            foreach (GameMap map in GameMapsManager.instance.GetGameMaps()) map.Config.LoadMapFromSave = true;
            Run(player, "click btnSkip", "wait 1", "click BtnEnterGameSG", "wait 5");
            WalkIn(player);
            holder = UnityEngine.Object.FindObjectsOfType<FurnitureHolder>().Single();
            // Both sides come back as saved: three in box slot 2 and four in bag slot 3.
            Assert.Equal(3u, holder.GetBySlot(2).GetCount());
            Assert.Equal("x3", Text(Box + "slotInst_2/amount"));
            Assert.Equal(4u, Local.GetInventory().GetBySlot(3).GetCount());
        }

        [Fact]
        public void CookerMakesTheChosenRecipeInTheChosenAmountTakingMaterialsAndGold()
        {
            InGameFixture fixture;
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture, f => Furniture(302, EMenuID.Cooker, Ahead));
            Console("additem 5201 5", "addgold 100");
            WalkIn(player);
            string soup = ItemManager.instance.GetItemData(5601).GetLocalizedName();
            // Selecting the soup row fills the panel; its name doubles as the expected title.
            Row(soup);
            Assert.Equal(soup, Text("TargetNameTitle"));
            Assert.DoesNotContain("WTOOLITEM_NAME_", soup);
            Assert.DoesNotContain("WTOOLITEM_DESC_", Text("LabelDetail"));
            Assert.DoesNotContain("UITXT_ITEM_EFFECT", Text("UIHudChemReaction/groupPanel/itemPlusInfoTitleLabel"));
            // "have/need": five turnips held, two needed for one soup, and 5 gold per make.
            Assert.Equal("5/2", Text("slotInst0/amount"));
            Assert.Equal("5", Text("LabelNeedMoney"));

            Run(player, "click BtnAdd", "wait 1", "click BtnAdd", "wait 1");
            // Two increases make three soups, needing six turnips against five held, so Start is
            // disabled.
            Assert.Equal("3", Text("MakeCountLabel"));
            Assert.Equal("5/6", Text("slotInst0/amount"));
            Assert.False(Widget<UIButton>("BtnStart").isEnabled);
            Run(player, "click BtnReduce", "wait 1");
            // Back at two soups: four turnips and 10 gold, both affordable.
            Assert.Equal("10", Text("LabelNeedMoney"));
            Assert.True(Widget<UIButton>("BtnStart").isEnabled);

            Run(player, "click BtnStart", "wait 1");
            Assert.Null(GamePlayer.FindWidget("UIHudChemReaction"));
            // Starting closes the panel and takes 10 of the 100 gold and four of the five turnips,
            // giving two soups.
            Assert.Equal(90, Local.Gold);
            Assert.Equal(1u, Local.GetInventory().GetItemCount(5201, false));
            Assert.Equal(2u, Local.GetInventory().GetItemCount(5601, false));
        }

        [Fact]
        public void Rules_ShopRefusesWhatTheGoldCannotPay_ProductTakesTheMaterialsLevel_SplitLeavesAStackOfOne_RecipeWantsEachMaterial()
        {
            InGameFixture fixture;
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture);
            var floated = new System.Collections.Generic.List<string>();
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.FLOATING_TEXT, data => floated.Add((string)data[0]));

            Console("addgold 15");
            // Two at 10 each cost 20, more than the 15 held, so the purchase is refused with the
            // not-enough-gold floating text and nothing changes.
            Assert.False(ShopManager.Instance.BuyItem(5101, 2));
            Assert.Equal(Loc("WTXT_GOLD_NOT_ENOUGH"), floated.Last());
            Assert.Equal(15, Local.Gold);
            Assert.Null(Local.GetInventory().GetBySlot(0));

            // the product's level is the materials' (two turnips of level 3)
            Console("additem 5201 2 3");
            // With the bag empty, the soup made from both turnips lands in slot 0 and takes their
            // level.
            Assert.True(ChemReactionManager.Instance.DoReaction(0, ChemReactionManager.Instance.GetReactionData(5601)));
            Assert.Equal(3, ((ItemEntity)Local.GetInventory().GetBySlot(0)).LevelList[0]);

            Console("additem 5201 1");
            Run(player, "click InventoryBtn", "wait 1", "click slotInst_1", "click " + Bag + "inventoryModeGroup/BtnSplitOne", "wait 1");
            // The new turnip goes to slot 1 as a stack of one; splitting one off it leaves it as
            // it is and creates no slot 2.
            Assert.Equal(1u, Local.GetInventory().GetBySlot(1).GetCount());
            Assert.Null(Local.GetInventory().GetBySlot(2));

            ChemReactionData pickaxe = ChemReactionManager.Instance.GetReactionData(1004);
            Console("addgold 100", "additem 5502 3");
            // Gold and three of 5502 are not enough: the recipe also wants 5501, and adding one
            // makes it ready.
            Assert.False(ChemReactionManager.Instance.IsReactionReady(pickaxe));
            Console("additem 5501 1");
            Assert.True(ChemReactionManager.Instance.IsReactionReady(pickaxe));

        }

        [Fact]
        public void OnlineRankingsAndAnnouncementsFromTheSideButtons_AddAFriendFromARow_TheAccountAskedSeesTheNotice()
        {
            // The configured backends are copied so the finally block can restore them after the
            // test points the game at the local login server.
            var backends = new System.Collections.Generic.List<DevConfig.GameServerInfo>(DevConfig.Instance().BackendServers);
            using (var server = new LoginJobTests.LoginServer())
            {
                // A local game server, whose port the login server hands to the client after
                // login.
                var game = new GameServer(0, 8);
                game.Start();
                server.Login.Channel = server.Channel;
                server.Login.GameServerAddress = "127.0.0.1:" + game.Port;
                AccountStore store = server.Store;
                try
                {
                    var player = new GamePlayer(m_Data);
                    // Created before Boot, as in the other starts.
                    new InGameFixture();
                    player.Boot();
                    DevConfig.Instance().BackendServers.Clear();
                    // The only backend is now the local login server, so the guest login goes
                    // there.
                    DevConfig.Instance().BackendServers.Add(new DevConfig.GameServerInfo { ip = "127.0.0.1", port = (ushort)server.Login.Port, desc = "test" });
                    Account me, ann, cid;
                    // The store is changed under its lock, because the servers read it on their
                    // own threads.
                    lock (store.Lock)
                    {
                        // Registered with this machine's device ID, so the guest login signs in as
                        // this account; the other two use other IDs.
                        store.Register(new message.HTTP_RegisterReq { nickname = "Bea" }, 0, SystemInfo.deviceUniqueIdentifier, out me);
                        store.Register(new message.HTTP_RegisterReq { nickname = "Ann" }, 0, "other-device", out ann);
                        store.Register(new message.HTTP_RegisterReq { nickname = "Cid" }, 0, "third-device", out cid);
                        // Levels 5, 3 and the third account's level give the ranking order checked
                        // below.
                        ann.Level = 5;
                        me.Level = 3;
                        store.AddAnnouncement(new message.Announcement { title = "Spring", content = "Seeds half price" });
                        store.AddAnnouncement(new message.Announcement { title = "Winter", content = "Snow", language = "xx" });
                        store.AddAnnouncement(new message.Announcement { title = "Fair", content = "Bring a turnip" });
                    }
                    Run(player, "click btnSkip", "wait 1", "click BtnGuestLogin");
                    // Waits for both the HUD button and the ranking model's recommends, which
                    // arrive from the servers on the real clock.
                    Until(() => GamePlayer.FindWidget("btnRankinglist") != null && SingletonModule<UIModelManager>.instance.GetModel<UIModelRanking>().Recommends != null, "the online HUD");

                    Run(player, "click btnRankinglist", "wait 1");
                    var ranks = UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.name == "LabelName" && l.gameObject.activeInHierarchy)
                        .ToDictionary(l => l.text, l => l.transform.parent.Find("rankLabel").GetComponent<UILabel>().text + "/" + l.transform.parent.Find("farmLevelLabel").GetComponent<UILabel>().text);
                    Assert.Equal(3, ranks.Count);
                    Assert.Equal(new[] { "1/5", "2/3", "3/1" }, new[] { ranks["Ann"], ranks["Bea"], ranks["Cid"] });
                    // The local account is at level 3, second of three.
                    Assert.Equal("2", Text("MyRankLabel"));
                    UILabel cidRow = UnityEngine.Object.FindObjectsOfType<UILabel>().Single(l => l.name == "LabelName" && l.text == "Cid");
                    UICamera.SimulateClick(cidRow.transform.parent.Find("AddFriendButton").gameObject);
                    // The add-friend press travels to the login server, so the test waits until
                    // the third account's pending requests contain the local account's ID.
                    Until(() => { lock (store.Lock) return cid.FriendRequests.Contains(me.Id); }, "Bea's request");
                    Run(player, "click closeButton", "wait 1");

                    // the announcement in another language is not asked for
                    Run(player, "click btnAnnouncement", "wait 2");
                    // Two of three announcements are shown, so titles are numbered "(n/2)"; the
                    // first is the one added first.
                    Assert.Equal("(1/2)Spring", Text("UIHudAnnouncement/tutrialInfoGroup/titleLabel"));
                    Run(player, "click BtnNext", "wait 1");
                    Assert.Equal("(2/2)Fair", Text("UIHudAnnouncement/tutrialInfoGroup/titleLabel"));
                    Assert.Equal("Bring a turnip", Text("UIHudAnnouncement/tutrialInfoGroup/infoLabel"));
                    Run(player, "click BtnPrev", "wait 1", "click UIHudAnnouncement/tutrialInfoGroup/BtnClose", "wait 2");
                    Assert.Null(GamePlayer.FindWidget("UIHudAnnouncement/tutrialInfoGroup/titleLabel"));

                    // Ann, from her ranking row, asks Bea: Bea's game shows the notice
                    var floated = new System.Collections.Generic.List<string>();
                    GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.FLOATING_TEXT, data => floated.Add((string)data[0]));
                    string token;
                    // A token for the second account, so the request below is made as that
                    // account.
                    lock (store.Lock) token = store.IssueToken(ann);
                    using (var http = new System.Net.Http.HttpClient())
                    {
                        var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://127.0.0.1:" + server.Login.Port + "/AddFriend")
                        {
                            Content = new System.Net.Http.StringContent(LitJson.JsonMapper.ToJson(new message.TwoAccountIDsReq { subject_id = ann.Id, object_id = me.Id }))
                        };
                        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
                        Assert.Equal(System.Net.HttpStatusCode.OK, http.SendAsync(request).Result.StatusCode);
                    }
                    // The notice reaches the running game from the server, so it is waited for in
                    // real time.
                    Until(() => floated.Count > 0, "the friend notice");
                    Assert.Equal("Ann" + Loc("UITXT_FRIEND_REQUEST_NOTIFY"), floated.Single());
                    Assert.True(SingletonModule<UIModelManager>.instance.GetModel<UIModelFriend>().HasNotification);
                }
                finally
                {
                    DevConfig.Instance().BackendServers.Clear();
                    // Restored even on failure, so later tests see the configured backends again.
                    DevConfig.Instance().BackendServers.AddRange(backends);
                    game.Stop();
                }
            }
        }

        [Fact]
        public void TransferStationTriggerOpensItsPanelAndItsCloseShutsIt()
        {
            InGameFixture fixture;
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture, f => Trigger(EMenuID.TransferStation, Ahead));
            WalkIn(player);
            Assert.NotNull(GamePlayer.FindWidget("UIHudTransferStation/groupPanel/BtnGo"));
            Run(player, "click UIHudTransferStation/groupPanel/BtnClose", "wait 1");
            Assert.Null(GamePlayer.FindWidget("UIHudTransferStation/groupPanel/BtnGo"));
            // Closing the panel also removes its full-screen background.
            Assert.Null(GamePlayer.FindWidget("UIHudFullScreenBG/bg"));
        }
    }
}

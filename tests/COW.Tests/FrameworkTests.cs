/*
 * Checks the framework services without any scene or player: the resource config that maps IDs to
 * paths, the CSV tables loaded into typed rows, localization, and the event dispatcher. The
 * services are process-wide singletons. ParsedResources therefore parses the config again in every
 * test that needs it, and LoadTables runs Init only while no HeroData list exists yet. The
 * localization test saves the current language and restores it afterwards, so later tests read the
 * same language.
 */
using System.Collections.Generic;
using SolneZa;
using TsiU;
using UnityEngine;
using Winter;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The framework services COWGameEntry.Awake sets up, run on the data in src/Resources.
    /// </summary>
    public class FrameworkTests
    {
        static ResourceManager ParsedResources()
        {
            // The singleton outlives each test. The config is parsed again on every call, and the
            // parse must report success.
            ResourceManager resMgr = TSingleton<ResourceManager>.instance;
            Assert.True(resMgr.ParseResourceConf(typeof(ResourceIDDef), typeof(COWGameBase.GameType), "Config/Resconf"));
            return resMgr;
        }

        static void LoadTables()
        {
            ParsedResources();
            // Init loads every table once; a second call would add the tables again.
            if (ConfigDataManager.instance.GetDataList<HeroData>() == null)
            {
                // A null HeroData list is taken to mean Init has not run yet in this process.
                ConfigDataManager.instance.Init();
            }
        }

        [Fact]
        public void ResourceConfigMapsTheFixedIdsToTheirPaths()
        {
            ResourceManager resMgr = ParsedResources();

            // Declared IDs resolve to paths from the parsed config, for example UILOGIN to
            // "UI/UILOGIN". The scene ID maps to the bare scene name "Brawler".
            Assert.Equal("UI/UILOGIN", resMgr.GetResoucePath(ResourceIDDef.UILOGIN));
            Assert.Equal("UI/UIPOPUPMESSAGEBOX", resMgr.GetResoucePath(ResourceIDDef.UIPOPUPMESSAGEBOX));
            Assert.Equal("Brawler", resMgr.GetResoucePath(ResourceIDDef.SCENE_BATTLE_FIELD_BRAWLER));
            Assert.Equal("Config/Hero", resMgr.GetResoucePath(ResourceIDDef.CONFIG_HERODATA));
            Assert.Equal("Config/Avatar", resMgr.GetResoucePath(ResourceIDDef.CONFIG_AVATAR));
            Assert.Equal("Effects/EFFECT_FIELD_SPAWN", resMgr.GetResoucePath(ResourceIDDef.EFFECT_FIELD_SPAWN));
            // The id fields keep the values written in ResourceIDDef.
            Assert.Equal(10u, (uint)ResourceIDDef.UILOGIN);

            // A name that is no field gets an id of its own.
            ResourceID hoe = resMgr.GetResourceIDByName(typeof(ResourceIDDef), "Tool_Hoe", false);
            // Looked up with the last argument false, a name that is not a declared field still
            // gets a valid ID, and its path is under Prefabs.
            Assert.NotEqual(ResourceID.INVALID, hoe);
            Assert.Equal("Prefabs/Tool_Hoe", resMgr.GetResoucePath(hoe));

            // The tables the config lists are loadable text.
            TextAsset heroTable = resMgr.GetResource(ResourceIDDef.CONFIG_HERODATA) as TextAsset;
            Assert.NotNull(heroTable);
            // The hero table loads as a TextAsset whose first line is the CSV header, starting
            // with the id and name columns.
            Assert.StartsWith("id,name", heroTable.text);
        }

        [Fact]
        public void AnUnknownResourceNameIsReported()
        {
            ResourceManager resMgr = ParsedResources();
            var errors = new List<string>();
            // Collects only error-level log messages while the lookup runs.
            Application.LogCallback onLog = (text, stack, type) =>
            {
                if (type == LogType.Error)
                {
                    errors.Add(text);
                }
            };
            Application.logMessageReceived += onLog;
            try
            {
                // With the last argument true, an unknown name yields INVALID and logs an error
                // that names it.
                ResourceID id = resMgr.GetResourceIDByName(typeof(ResourceIDDef), "NO_SUCH_RESOURCE", true);
                Assert.Equal(ResourceID.INVALID, id);
            }
            finally
            {
                // The handler is removed in finally, so a failed assert does not leave it on the
                // static log event for later tests.
                Application.logMessageReceived -= onLog;
            }
            Assert.Contains(errors, e => e.Contains("NO_SUCH_RESOURCE"));
        }

        [Fact]
        public void CsvRowsReachTheTablesWithTypedFields()
        {
            LoadTables();

            List<HeroData> heroes = ConfigDataManager.instance.GetDataList<HeroData>();
            Assert.True(heroes.Count >= 3);
            // heroes[1] is the table's second row, ID 102. A list column such as LevelAddonHP
            // parses into an int array.
            Assert.Equal(102u, heroes[1].ID);
            Assert.Equal(new[] { 5, 10, 15 }, heroes[1].LevelAddonHP);

            List<ToolData> tools = ConfigDataManager.instance.GetDataList<ToolData>();
            ToolData hoe = tools.Find(t => t.ID == 1001);
            Assert.NotNull(hoe);
            Assert.Equal(EToolType.ETool_Hoe, hoe.ToolType);
            Assert.Equal(-1, hoe.Durability);
            // MaxStrenth and AttackDistance are array columns, checked here at indexes 2 and 0.
            Assert.Equal(3, hoe.MaxStrenth[2]);
            Assert.Equal(1.5f, hoe.AttackDistance[0]);
            Assert.NotNull(tools.Find(t => t.ToolType == EToolType.ETool_FishPole));

            // GetDataItemById looks up a row by its ID. Item 5101's SpawnID 1 is the crop DataID
            // the farm tests see on a sown field.
            ItemData seed = ConfigDataManager.instance.GetDataItemById<ItemData>(5101);
            Assert.Equal(EItemType.EItem_Seed, seed.ItemType);
            Assert.Equal(1, seed.SpawnID);
            Assert.Equal(99, seed.MaxFoldCount);

            GameTaskData task = ConfigDataManager.instance.GetDataItemById<GameTaskData>(1);
            // Consume IDs parse as ushort and counts as int, with one entry each for task 1.
            Assert.Equal(new ushort[] { 5201 }, task.ContentConsumeIDArray);
            Assert.Equal(new[] { 3 }, task.ContentConsumeCountArray);

            BuffData watered = ConfigDataManager.instance.GetDataItemById<BuffData>(1);
            Assert.Equal("GrowSpeed", watered.ParamName);
            Assert.False(watered.IsAdd);
        }

        [Fact]
        public void LocManagerAnswersInTheChosenLanguage()
        {
            ParsedResources();
            LocManager loc = LocManager.instance;
            // SetAndSaveLocLang stores the choice, so the language in use before the test is kept
            // and restored in finally.
            LocLang before = loc.CurrentLanguage;
            try
            {
                loc.SetAndSaveLocLang(LocLang.TraditionalChinese);
                Assert.Equal(LocLang.TraditionalChinese, loc.CurrentLanguage);
                Assert.Equal("鋤頭", loc.DoLoc("WTOOLITEM_NAME_1001"));

                loc.SetAndSaveLocLang(LocLang.English);
                Assert.Equal("Hoe", loc.DoLoc("WTOOLITEM_NAME_1001"));
                // DoLoc with an argument fills it into the English text.
                Assert.Equal("You made Turnip.", loc.DoLoc("WTXT_CHEM_REACTION_SUCCESS", "Turnip"));
                Assert.True(loc.HasLocKey("WINT_NAME_1"));
                // A key without text answers itself.
                Assert.False(loc.HasLocKey("NO_SUCH_KEY"));
                Assert.Equal("NO_SUCH_KEY", loc.DoLoc("NO_SUCH_KEY"));
            }
            finally
            {
                // When no language had been chosen (None), English is set instead of None.
                loc.SetAndSaveLocLang(before == LocLang.None ? LocLang.English : before);
            }
        }

        [Fact]
        public void AnEventReachesItsHandlerUnderItsNumberAndName()
        {
            // A new dispatcher rather than a shared one, so its registrations reach no other test.
            var dispatcher = new EventDispatcher();
            var received = new List<string>();
            EventDispatcher.EventHandler handler = data => received.Add((string)data[0]);

            // DispatchEvent returns false when no handler is registered for the event.
            Assert.False(dispatcher.DispatchEvent(EventID.FLOATING_TEXT, "nobody listens"));
            dispatcher.RegisterEvent(EventID.FLOATING_TEXT, handler);
            // 94u is the number the item code sends a floating text under.
            Assert.True(dispatcher.DispatchEvent(94u, "by number"));
            // UI_NOTICE reaches the handler registered under FLOATING_TEXT, so the two names share
            // the number 94.
            Assert.True(dispatcher.DispatchEvent(EventID.UI_NOTICE, "by a second name"));
            // Unregistering by number removes the handler that was registered by name, so the next
            // dispatch finds none.
            dispatcher.UnRegisterEvent(94u, handler);
            Assert.False(dispatcher.DispatchEvent(EventID.FLOATING_TEXT, "gone"));

            // The handler records the first argument of each delivered event, so only the two
            // successful dispatches appear.
            Assert.Equal(new[] { "by number", "by a second name" }, received);
        }
    }
}

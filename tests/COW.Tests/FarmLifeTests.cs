/*
 * Runs the farm-life jobs end to end on the offline game. Each test boots into its own temporary
 * data folder and builds its scene through the in-game fixture, or first writes a save for the
 * boot to load. It then steers the player with scripted stick, button and wait lines and checks
 * game state and widgets. The cave and combat tests share EnterCave. The fishing and animal tests
 * share StartSavedFarm, which writes homeInfo.json and Farm.s before the boot. Console commands
 * reach the game over TCP through RemoteCommand. The Player collection keeps these tests from
 * running in parallel with others in the collection, because they share game singletons.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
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
    /// The farm-life jobs (animals, fishing, the cave, monsters, the day) from the offline game on
    /// the in-game fixture, and the rules beneath them, each on a boot of its own.
    /// </summary>
    [Collection("Player")]
    public class FarmLifeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder under
        /// the temp path and never sees another test's saves.
        /// </summary>
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-farmlife-" + Path.GetRandomFileName());

        public void Dispose()
        {
            // A file still held open by the game can block deletion; that IOException is swallowed
            // so cleanup cannot fail a test that passed.
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        static void Near(Vector3 expected, Vector3 actual)
        {
            // Compares within 0.001 of distance rather than exactly, because directions come out
            // of float rotations and normalization.
            Assert.True((expected - actual).magnitude < 0.001f, expected + " != " + actual);
        }

        GamePlayer Start(Action<InGameFixture> sceneObjects)
        {
            InGameFixture fixture;
            // The fixture itself is not needed by callers of this helper, only the player it
            // returns.
            return InGameFixture.StartOfflineGame(m_Data, out fixture, sceneObjects);
        }

        [Fact]
        public void TheDaysClockTurnsTheMainLight()
        {
            Light sun = null;
            // The scene callback runs while the farm scene loads, so the light exists and carries
            // the MainLight tag before FarmManager goes looking for it.
            GamePlayer player = Start(f =>
            {
                var light = new GameObject("Directional Light");
                light.tag = "MainLight";
                sun = light.AddComponent<Light>();
            });
            // FarmManager starts the clock on the milliseconds of the current second: the day's start, morning
            Near(new Vector3(0.3f, -1f, 0.3f).normalized, sun.transform.forward);
            Assert.Equal(Color.white, sun.color);

            // morning is 0.6 of a 120 s day, then the light turns to dusk over 2 s
            InGameFixture.Run(player, "wait 72");
            // At 72 seconds the clock has left morning, so the light faces the dusk direction
            // rather than the morning one checked above.
            Near(new Vector3(0.6f, -0.5f, 0.3f).normalized, sun.transform.forward);
        }

        /// <summary>The farm's cave elevator, a step to the right of the spawn point.</summary>
        static void CaveElevator(InGameFixture f)
        {
            // The fixture calls this again when later scenes load; inside the cave the elevator
            // must not be rebuilt.
            if (f.InCave) return;
            var elevator = new GameObject("CaveElevator");
            // Two units along x is where the "stick 1 0" walk in EnterCave carries the player
            // within two seconds.
            elevator.transform.position = InGameFixture.SpawnPoint + new Vector3(2f, 0f, 0f);
            MenuTrigger trigger = elevator.AddComponent<MenuTrigger>();
            trigger.mDestMenu = EMenuID.CaveElevator;
            // Turned off so that entering the box opens the menu, instead of waiting for the
            // player to focus on it.
            trigger.TriggerByFocusingBox = false;
            BoxCollider area = elevator.AddComponent<BoxCollider>();
            area.isTrigger = true;
            // One unit wide and deep and two tall, so the player's body is inside it while
            // standing there.
            area.size = new Vector3(1f, 2f, 1f);
        }

        /// <summary>From the farm's start through the elevator's screen to the cave's first level.</summary>
        GamePlayer EnterCave(out InGameFixture fixture)
        {
            GamePlayer player = InGameFixture.StartOfflineGame(m_Data, out fixture, CaveElevator);
            // Two seconds of stick to the right reach the elevator, and the extra wait lets its
            // menu open before the level label is read.
            InGameFixture.Run(player, "stick 1 0", "wait 2", "stick 0 0", "wait 1");
            // The elevator screen offers level 1 as the first choice on a new farm.
            Assert.Contains("LabelName [UILabel] \"1\"", GamePlayer.DescribeUI());
            // Five seconds cover the cave scene's load and the level's generation before callers
            // inspect it.
            InGameFixture.Run(player, "click BtnGo", "wait 5");
            return player;
        }

        /// <summary>A line typed into the remote console, from a client at the address it listens on.</summary>
        static void RemoteCommand(GamePlayer player, string line)
        {
            // LocalAddr is "host:port", so the address comes first and the port second.
            string[] address = RemoteConsoleBase.instance.LocalAddr.Split(':');
            using (var client = new TcpClient(address[0], int.Parse(address[1])))
            {
                // The console reads whole lines, so the trailing newline is what makes the command
                // run.
                byte[] bytes = Encoding.UTF8.GetBytes(line + "\n");
                client.GetStream().Write(bytes, 0, bytes.Length);
                // The wait runs game frames while the connection is still open, giving the console
                // time to read and run the command before the client is disposed.
                InGameFixture.Run(player, "wait 0.5");
            }
        }

        [Fact]
        public void TheElevatorTakesThePlayerToAGeneratedCaveLevelAndTheReturnTriggerBack()
        {
            InGameFixture fixture;
            GamePlayer player = EnterCave(out fixture);
            // Two scenes: the farm at boot, then the cave.
            Assert.Equal(2, fixture.ScenesLoaded);
            Assert.True(fixture.InCave);
            ExploreManager explore = ExploreManager.instance;
            Assert.True(explore.IsExploring());
            Assert.Equal(1u, explore.CurrentLevel);
            Player local = GameFacade.CurrentLocalPlayer();
            // The spawner the player entered through is the one the level marks as next; the
            // player should stand on it in x and z, to two decimals.
            Spawner entrance = TSingleton<SpawnerManager>.instance.GetSpawner(explore.GetNextExploreSpawnerID());
            Assert.Equal(entrance.Position.x, local.Position.x, 2);
            Assert.Equal(entrance.Position.z, local.Position.z, 2);
            CaveSpawnData config = explore.GetCurLevelConfig();
            List<BoxElement> boxes = UnityEngine.Object.FindObjectsOfType<BoxElement>().ToList();
            // The level's first mineral and first treasure IDs from its config must both appear
            // among the generated box elements.
            Assert.Contains(boxes, b => b.InteractID == config.MineralIDs[0]);
            BoxElement chest = boxes.First(b => b.InteractID == config.TreasureIDs[0]);

            // the chest opened by the free hand throws its treasure to the player
            chest.OnInteract(EInteractType.OnFreeHand, local);
            TreasureDropData treasure = FarmManager.instance.GetTreasureDropData(1);
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<PickupEntity>(),
                p => treasure.ItemIDs.Contains(p.ItemID) && p.AutoGatherer == local);
            InGameFixture.Run(player, "wait 1");
            // Unity's overloaded equality reports a destroyed object as null, so this confirms the
            // opened chest has been removed.
            Assert.True(chest == null);

            // down from the entrance to the return trigger
            InGameFixture.Run(player, "stick 0 -1", "wait 3", "stick 0 0", "wait 5");
            Assert.Equal(3, fixture.ScenesLoaded);
            Assert.False(fixture.InCave);
            Assert.False(explore.IsExploring());
        }

        [Fact]
        public void AMonsterIsHitToDeathAndAnotherKillsThePlayerWhoGoesBackToTheFarm()
        {
            InGameFixture fixture;
            GamePlayer player = EnterCave(out fixture);
            Player local = GameFacade.CurrentLocalPlayer();
            // Tool 1004 is the pickaxe. Clicking slot 1 and then slot 0 moves the selection away
            // and back, so the new tool is the one held.
            RemoteCommand(player, "addtool 1004");
            InGameFixture.Run(player, "click slotInst_1", "click slotInst_0");
            Assert.Equal(1004, local.GetInventory().GetCurrentSelectItemBase().GetDataID());

            RemoteCommand(player, "spawnmonster 60");
            // Only a monster within 3 units counts, which picks out the one just spawned next to
            // the player from any monsters the level generated.
            Animal monster = UnityEngine.Object.FindObjectsOfType<Animal>().Single(a => a.IsMonster && (a.Position - local.Position).magnitude < 3f);
            // a step up to it, within the pickaxe's reach
            InGameFixture.Run(player, "stick 0 1", "wait 0.4", "stick 0 0");
            // Up to ten swings, 0.8 s apart, and the loop stops as soon as Unity reports the
            // monster destroyed.
            for (int i = 0; i < 10 && monster != null; i++)
            {
                InGameFixture.Run(player, "press btnActionB", "release btnActionB", "wait 0.8");
            }
            Assert.True(monster == null);
            // The dead monster leaves item 7010 behind as a pickup.
            Assert.Contains(UnityEngine.Object.FindObjectsOfType<PickupEntity>(), p => p.ItemID == 7010);
            int hp = local.CurHP;
            UISlider hpBar = GamePlayer.FindWidget("hpBarSlider").GetComponent<UISlider>();
            // The HUD bar shows the current HP as a fraction of max HP; for example 80 of 100
            // should read 0.80, to two decimals.
            Assert.Equal((float)hp / local.MaxHP, hpBar.value, 2);

            RemoteCommand(player, "spawnmonster 60");
            // The second monster is left unhurt for three seconds, long enough for it to land
            // hits.
            InGameFixture.Run(player, "wait 3");
            Assert.True(local.CurHP < hp);
            Assert.Equal((float)local.CurHP / local.MaxHP, hpBar.value, 2);
            // Up to forty seconds for the monster to finish the player off.
            for (int i = 0; i < 40 && !local.IsDead; i++)
            {
                InGameFixture.Run(player, "wait 1");
            }
            Assert.True(local.IsDead);
            // After death the game sends the player back, and eight seconds cover the farm scene's
            // load, the third scene counted.
            InGameFixture.Run(player, "wait 8");
            Assert.Equal(3, fixture.ScenesLoaded);
            Assert.False(fixture.InCave);
        }

        /// <summary>
        /// The farm a saved game left: the scene's grid (its ground bytes have water north of z 6)
        /// and the map save that SaveLoadManager loads when LoadMapFromSave is on, holding the
        /// given fish and animals.
        /// </summary>
        GamePlayer StartSavedFarm(message.SL_WildFish[] fishes, message.SL_Animal[] animals, string houses = "")
        {
            // The save is written before the boot, under the same data folder, so SaveLoadManager
            // finds it when the map loads.
            string folder = Path.Combine(m_Data, "Data", "farm");
            Directory.CreateDirectory(folder);
            // NextRoomMapID starts the home's room map IDs at 101, and the houses argument is
            // spliced straight into the JSON array, so an empty string means no buildings.
            File.WriteAllText(Path.Combine(folder, "homeInfo.json"), "{\"NextRoomMapID\": 101, \"houses\": [" + houses + "]}");
            // Every list is filled, empty where the test has nothing to place, so the map carries
            // only the given fish and animals.
            var map = new message.SL_Map
            {
                Animals = animals, Fields = new message.SL_Field[0], Furnitures = new message.SL_Furniture[0],
                Minerals = new message.SL_Mineral[0], Pickups = new message.SL_Pickup[0], Buildings = new message.SL_Building[0],
                StorageBoxes = new message.SL_StorageBox[0], Shops = new message.SL_Shop[0], WildFishes = fishes,
                InteractTriggers = new message.SL_InteractTrigger[0], InteractorInfos = new message.SL_InteractorListInfo[0],
            };
            using (var w = new BinaryWriter(File.Open(Path.Combine(folder, "Farm.s"), FileMode.Create)))
            {
                map.Serialize(w);
            }

            var player = new GamePlayer(m_Data);
            // The fixture is created before Boot, so its scene callback is in place when the farm
            // scene loads.
            var fixture = new InGameFixture
            {
                OnSceneLoaded = f =>
                {
                    var farm = new GameObject("Farm");
                    var grid = new GameObject("Grid");
                    grid.transform.SetParent(farm.transform, false);
                    grid.AddComponent<GrassManager>().GroundConfig = Resources.Load<TextAsset>("Test/FarmGround");
                    MatchGrid cells = grid.AddComponent<MatchGrid>();
                    // Ten cells each side of the centre in x and z, enough to cover the spawn
                    // point and the fish and animal positions the tests use.
                    cells.XHalf = cells.ZHalf = 10;
                },
            };
            player.Boot();
            // Set after Boot and before entering the game, because the map is built from the save
            // only when its config asks for it at load time.
            GameMapsManager.instance.GetConfig("Brawler").LoadMapFromSave = true;
            InGameFixture.Run(player, "click btnSkip", "wait 1", "click BtnEnterGameSG", "wait 5");
            // One scene loaded means the farm came up directly from the save.
            Assert.Equal(1, fixture.ScenesLoaded);
            return player;
        }

        static message.SL_WildFish Fish(Vector3 position)
        {
            // UniqueID 1 matches no other save entry, and the small type keeps it in reach of a
            // short cast.
            return new message.SL_WildFish { UniqueID = 1, FishType = (byte)message.EFishType.Small, CenterPosition = message.ProtoUtil.PackVector3(position) };
        }

        /// <summary>A fish from the save comes to the cast bait, bites, and is pulled into its struggle.</summary>
        GamePlayer HookAFish(out Player local)
        {
            // At z 8 the fish lies in the water that the ground config puts north of z 6, and
            // within reach of a cast from the spawn point.
            GamePlayer player = StartSavedFarm(new[] { Fish(new Vector3(5f, 0f, 8f)) }, new message.SL_Animal[0]);
            local = GameFacade.CurrentLocalPlayer();
            Assert.Single(FishingManager.instance.mWildFishes);
            RemoteCommand(player, "addtool 1006");
            InGameFixture.Run(player, "click slotInst_1", "click slotInst_0");
            // the first cast of a new player shows the fishing tutorial
            InGameFixture.Run(player, "press btnActionB", "release btnActionB", "wait 3");
            // The tutorial opened by the first press is closed by the end of the three-second
            // wait, before the real cast.
            Assert.Null(FarmManager.instance.GetCurrentTutorial());

            // Holding the button for 0.3 s before releasing is what casts the line, as opposed to
            // the tap above.
            InGameFixture.Run(player, "press btnActionB", "wait 0.3", "release btnActionB", "wait 1");
            Assert.Equal(Player.EFishingState.Fishing, local.FishingState);
            // The fish swims to the bait on its own schedule, so the test polls every quarter
            // second, for up to ten seconds.
            for (int i = 0; i < 40 && !local.HasHookedFish(); i++)
            {
                InGameFixture.Run(player, "wait 0.25");
            }
            Assert.True(local.HasHookedFish());
            // Half a second after the bite, one tap strikes, and the fish enters its struggle.
            InGameFixture.Run(player, "wait 0.5", "press btnActionB", "release btnActionB", "wait 0.1");
            Assert.Equal(Player.EFishingState.Struggling, local.FishingState);
            return player;
        }

        [Fact]
        public void AFishFromTheSaveBitesTheCastBaitAndIsReeledInThroughItsStruggle()
        {
            Player local;
            GamePlayer player = HookAFish(out local);
            // Tapping every 0.12 s holds the fish through its struggle; thirty taps at most,
            // ending when the state leaves Struggling.
            for (int i = 0; i < 30 && local.FishingState == Player.EFishingState.Struggling; i++)
            {
                InGameFixture.Run(player, "press btnActionB", "release btnActionB", "wait 0.12");
            }
            Assert.True(local.GetInventory().GetItemCount(5301, false) > 0);
            // A landed fish is taken out of the wild list, so the saved fish's single entry is
            // gone.
            Assert.Empty(FishingManager.instance.mWildFishes);
        }

        [Fact]
        public void AFishNotHeldThroughItsStruggleGetsAway()
        {
            Player local;
            GamePlayer player = HookAFish(out local);
            // Three seconds without a tap is enough for the fish to break free and the state to
            // return to None.
            InGameFixture.Run(player, "wait 3");
            Assert.Equal(Player.EFishingState.None, local.FishingState);
            Assert.Equal(0u, local.GetInventory().GetItemCount(5301, false));
        }

        static message.SL_Animal Animal(ushort id, Vector3 position)
        {
            return new message.SL_Animal
            {
                UniqueID = 4000, Position = message.ProtoUtil.PackVector3(position),
                PropMaxImpression = message.ProtoUtil.PackFloat(90f), PropSize = message.ProtoUtil.PackFloat(1f), NickName = "Daisy",
                // grown (stage 1), ready to be fed
                InteractEntityInfo = new message.SL_InteractEntity { ID = id, StageIndex = 1 },
            };
        }

        /// <summary>Walks with the stick toward a point until within the distance, and keeps walking.</summary>
        static void Toward(GamePlayer player, Entity target, float distance)
        {
            Player local = GameFacade.CurrentLocalPlayer();
            // At most forty steps of 0.2 s, eight seconds in all. The direction is recomputed each
            // step, because both the player and the target can move.
            for (int i = 0; i < 40; i++)
            {
                Vector3 offset = target.Position - local.Position;
                // Only horizontal distance counts, so a height difference cannot keep the loop
                // going.
                offset.y = 0f;
                Vector3 dir = offset.normalized;
                // Formatted with the invariant culture so the numbers always use a dot; for
                // example, a direction of (0.7071, 0, 0.7071) gives "stick 0.707 0.707".
                InGameFixture.Run(player, string.Format(System.Globalization.CultureInfo.InvariantCulture, "stick {0:0.###} {1:0.###}", dir.x, dir.z), "wait 0.2");
                // Returns with the stick still pushed, so callers stop the player themselves, as
                // in the "stick 0 0" lines that follow.
                if (offset.magnitude <= distance) return;
            }
        }

        // the milk pail (tool 6) takes a cow's milk, the shears (tool 21) a sheep's wool, as Animal and
        // ToolEntity say, and the free hand (the use button on an empty slot) a chicken's egg
        [Theory]
        [InlineData(41, 6, 7001, "milk")]
        [InlineData(42, 21, 7004, "wool")]
        [InlineData(40, 0, 7002, "laid")]
        public void AnAnimalFedByAThrownTurnipGivesItsProductToItsTool(ushort animalID, int toolID, int productID, string productStage)
        {
            // The animal is placed at (5, 0, 1), south of the water, so the walk toward it stays
            // on land.
            GamePlayer player = StartSavedFarm(new message.SL_WildFish[0], new[] { Animal(animalID, new Vector3(5f, 0f, 1f)) });
            Player local = GameFacade.CurrentLocalPlayer();
            Animal animal = UnityEngine.Object.FindObjectsOfType<Animal>().Single();
            Assert.Equal("grown", animal.GetInteractEntity().CurrentStage.mStageDefData.name);
            RemoteCommand(player, "additem 5201 3");
            // A tool ID of 0 stands for the free hand, so no tool is added and slot 1 stays empty.
            if (toolID > 0)
            {
                RemoteCommand(player, "addtool " + toolID);
            }
            // Clicking away and back leaves slot 0, the turnips, selected for the throw.
            InGameFixture.Run(player, "click slotInst_1", "click slotInst_0");

            // a turnip thrown while walking up to it
            Toward(player, animal, 2.5f);
            // The turnip is thrown while still walking, and a second of waiting lets the feeding
            // take effect.
            InGameFixture.Run(player, "press btnActionA", "release btnActionA", "wait 0.2", "stick 0 0", "wait 1");
            // A single turnip raises impression to the game's maximum, and the animal's stage
            // moves to its product stage.
            Assert.Equal(GameFacade.GetGameConfig().MaxImpression, animal.Impression);
            Assert.Equal(productStage, animal.GetInteractEntity().CurrentStage.mStageDefData.name);

            // the tool used on it, again if it wandered off the player's aim
            InGameFixture.Run(player, "click slotInst_1");
            // Up to four tries, each walking closer, to within 1.6 units, before the use button.
            for (int i = 0; i < 4 && local.GetInventory().GetItemCount(productID, false) == 0; i++)
            {
                Toward(player, animal, 1.6f);
                InGameFixture.Run(player, "stick 0 0", "press btnActionB", "release btnActionB", "wait 1");
            }
            Assert.Equal(1u, local.GetInventory().GetItemCount(productID, false));
            // Taking the product puts the animal back in its grown stage.
            Assert.Equal("grown", animal.GetInteractEntity().CurrentStage.mStageDefData.name);

            // saved again, the animal keeps its name
            RemoteCommand(player, "sl_save");
            var saved = new message.SL_Map();
            using (var r = new BinaryReader(File.OpenRead(Path.Combine(m_Data, "Data", "farm", "Farm.s"))))
            {
                saved.UnSerialize(r);
            }
            Assert.Equal("Daisy", saved.Animals.Single().NickName);
        }

        [Fact]
        public void AMonsterCaughtWithFoodGoesToTheBarnAndTheNamingScreenNamesIt()
        {
            // the home has a barn (building 2) with room for animals
            GamePlayer player = StartSavedFarm(new message.SL_WildFish[0], new message.SL_Animal[0],
                "{\"BuildingID\": 1, \"BuildingDataID\": 2, \"HouseLevel\": 0, \"FloorList\": []}");
            Player local = GameFacade.CurrentLocalPlayer();
            // With no animals in the save, the spawned monster is the only Animal, so Single finds
            // it.
            RemoteCommand(player, "spawnmonster 60");
            Animal monster = UnityEngine.Object.FindObjectsOfType<Animal>().Single();
            // each miss raises the chance of the next throw, so it is caught within eight
            for (int i = 0; i < 8 && monster != null; i++)
            {
                // Each throw uses up the turnip, so every try adds one more and reselects it.
                RemoteCommand(player, "additem 5201 1");
                InGameFixture.Run(player, "click slotInst_1", "click slotInst_0");
                Toward(player, monster, 2.5f);
                InGameFixture.Run(player, "press btnActionA", "release btnActionA", "wait 0.2", "stick 0 0", "wait 0.5");
            }
            Assert.True(monster == null);
            // The caught monster's ID, 60 here, becomes the last entry of the barn's list.
            Assert.Equal(60, BarnManager.instance.AnimalInventoryIDs.Last());
            Assert.NotNull(GamePlayer.FindWidget("nameInput"));
            // The confirm button stays hidden until a name has been typed.
            Assert.Null(GamePlayer.FindWidget("BtnConfirm"));

            InGameFixture.Run(player, "type nameInput Blobby", "wait 0.1", "click BtnConfirm", "wait 0.5");
            Assert.Null(GamePlayer.FindWidget("nameInput"));
        }

        ExploreManager GenerateCaveLevel()
        {
            // Boots without entering the game, so no scene loads and the level is generated
            // straight from the calls below.
            new GamePlayer(m_Data).Boot();
            ExploreManager explore = ExploreManager.instance;
            explore.Init();
            // Level 1 is set before ExploreForward, which builds that level.
            explore.SetNextLevel(1);
            explore.ExploreForward();
            // as the match does when the cave scene has loaded
            FarmManager.instance.InitOnMapLoaded();
            // One second of engine time lets the spawners place their contents.
            EngineLoop.RunSeconds(1f);
            return explore;
        }

        [Fact]
        public void ACaveLevelSpawnsWithinItsCaveSpawnBounds()
        {
            ExploreManager explore = GenerateCaveLevel();
            CaveSpawnData config = explore.GetCurLevelConfig();
            MatchGrid grid = explore.CurLevelMatchGrid;
            // The grid's x cell count is the rooms' width plus the links between them. For
            // example, CellSize 10, Width 3 and LinkSize 2 give 10×3 + 2×2 = 34 cells.
            Assert.Equal((int)(config.CellSize * config.Width + config.LinkSize * (config.Width - 1)), grid.GetXCellCount());

            ExploreLevelCell[] rooms = UnityEngine.Object.FindObjectsOfType<ExploreLevelCell>();
            // Exactly one room shows its entrance and exactly one shows its exit.
            Assert.Equal(1, rooms.Count(r => r.EntranceTF.gameObject.activeSelf));
            Assert.Equal(1, rooms.Count(r => r.ExitTF.gameObject.activeSelf));
            Assert.NotNull(TSingleton<SpawnerManager>.instance.GetSpawner(explore.GetNextExploreSpawnerID()));

            // The entrance and exit rooms are left out; only the other rooms take minerals and
            // monster spawners.
            int otherRooms = rooms.Length - 2;
            List<BoxElement> boxes = UnityEngine.Object.FindObjectsOfType<BoxElement>().ToList();
            int minerals = boxes.Count(b => b.InteractID == config.MineralIDs[0]);
            // At least one mineral, and no more than each remaining room's maximum; for example, 4
            // such rooms with a maximum of 3 allow up to 12.
            Assert.InRange(minerals, 1, otherRooms * (int)config.MaxMineralCount);
            Assert.Contains(boxes, b => b.InteractID == config.TreasureIDs[0]);

            MonsterSpawner[] spawners = UnityEngine.Object.FindObjectsOfType<MonsterSpawner>();
            Assert.InRange(spawners.Length, 0, otherRooms);
            Animal[] monsters = UnityEngine.Object.FindObjectsOfType<Animal>();
            Assert.All(monsters, m => Assert.True(m.IsMonster));
            // Each spawner puts out between the config's minimum and maximum monster counts; for
            // example, 2 spawners with bounds 1 and 3 allow 2 to 6 monsters.
            Assert.InRange(monsters.Length, spawners.Length * (int)config.MinMonsterCount, spawners.Length * (int)config.MaxMonsterCount);
        }
    
        [Fact]
        public void AFullBarnRefusesAnAnimalAndAFreeSlotIsUsedUp()
        {
            new GamePlayer(m_Data).Boot();
            BarnManager barn = BarnManager.instance;
            var named = new List<ushort>();
            // The event data's first element is the ID of the animal sent to naming, which records
            // which additions went through.
            GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.TOGGLE_NAMEDPET, data => named.Add((ushort)data[0]));

            // the barn manager outlives a boot in this process: start from an empty list
            barn.ClearAnimalInventory();
            // a full barn: no slot left
            barn.NumAvailableBarnSlot = 0;
            // With no slot left, nothing is stored and no naming event is raised.
            barn.AddAnimalToInventory(40, 90f, 1f);
            Assert.Empty(barn.AnimalInventoryIDs);
            Assert.Empty(named);
            // Half a second of frames lets the refusal's message appear on screen.
            EngineLoop.RunSeconds(0.5f);
            Assert.Contains(LocManager.instance.DoLoc("WBARN_EXCEED_MAX_ANIMAL"), GamePlayer.DescribeUI());

            barn.NumAvailableBarnSlot = 1;
            barn.AddAnimalToInventory(40, 90f, 1f);
            barn.AddAnimalToInventory(41, 90f, 1f);
            // The single free slot is used by the first animal, so the second is refused like the
            // first attempt.
            Assert.Equal(new ushort[] { 40 }, barn.AnimalInventoryIDs);
            Assert.Equal(new ushort[] { 40 }, named);
        }
    }
}

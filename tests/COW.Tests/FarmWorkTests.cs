/*
 * Drives the offline farm game through the scripted player and checks each farm job end to end:
 * hoeing, watering, sowing and fertilizing, crop growth over time, harvesting, chopping and
 * mining, and carrying or eating a pickup. Start boots the game with FarmScene as the fixture's
 * scene hook, so the farm grid, tree and rock exist when the scene loads. Console then gives items
 * over TCP, and Face, Slot and Press turn actions into stick and button lines that Run hands to
 * the player. The helpers use m_Player, which Start sets, so Start must come first in every test.
 * Each test gets its own data folder, which Dispose removes.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Player;
using SolneZa;
using UnityEngine;
using Winter;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The farm work jobs, offline, on the in-game fixture with a farm MatchGrid (as the
    /// farm scene holds it) and the scene's tree and rock. Items come from the remote console,
    /// the game's own way to give them (a new offline player starts with none).
    /// </summary>
    [Collection("Player")]
    public class FarmWorkTests : IDisposable
    {
        /// <summary>
        /// A fresh random folder for each test instance, so each test starts a new offline player
        /// with no items.
        /// </summary>
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-farm-" + Path.GetRandomFileName());
        GamePlayer m_Player;
        MatchGrid m_Grid;

        public void Dispose()
        {
            // The folder may be missing or still in use, and that IOException is ignored so
            // cleanup of that kind does not fail the test.
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        /// <summary>The farm scene's grid and ground, with a tree and a rock placed in it.</summary>
        void FarmScene(InGameFixture fixture)
        {
            // Runs as the fixture's OnSceneLoaded hook. m_Grid is kept so tests can compare a
            // pickup's OwnerGrid with it and reach its GrassMgr.
            var farm = new GameObject("Farm");
            m_Grid = farm.AddComponent<MatchGrid>();
            m_Grid.MapType = EMapType.Farm;
            m_Grid.CellSize = 2f;
            m_Grid.XHalf = 6;
            m_Grid.ZHalf = 6;
            farm.AddComponent<GrassManager>();
            // The spawner is at (5, 0, 5), so the tree sits 1.5 south of the hero and the rock 1.5
            // east. That is why the chopping test faces "0 -1" and then "1 0".
            Place("Tree", 3, new Vector3(5f, 0f, 3.5f));
            Place("Rock", 2, new Vector3(6.5f, 0f, 5f));
        }

        /// <summary>
        /// Makes a scene object carrying a BoxElement with the given interact ID, flagged to spawn
        /// with the scene.
        /// </summary>
        static void Place(string name, ushort interactID, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            BoxElement box = go.AddComponent<BoxElement>();
            box.InteractID = interactID;
            box.AutoSceneSpawn = true;
        }

        Player Start()
        {
            InGameFixture fixture;
            // StartOfflineGame asserts that exactly one farm scene loaded before the test's own
            // lines run on it.
            m_Player = InGameFixture.StartOfflineGame(m_Data, out fixture, FarmScene);
            return GameFacade.CurrentLocalPlayer();
        }

        void Run(params string[] lines)
        {
            // Each line must be accepted and must print nothing, or the test fails at that line.
            InGameFixture.Run(m_Player, lines);
        }

        /// <summary>Lines to the remote console, as a developer gives items.</summary>
        void Console(params string[] lines)
        {
            // LocalAddr has the form host:port, and its two parts become the TCP endpoint.
            string[] addr = RemoteConsoleBase.instance.LocalAddr.Split(':');
            using (var client = new TcpClient(addr[0], int.Parse(addr[1])))
            {
                // All lines go out as one UTF-8 block, each ended by a newline, the last one
                // included.
                byte[] text = Encoding.UTF8.GetBytes(string.Join("\n", lines) + "\n");
                client.GetStream().Write(text, 0, text.Length);
                // The wait runs inside the using block, so the game gets half a second of frames
                // to read and apply the commands before the connection closes.
                Run("wait 0.5");
            }
        }

        /// <summary>
        /// Turns on the spot to face along the stick's direction (a small push turns without
        /// walking) and lets go; the focus is then the cell ahead.
        /// </summary>
        void Face(string direction)
        {
            // The direction is two integers, x then z, each scaled by 0.2 so the push only turns
            // the hero. For example, "-1 0" becomes "stick -0.2 0"; the invariant culture keeps
            // the decimal point a dot.
            string[] xy = direction.Split(' ');
            Run(string.Format(CultureInfo.InvariantCulture, "stick {0} {1}", int.Parse(xy[0]) * 0.2f, int.Parse(xy[1]) * 0.2f), "wait 0.3", "stick 0 0", "wait 0.3");
        }

        /// <summary>A short press on an action button (A: pick up and drop, B: use).</summary>
        void Press(string button, float seconds = 1.5f)
        {
            // The wait after release gives the action time to complete before the next assert.
            Run("press " + button, "release " + button, "wait " + seconds.ToString(CultureInfo.InvariantCulture));
        }

        void Slot(int slot)
        {
            // Picks the hotbar slot by clicking its widget, then waits 0.2 s for the hand to
            // change.
            Run("click slotInst_" + slot, "wait 0.2");
        }

        /// <summary>The way to a field ahead: the sickle (slot 0) cuts the grass, the hoe (slot 1) tills.</summary>
        Field HoeAhead(Player local)
        {
            Slot(0);
            Press("btnActionB");
            Slot(1);
            Press("btnActionB");
            // Null when the cell ahead did not become a Field, so callers that use its members
            // fail there.
            return local.FocusedCell.boxElement as Field;
        }

        static int Count(Player local, int itemID)
        {
            return (int)local.GetInventory().GetItemCount(itemID, false);
        }

        [Fact]
        public void HoeingACellAfterCuttingItsGrassMakesAFieldAndSpendsTheToolsSp()
        {
            Player local = Start();
            Console("addtool 1005", "addtool 1001");
            // Slot 0 holds the first tool added (1005) and slot 1 the second (1001). Facing north
            // puts a long-grass cell in focus.
            Face("0 1");
            MatchGrid.Cell cell = local.FocusedCell;
            Assert.Equal(EGrassType.ELong, cell.curGrassType);
            // Hoeing long grass leaves the cell without a box element; the grass must be cut
            // first.
            Slot(1);
            Press("btnActionB");
            Assert.Null(cell.boxElement);
            Slot(0);
            Press("btnActionB");
            Assert.Equal(EGrassType.EShort, cell.curGrassType);
            // SP is read after the cut, so the final assert charges only the successful hoeing,
            // which costs one SP.
            int sp = local.CurSP;
            Slot(1);
            Press("btnActionB");
            Field field = cell.boxElement as Field;
            Assert.NotNull(field);
            Assert.False(field.IsDummy);
            Assert.Equal(EGroundType.EHoedField, cell.groundType);
            Assert.Equal(sp - 1, local.CurSP);
        }

        [Fact]
        public void TheCanFillsAtWaterAndWatersAFieldWhichGrowsFaster()
        {
            Player local = Start();
            Console("addtool 1005", "addtool 1001", "addtool 1002", "additem 5101 5");
            // The farm's pond, as the scene's ground data has it: the cell to the west is water.
            Face("-1 0");
            // Turns the west cell into water with the Init reason, so the can has somewhere to
            // fill.
            m_Grid.GrassMgr.CellSvrGroundChange(local.FocusedCell, EServerGroundType.EWater, EServerGroundChangeReason.Init);
            Face("0 1");
            Field field = HoeAhead(local);
            // The can is the third tool added, in slot 2. It is cast to ToolEntity so its water
            // Size can be read.
            var can = (ToolEntity)local.GetInventory().GetBySlot(2);

            // The first time the can is taken, its tutorial shows a tip; closing it ends the tutorial.
            Slot(2);
            Assert.NotNull(GamePlayer.FindWidget("UIHudNavigation/tutrialInfoGroup/infoLabel"));
            Run("click BtnClose", "wait 1");
            Assert.Null(GamePlayer.FindWidget("UIHudNavigation/tutrialInfoGroup/infoLabel"));
            Assert.False(FarmManager.instance.IsNewTutorial(ETutorialType.Tutorial_HoldWaterCan_));

            // Pouring with an empty can leaves the field dry.
            Press("btnActionB");
            Assert.False(field.IsWatered());
            Face("-1 0");
            // Filling at the water cell brings Size to 10. One pour then spends one, leaving 9,
            // and raises the field's GrowSpeed to 2.
            Press("btnActionB");
            Assert.Equal(10u, can.Size);
            Face("0 1");
            Press("btnActionB");
            Assert.Equal(9u, can.Size);
            Assert.True(field.IsWatered());
            Assert.Equal(2f, field.GrowSpeed);

            // Slot 3 holds the seeds, the first plain item after three tools. At GrowSpeed 2 the
            // seed is a sprout within 11 s, while the unwatered crop in the growth test is still a
            // seed after 14 s.
            Slot(3);
            Press("btnActionB");
            Run("wait 11");
            Assert.Equal("sprout", field.Content.CurrentStage.mStageDefData.name);
        }

        static string Amount(int slot)
        {
            return GamePlayer.FindWidget("itemSlotGroup/slotInst_" + slot + "/amountLabel").GetComponent<UILabel>().text;
        }

        [Fact]
        public void ASeedSownLeavesTheHotbarOnceAndTheCropsFirstStageIsFertilized()
        {
            Player local = Start();
            Console("addtool 1005", "addtool 1001", "additem 5101 5", "additem 5401 3");
            Face("0 1");
            Field field = HoeAhead(local);
            Slot(2);
            // The hotbar label shows the stack size as "x" followed by the count.
            Assert.Equal("x5", Amount(2));
            Press("btnActionB");
            Assert.Equal(4, Count(local, 5101));
            Assert.Equal("x4", Amount(2));
            Assert.Equal("seed", field.Content.CurrentStage.mStageDefData.name);
            // The crop's DataID 1 matches the SpawnID 1 that the config table gives seed 5101.
            Assert.Equal(1, field.Content.DataID);

            // Slot 3 now holds item 5401, added after the seeds. Using it on the field spends one
            // of the three, adds buff 5 and raises GrowSpeed to 3.
            Slot(3);
            Press("btnActionB");
            Assert.Equal(2, Count(local, 5401));
            Assert.NotNull(field.TryGetBuff(5));
            Assert.Equal(3f, field.GrowSpeed);
        }

        static string Stage(Field field)
        {
            // Name of the crop's current stage definition, such as "seed", "sprout" or "ripe".
            return field.Content.CurrentStage.mStageDefData.name;
        }

        [Fact]
        public void TheCropGrowsThroughItsStagesOnItsTimerAndAnEmptyFieldDiesAfterItsLifetime()
        {
            Player local = Start();
            Console("addtool 1005", "addtool 1001", "additem 5101 5");
            Face("-1 0");
            MatchGrid.Cell emptyCell = local.FocusedCell;
            // The west field is hoed first and never sown, so its lifetime started before the
            // north crop's timer.
            Field empty = HoeAhead(local);
            Face("0 1");
            Field field = HoeAhead(local);
            Slot(2);
            Press("btnActionB");
            Assert.Equal("seed", Stage(field));
            // The seed stage lasts between 14 and 20 seconds from sowing: the crop is still a seed
            // at 14 s and a sprout at 20 s.
            Run("wait 14");
            Assert.Equal("seed", Stage(field));
            Run("wait 6");
            Assert.Equal("sprout", Stage(field));
            // Assert.True and Assert.False on a UnityEngine.Object use Unity's bool conversion,
            // which is false once the object is destroyed. The empty field is alive at about 20 s
            // and gone by 30 s, when its cell is back to grass.
            Assert.True(empty);
            Run("wait 10");
            Assert.False(empty);
            Assert.Null(emptyCell.boxElement);
            Assert.Equal(EGroundType.EGrass, emptyCell.groundType);
            Run("wait 11");
            // At about 41 s in all, the crop is ripe and set to yield item 5201.
            Assert.Equal("ripe", Stage(field));
            Assert.Equal(5201, field.Content.HarvestItemID);
        }

        [Fact]
        public void ARipeCropHarvestedByHandOrSickleEntersTheInventoryAndLeavesTheFieldEmpty()
        {
            Player local = Start();
            Console("addtool 1005", "addtool 1001", "additem 5101 5");
            Face("-1 0");
            Field bySickle = HoeAhead(local);
            Slot(2);
            Press("btnActionB");
            Face("0 1");
            Field byHand = HoeAhead(local);
            Slot(2);
            Press("btnActionB");
            // 41 s is the time the growth test needs from sowing to ripe.
            Run("wait 41");
            Assert.Equal("ripe", Stage(byHand));

            // Slot 4 holds nothing, since two tools and the seeds fill slots 0 to 2, so B harvests
            // bare-handed.
            Slot(4);
            Press("btnActionB");
            Assert.Equal(1, Count(local, 5201));
            Assert.Null(byHand.Content);
            // The field outlives the harvest; only its content is cleared.
            Assert.True(byHand);

            Face("-1 0");
            Slot(0);
            // The sickle on the ripe west crop adds a second 5201.
            Press("btnActionB");
            Assert.Equal(2, Count(local, 5201));
            Assert.Null(bySickle.Content);
        }

        static PickupEntity[] Pickups(uint itemID)
        {
            // Searches every PickupEntity in the scene. Callers use Single on the result, so
            // exactly one pickup of the item must exist.
            return UnityEngine.Object.FindObjectsOfType<PickupEntity>().Where(p => p.ItemID == itemID).ToArray();
        }

        /// <summary>Takes the tool in the slot, closing the tip its first taking shows.</summary>
        void TakeTool(int slot)
        {
            Slot(slot);
            // Taking a tool for the first time shows a tutorial tip, which must be present and is
            // closed before any hit.
            Assert.NotNull(GamePlayer.FindWidget("UIHudNavigation/tutrialInfoGroup/infoLabel"));
            Run("click BtnClose", "wait 1");
        }

        /// <summary>Three hits with the tool in the slot: HP 3 falls by one a hit, and at zero the drop lands.</summary>
        void HitThrice(BoxElement box, int toolSlot, uint dropID)
        {
            TakeTool(toolSlot);
            Press("btnActionB");
            // After the first hit HP is 2 of 3. The third hit destroys the box, and a second later
            // its drop must lie on the farm grid.
            Assert.Equal(2, box.Content.CurrentStage.HP);
            Press("btnActionB");
            Press("btnActionB");
            Assert.False(box);
            Run("wait 1");
            Assert.Equal(m_Grid, Pickups(dropID).Single().OwnerGrid);
        }

        [Fact]
        public void ChoppingATreeAndMiningARockLowerTheirHpPerHitAndDropWoodAndOre()
        {
            Player local = Start();
            Console("addtool 1003", "addtool 1004");
            Face("0 -1");
            BoxElement tree = local.FocusedCell.boxElement;
            // The tree is the box south of the spawn point. Tool 1003 is in slot 0 and 1004 in
            // slot 1, following the console order.
            Assert.Equal(EInteractEntityType.ETree, tree.Content.GetInteractEntityType());
            HitThrice(tree, 0, 5501);
            Face("1 0");
            BoxElement rock = local.FocusedCell.boxElement;
            Assert.Equal(EBoxElementType.Mineral, rock.BoxType);
            HitThrice(rock, 1, 5502);
        }

        [Fact]
        public void APickupIsPickedUpDroppedAndThrownAndATurnipIsEatenOnlyWhenNotFull()
        {
            Player local = Start();
            Console("additem 5201 3");
            Face("0 1");
            // With no tool in hand, A drops the selected stack of three into the focused cell as a
            // single pickup.
            Press("btnActionA");
            Assert.Equal(0, Count(local, 5201));
            PickupEntity dropped = Pickups(5201).Single();
            Assert.Equal(3u, dropped.Count);
            Assert.Contains(dropped, local.FocusedCell.DroppedPickup);

            // Pressing A again on the same cell picks the whole stack back up and destroys the
            // pickup.
            Press("btnActionA");
            Assert.Equal(3, Count(local, 5201));
            Assert.False(dropped);

            // While walking, A throws the stack far ahead, where it lands on the farm.
            Run("stick 0 1", "wait 0.5", "press btnActionA", "release btnActionA", "wait 0.3", "stick 0 0", "wait 2");
            Assert.Equal(0, Count(local, 5201));
            PickupEntity thrown = Pickups(5201).Single();
            Assert.Equal(m_Grid, thrown.OwnerGrid);
            // The thrown stack lands more than 3 units north of where the hero stopped.
            Assert.True(thrown.Position.z > local.Position.z + 3f);

            // takedamage -100 heals to full HP and addsp 100 fills SP. At both maxima, pressing B
            // on a turnip eats nothing.
            Console("additem 5201 2", "takedamage -100", "addsp 100");
            Assert.Equal(local.MaxHP, local.CurHP);
            Assert.Equal(local.MaxSP, local.CurSP);
            Press("btnActionB");
            Assert.Equal(2, Count(local, 5201));
            Console("takedamage 10", "addsp -10");
            int hp = local.CurHP, sp = local.CurSP;
            // After losing 10 HP and 10 SP, one turnip is eaten and restores 5 of each.
            Press("btnActionB");
            Assert.Equal(1, Count(local, 5201));
            Assert.Equal(hp + 5, local.CurHP);
            Assert.Equal(sp + 5, local.CurSP);
        }
    }
}

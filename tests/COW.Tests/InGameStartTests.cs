/*
 * Checks the offline game as it starts from the dev helper's button on the fixture's plain scene.
 * The tests cover the HUD widgets and the hero's spawn, walking with the stick while the camera
 * follows, the view-style cycle and its control lock, the side buttons for music, sound and
 * emotions, and hotbar selection with group paging. Each test boots its own GamePlayer on a new
 * temp data folder through Start. It reads state from GameFacade, the fixture's camera rig and the
 * UI description.
 */
using System;
using System.IO;
using System.Linq;
using Player;
using SolneZa;
using UnityEngine;
using Winter;
using Xunit;

namespace COW.Tests
{
    /// <summary>The in-game start's jobs: the offline game from the dev helper's button, on the fixture's scene.</summary>
    [Collection("Player")]
    public class InGameStartTests : IDisposable
    {
        /// <summary>
        /// A random folder for each instance, deleted by Dispose; xUnit creates a new instance for
        /// every test.
        /// </summary>
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-ingame-" + Path.GetRandomFileName());

        public void Dispose()
        {
            // A missing or busy folder is left in place rather than failing the test.
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        GamePlayer Start(out InGameFixture fixture)
        {
            // No scene hook is passed, so the scene holds only the fixture's camera rig, UI root,
            // ground and spawner.
            return InGameFixture.StartOfflineGame(m_Data, out fixture);
        }

        [Fact]
        public void EnterGameSGStartsTheOfflineGameWithTheHudAndTheHeroAtTheSpawner()
        {
            InGameFixture fixture;
            Start(out fixture);
            // DescribeUI lists each widget as its path, its component in brackets and, for labels,
            // the quoted text. Every expected entry must appear in that text.
            string ui = GamePlayer.DescribeUI();
            foreach (string item in new[] { "UIHudInventory/itemSlotGroup/slotInst_4 [UIButton]", "UIHudInventory/moneyLabel [UILabel] \"0\"",
                "UIHudInventory/hpBarSlider [UISlider]", "UIHudInventory/spBarSlider [UISlider]", "UIHudInventory/btnActionB [UIButton]",
                "UIHudSideButtonGroup/rightSideGroup/InventoryBtn [UIButton]", "UIHudJoystick/MainWidget/JoystickBG [UISprite]" })
                Assert.Contains(item, ui);
            Player local = GameFacade.CurrentLocalPlayer();
            // Right after the start, the hero stands exactly on the spawner's position.
            Assert.Equal(InGameFixture.SpawnPoint, local.Position);
            Assert.True(GameFacade.CurrentMatch().IsStartedOrRunning());
        }

        [Fact]
        public void TheStickMovesThePlayerOverTheGroundAndTheCameraFollows()
        {
            InGameFixture fixture;
            GamePlayer player = Start(out fixture);
            Player local = GameFacade.CurrentLocalPlayer();
            Vector3 camera = fixture.CameraRig.transform.position;
            // A full push east for one second, then release. The hero must end more than 0.5 east
            // at the same z to two decimals, and the camera rig must also move more than 0.5 east.
            InGameFixture.Run(player, "stick 1 0", "wait 1", "stick 0 0", "wait 1");
            Assert.True(local.Position.x > InGameFixture.SpawnPoint.x + 0.5f, local.Position.ToString());
            Assert.Equal(InGameFixture.SpawnPoint.z, local.Position.z, 2);
            Assert.True(fixture.CameraRig.transform.position.x > camera.x + 0.5f);
        }
    
        [Fact]
        public void AViewStyleChangeTurnsTheCameraAndTheControlsAreFreeOnceTheGeneralViewIsBack()
        {
            InGameFixture fixture;
            GamePlayer player = Start(out fixture);
            Player local = GameFacade.CurrentLocalPlayer();
            Transform pivot = fixture.CameraRig.transform.Find("CameraPivot");
            // The pivot's pitch shows the current view: 75° in the general view and 89.99° in bird
            // view.
            Assert.Equal(75f, pivot.eulerAngles.x, 1);

            // Bird view hides the HUD: the controls lock and the stick does not move the player.
            InGameFixture.Run(player, "click btnViewStyle", "wait 1.5");
            Assert.Equal(89.99f, pivot.eulerAngles.x, 1);
            Assert.Null(GamePlayer.FindWidget("InventoryBtn"));
            InGameFixture.Run(player, "stick 1 0", "wait 0.5", "stick 0 0");
            Assert.Equal(InGameFixture.SpawnPoint, local.Position);

            // Close-up, then the general view again, whose end enables the HUD and frees the controls.
            InGameFixture.Run(player, "click btnViewStyle", "wait 1.5", "click btnViewStyle", "wait 1.5");
            Assert.Equal(75f, pivot.eulerAngles.x, 1);
            Assert.NotNull(GamePlayer.FindWidget("InventoryBtn"));
            InGameFixture.Run(player, "stick 1 0", "wait 0.5", "stick 0 0");
            // After a half-second push, the hero must be more than 0.2 east of the spawner.
            Assert.True(local.Position.x > InGameFixture.SpawnPoint.x + 0.2f, local.Position.ToString());
        }
    
        [Fact]
        public void TheSideButtonsSwitchMusicAndSoundAndSendAnEmotion()
        {
            InGameFixture fixture;
            GamePlayer player = Start(out fixture);
            // btnSpec opens the group that holds the toggles. Each toggle flips its setting, so
            // music and sound both end up off.
            InGameFixture.Run(player, "click btnSpec", "wait 0.5", "toggle btnMusicToggle", "toggle btnSfxToggle");
            Assert.False(AudioManager.instance.MusicOn);
            Assert.False(AudioManager.instance.SoundEffectOn);

            // Opening the emotion list hides the HUD's inventory button.
            InGameFixture.Run(player, "click btnChattingEmotion");
            Assert.Null(GamePlayer.FindWidget("InventoryBtn"));
            GameObject first = GamePlayer.FindWidget("emotionListGrid").transform.GetChild(0).gameObject;
            string phrase = first.GetComponentInChildren<UILabel>().text;
            // The first emotion's text is the localized UITXT_CHAT_HI, not the raw key.
            Assert.Equal(LocManager.instance.DoLoc("UITXT_CHAT_HI"), phrase);
            Assert.DoesNotContain("UITXT_CHAT_", phrase);
            // The click is simulated on the entry's button. The phrase must then show in the
            // chatting popup under the tip manager.
            UICamera.SimulateClick(first.GetComponentInChildren<UIButton>().gameObject);
            InGameFixture.Run(player, "wait 0.1");
            Assert.Contains("UIHudTipManager/tipGroup/UITipChattingPopupGroup(Clone)/chattingPopup/LabelChattingTxt [TextFxNGUI] \"" + phrase + "\"", GamePlayer.DescribeUI());

            // A second toggle turns the music back on.
            InGameFixture.Run(player, "toggle btnMusicToggle");
            Assert.True(AudioManager.instance.MusicOn);
        }
    
        [Fact]
        public void AHotbarSlotClickSelectsItsToolInHandAndTheNextGroupButtonPages()
        {
            InGameFixture fixture;
            GamePlayer player = Start(out fixture);
            Player local = GameFacade.CurrentLocalPlayer();
            // Items come as the remote console's addtool gives them (a new player has none).
            foreach (uint tool in new uint[] { 1001, 1003 })
                local.GetInventory().AddItem(ItemManager.instance.CreateTool(tool, local, 0, 0));
            InGameFixture.Run(player, "wait 0.1");
            // The first tool added is selected without any click.
            Assert.Equal(1001, local.GetInventory().GetCurrentSelectItemBase().GetDataID());

            InGameFixture.Run(player, "click slotInst_1", "wait 0.1");
            Assert.Equal(1003, local.GetInventory().GetCurrentSelectItemBase().GetDataID());
            // After slot 1 is selected, only the axe's model is active in the tool slot.
            Assert.Equal("Tool_Axe(Clone)", local.ToolSlot.Cast<Transform>().Single(t => t.gameObject.activeSelf).name);

            InGameFixture.Run(player, "click slotInst_0", "wait 0.1");
            Assert.Equal(1001, local.GetInventory().GetCurrentSelectItemBase().GetDataID());
            // The next group is page 2 of 3 and holds nothing, so no item is selected and no tool
            // model is active.
            InGameFixture.Run(player, "click btnNextGroup", "wait 0.1");
            Assert.Equal("2/3", GamePlayer.FindWidget("groupIdxLabel").GetComponent<UILabel>().text);
            Assert.Null(local.GetInventory().GetCurrentSelectItemBase());
            Assert.Equal(0, local.ToolSlot.Cast<Transform>().Count(t => t.gameObject.activeSelf));
            // Two more pages wrap from 3/3 back to 1/3, and tool 1001 is selected again.
            InGameFixture.Run(player, "click btnNextGroup", "click btnNextGroup", "wait 0.1");
            Assert.Equal("1/3", GamePlayer.FindWidget("groupIdxLabel").GetComponent<UILabel>().text);
            Assert.Equal(1001, local.GetInventory().GetCurrentSelectItemBase().GetDataID());
        }
    }
}

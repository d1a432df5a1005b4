using System;
using System.IO;
using System.Linq;
using Player;
using SolneZa;
using UnityEngine;
using Xunit;

namespace COW.Tests
{
    /// <summary>The in-game start issue's jobs: the offline game from the dev helper's button, on the fixture's scene.</summary>
    [Collection("Player")]
    public class InGameStartTests : IDisposable
    {
        readonly string m_Data = Path.Combine(Path.GetTempPath(), "cow-ingame-" + Path.GetRandomFileName());

        public void Dispose()
        {
            try { Directory.Delete(m_Data, true); } catch (IOException) { }
        }

        GamePlayer Start(out InGameFixture fixture)
        {
            return InGameFixture.StartOfflineGame(m_Data, out fixture);
        }

        [Fact]
        public void EnterGameSGStartsTheOfflineGameWithTheHudAndTheHeroAtTheSpawner()
        {
            InGameFixture fixture;
            Start(out fixture);
            string ui = GamePlayer.DescribeUI();
            foreach (string item in new[] { "UIHudInventory/itemSlotGroup/slotInst_4 [UIButton]", "UIHudInventory/moneyLabel [UILabel] \"0\"",
                "UIHudInventory/hpBarSlider [UISlider]", "UIHudInventory/spBarSlider [UISlider]", "UIHudInventory/btnActionB [UIButton]",
                "UIHudSideButtonGroup/InventoryBtn [UIButton]", "UIHudJoystick/MainWidget/JoystickBG [UISprite]" })
                Assert.Contains(item, ui);
            Player local = GameFacade.CurrentLocalPlayer();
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
            InGameFixture.Run(player, "stick 1 0", "wait 1", "stick 0 0", "wait 1");
            Assert.True(local.Position.x > InGameFixture.SpawnPoint.x + 0.5f, local.Position.ToString());
            Assert.Equal(InGameFixture.SpawnPoint.z, local.Position.z, 2);
            Assert.True(fixture.CameraRig.transform.position.x > camera.x + 0.5f);
        }
    }
}

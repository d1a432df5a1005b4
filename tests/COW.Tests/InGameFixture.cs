using System;
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace COW.Tests
{
    /// <summary>
    /// The scene objects that the unwritten farm scene ("Brawler") would hold, made as the scene
    /// loads (before the game's own OnSceneLoaded runs): the follow-camera rig with the main camera,
    /// the match's UI root with its HUD panels and UI camera, the ground and a spawner. A job adds
    /// what else it needs through OnSceneLoaded. The cave scene holds the same rig and UI root; its
    /// ground and spawners come with the level that ExploreManager generates.
    /// </summary>
    public class InGameFixture
    {
        public static readonly Vector3 SpawnPoint = new Vector3(5f, 0f, 5f);

        public GameObject CameraRig;
        public int ScenesLoaded;
        public bool InCave;

        /// <summary>More scene objects of a job, made right after the fixture's own.</summary>
        public Action<InGameFixture> OnSceneLoaded;

        public InGameFixture()
        {
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                InCave = scene.name.IndexOf("cave", StringComparison.OrdinalIgnoreCase) >= 0;
                if (!InCave && scene.name.IndexOf("brawler", StringComparison.OrdinalIgnoreCase) < 0) return;
                ScenesLoaded++;
                Build();
                if (OnSceneLoaded != null) OnSceneLoaded(this);
            };
        }

        void Build()
        {
            CameraRig = new GameObject("FollowCameraRig");
            var pivot = new GameObject("CameraPivot");
            pivot.transform.SetParent(CameraRig.transform, false);
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.SetParent(pivot.transform, false);
            camera.AddComponent<Camera>();
            camera.AddComponent<ScreenEffectPlayer>();
            CameraRig.AddComponent<FollowCamera>();

            var uiRoot = new GameObject("UIRootMatch");
            uiRoot.AddComponent<UIRoot>();
            uiRoot.AddComponent<UIPanel>();
            var uiCamera = new GameObject("UICamera");
            uiCamera.transform.SetParent(uiRoot.transform, false);
            uiCamera.AddComponent<Camera>().cullingMask = ~0;
            uiCamera.AddComponent<UICamera>();
            new GameObject("UIHudPanel").transform.SetParent(uiRoot.transform, false);
            new GameObject("UIHudPanelDynamic").transform.SetParent(uiRoot.transform, false);

            if (InCave) return;
            var groundObject = new GameObject("Ground");
            groundObject.layer = Layers.Scene;
            BoxCollider ground = groundObject.AddComponent<BoxCollider>();
            ground.size = new Vector3(200f, 1f, 200f);
            ground.center = new Vector3(0f, -0.5f, 0f);

            var spawner = new GameObject("Spawner");
            spawner.transform.position = SpawnPoint;
            spawner.AddComponent<Spawner>();
        }

        /// <summary>
        /// Boots the game on a fresh data folder, leaves the login screen for the dev helper and
        /// starts the offline game by its button, with this fixture making the scene.
        /// </summary>
        public static GamePlayer StartOfflineGame(string dataFolder, out InGameFixture fixture, Action<InGameFixture> sceneObjects = null)
        {
            var player = new GamePlayer(dataFolder);
            fixture = new InGameFixture { OnSceneLoaded = sceneObjects };
            player.Boot();
            Run(player, "click btnSkip", "wait 1", "click BtnEnterGameSG", "wait 5");
            Assert.Equal(1, fixture.ScenesLoaded);
            return player;
        }

        public static void Run(GamePlayer player, params string[] lines)
        {
            foreach (string line in lines)
            {
                var output = new StringWriter();
                Assert.True(player.Execute(line, output), line);
                Assert.Equal("", output.ToString());
            }
        }
    }
}

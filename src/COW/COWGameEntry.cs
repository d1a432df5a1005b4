/*
 * Boots the game when this component first loads, then drives it each frame. Awake must run first:
 * it starts logging, picks a window size, sets frame timing and adds the counter, console, engine,
 * lobby and dialog components. It also loads resource config and starts the managers. Start picks
 * a random local user ID, applies the mute setting and enters the lobby. Update and FixedUpdate
 * step the engine that Awake stored, OnGUI draws a debug overlay, and OnApplicationQuit saves,
 * notifies the running game and shuts down the lobby and log.
 */
using System;
using UnityEngine;
using SolneZa;
using TsiU;
using Winter;
using XLua;

namespace COW
{
    [Hotfix(HotfixFlag.Stateless)]
    public class COWGameEntry : MonoBehaviour
    {
        /// <summary>
        /// Static, so one value is shared by every instance; hideGameInfo clears it, OnGUI checks
        /// it, and nothing here sets it back to true.
        /// </summary>
        public static bool SHOW_GAME_INFO = true;

        private GameEngine m_GameEngine;
        /// <summary>
        /// A single 45%-opaque black pixel that OnGUI uses as the overlay's box background.
        /// </summary>
        private Texture2D mBgTexture;

        private GUIStyle m_Style = new GUIStyle();

        private void Awake()
        {
            // Logging starts before every other setup step; OnApplicationQuit flushes and shuts it
            // down last.
            BSLog.Instance.Init();

            m_Style.alignment = TextAnchor.UpperLeft;
            m_Style.normal.textColor = Color.white;
            m_Style.fontSize = 18;

            mBgTexture = new Texture2D(1, 1);
            mBgTexture.SetPixel(0, 0, new Color(0, 0, 0, 0.45f));
            // Apply is needed to upload the SetPixel change, or the texture would keep its initial
            // pixel.
            mBgTexture.Apply();

            Resolution r = Screen.currentResolution;
            // Aspect-ratio choice: 2340x1080 gives 2.17 > 1.8, so 1440x720 (2:1); 1920x1080 gives
            // 1.78, so 1280x720 (16:9); both run windowed.
            if ((float)r.width / r.height > 1.8f)
            {
                Screen.SetResolution(1440, 720, false);
            }
            else
            {
                Screen.SetResolution(1280, 720, false);
            }

            Application.targetFrameRate = 30;
            // 0.033 s is about 1/30 s, so at the 30 fps target FixedUpdate runs roughly once per
            // rendered frame.
            Time.fixedDeltaTime = 0.033f;
            Debugger.EnableLog = true;

            // OnGUI reads the static instance of FPSCounter, PingCounter and NetworkStats each
            // frame.
            gameObject.AddComponent<SolneZa.FPSCounter>();
            gameObject.AddComponent<PingCounter>();
            gameObject.AddComponent<NetworkStats>();
            // The debug console, listening from the start (OnGUI shows its address too).
            gameObject.AddComponent<RemoteConsole>();

            UnityAITookit.Init();

            ResourceManager resMgr = TSingleton<ResourceManager>.instance;
            // The resource config is parsed before the managers below are initialised.
            resMgr.ParseResourceConf(typeof(ResourceIDDef), typeof(COWGameBase.GameType), "Config/Resconf");
            TSingleton<GameMapsManager>.instance.Init();
            TSingleton<ConfigDataManager>.instance.Init();
            
            UIGlobalFacade.SetImpl(new UIGlobalCOWImpl());

            // 加载游戏引擎
            m_GameEngine = gameObject.AddComponent<GameEngine>();
            // Update and FixedUpdate call m_GameEngine without a null check, so it must be
            // assigned here in Awake.
            m_GameEngine.SetLoadingSceneResourceID(ResourceIDDef.SCENE_LOADING);

            // 加载大厅系统
            gameObject.AddComponent<LobbyManager>();
            gameObject.AddComponent<DialogManager>();

            InteractEntityManager.Instance().Init();
            GroundAtlasManager.Instance().Init();
            TSingleton<ExploreManager>.instance.Init();

            ItemManager.Init();
            FarmManager.Init();

            FishingManager.Init();

            TSingleton<EliteItemManager>.instance.Init();
        }

        private void Start()
        {
            // Random.Range with int bounds excludes the max, so the ID lies in 0..2147483646
            // before the cast to ulong.
            GameFacade.LocalPlayerUserID = (ulong)UnityEngine.Random.Range(0, int.MaxValue);

            // One MuteSound flag drives both music and sound effects.
            AudioManager.instance.SetMusicOn(!GameConfig.MuteSound);
            AudioManager.instance.SetSoundEffectOn(!GameConfig.MuteSound);

            LobbyManager.instance.EnterLobby("");
            Debugger.Log("DPI: " + Screen.dpi +
                ", AndroidDPI: " + AndroidDisplayMetricsUtil.DensityDPI + 
                ", XDpi: " + AndroidDisplayMetricsUtil.XDPI + 
                ", YDpi: " + AndroidDisplayMetricsUtil.YDPI);
        }

        // Update is called once per frame
        void Update()
        {
            // The engine frame runs before the connection manager's update, which gets Time.time
            // (seconds since startup).
            m_GameEngine.RunOneFrame();
            ServiceConnectionManager.instance.Update(Time.time);
        }

        void FixedUpdate()
        {
            m_GameEngine.FixedRunOneFrame();
        }

        private void OnApplicationQuit()
        {
            // Prefs are saved before any game or lobby teardown.
            PlayerPrefsUtil.Save();
            // The dispatcher is only asked for when a game exists; event 1u is sent with an empty
            // argument array.
            if(GameFacade.CurrentGame != null && GameFacade.CurrentGameEventDispatcher() != null)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(1u, new object[0]);
            }
            // The quit warning is logged after the lobby shuts down, then flushed before the log
            // shuts down so it is written.
            LobbyManager.instance.ShutDown();
            BSLog.GeneralWarning("Application Quit!");
            BSLog.Instance.Flush();
            BSLog.Instance.Shutdown();
        }

        /// <summary>
        /// Clearing the static flag hides the overlay for every instance.
        /// </summary>
        public void hideGameInfo()
        {
            SHOW_GAME_INFO = false;
        }

        void OnGUI()
        {
            // The overlay is skipped if debug info is off, all UIs are hidden, or hideGameInfo was
            // called.
            if (!GameConfig.ShowDebugInfo || GameConfig.HideAllUIs || !SHOW_GAME_INFO) return;

            // GUI.skin is global, so this background applies to every box drawn with the current
            // skin.
            GUI.skin.box.normal.background = mBgTexture;

            // 68 px tall covers the four 16-px rows drawn at y = 0, 16, 32 and 48.
            GUI.Box(new Rect(0f, 0f, 250f, 68f), GUIContent.none);

            GUI.Label(new Rect(5f, 0f, 60f, 30f)
                , string.Format("{0} FPS ", SolneZa.FPSCounter.instance.GetCurrentFPS()), m_Style);

            if (GameFacade.CurrentGame != null)
            {
                // Ping and packet loss show only for non-Platform games; a ratio of 0.0123 becomes
                // "1.23 %".
                if ((COWGameBase.GameType)GameFacade.CurrentGame.GetGameType() != COWGameBase.GameType.Platform)
                {
                    GUI.Label(new Rect(65f, 0f, 120f, 30f)
                        , string.Format("{0} MS\t{1:N2} %"
                        , PingCounter.instance.CurrentPingValue()
                        , NetworkStats.instance.GetPacketLostRatio() * 100f)
                        , m_Style);

                    // Server time is added only for the Pioneer game type.
                    if ((COWGameBase.GameType)GameFacade.CurrentGame.GetGameType() == COWGameBase.GameType.Pioneer)
                    {
                        GUI.Label(new Rect(185f, 0f, 100f, 30f)
                            , string.Format("{0:N2}", GameFacade.CurrentServerTime()), m_Style);
                    }
                }
            }

            GUI.Label(new Rect(5f, 16f, 300f, 30f)
                , "Remote:" + RemoteConsoleBase.instance.LocalAddr, m_Style);
            string serverAddr = GameConfig.GameServerAddr;
            int serverPort = GameConfig.GameServerPort;
            GUI.Label(new Rect(5f, 32f, 300f, 30f)
                , "Server:" + serverAddr + ":" + serverPort, m_Style);
            GUI.Label(new Rect(5f, 48f, 300f, 30f)
                , "Room:" + GameConfig.GameServerMatchID, m_Style);
        }

		public string GetVersionString()
		{
			// The version comes from the hot-update manager, not from this component.
			return TSingleton<ResHotUpdater>.instance.Version;
		}
    }
}

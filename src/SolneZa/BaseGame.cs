/*
 * Sets up one game's base: an event dispatcher, a game clock, a simulation clock, an optional UI
 * scene, and virtual hooks that subclasses fill in. Awake creates the UI scene from
 * GetUISceneType, then hands the parameter to InitParam and calls OnAwake. SceneLoaded initialises
 * that scene before OnSceneLoaded. Update and FixedUpdate each advance their own clock before
 * their hook runs. Destroy runs OnDestroy before tearing the scene down. The scene field stays
 * null until Awake, so scene-dependent members such as GetPreloadResourceID only see it after that
 * call.
 */
using System;
using System.Collections.Generic;

namespace SolneZa
{
    /// <summary>
    /// One game the GameEngine runs at a time: its event dispatcher, its UI scene (of the type
    /// GetUISceneType names), its frame and simulation clocks, and the hooks the engine calls while
    /// loading it (scene, preload resources, loading processes) and then every frame.
    /// </summary>
    public abstract class BaseGame
    {
        protected EventDispatcher m_GameEventDispatcher = new EventDispatcher();
        protected UIBaseScene m_UIScene;
        protected TimeService m_GameTimer = new TimeService();
        protected TimeService m_SimulationTimer = new TimeService();
        /// <summary>
        /// Set from Awake's argument and false until then.
        /// </summary>
        protected bool m_HadPrevGame = false;

        public EventDispatcher GameEventDispatcher
        {
            get { return m_GameEventDispatcher; }
        }

        public UIBaseScene UIScene
        {
            get { return m_UIScene; }
        }

        public TimeService GameTimer
        {
            get { return m_GameTimer; }
        }

        public TimeService SimulationTimer
        {
            get { return m_SimulationTimer; }
        }

        /// <summary>
        /// True when the game's scene is loaded over the loading scene instead of replacing it.
        /// </summary>
        public virtual bool LoadAdditive
        {
            get { return false; }
        }

        public virtual int GetGameType()
        {
            return 0;
        }

        public virtual Type GetUISceneType()
        {
            return null;
        }

        public virtual ResourceID GetSceneResourceID()
        {
            return ResourceID.INVALID;
        }

        public virtual List<ResourceID> GetPreloadResourceID()
        {
            List<ResourceID> list = new List<ResourceID>();
            // This is null before Awake or when GetUISceneType gives no type. In that case the
            // base list comes back empty.
            if (m_UIScene != null)
            {
                m_UIScene.AppendPreloadResouceIDs(list);
            }
            return list;
        }

        public virtual LoadingProcess[] GetLoadingProcesses()
        {
            return null;
        }

        public virtual void OnLoadingFailed(int exceptionProcessIndex)
        {
        }

        public virtual GamePostLoadedStatus UpdatePostLoadedStatus(float prevSceneUnloadProcess)
        {
            return GamePostLoadedStatus.Finished;
        }

        public void ResetGameTimers()
        {
            m_GameTimer.Reset();
            m_SimulationTimer.Reset();
        }

        protected virtual void InitParam(object param)
        {
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnSceneLoaded()
        {
        }

        protected virtual void OnUpdate()
        {
        }

        protected virtual void OnFixedUpdate()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        #region Called by the GameEngine
        internal void Awake(object param, bool hadPrevGame)
        {
            m_HadPrevGame = hadPrevGame;
            Type uiSceneType = GetUISceneType();
            if (uiSceneType != null)
            {
                // The true argument lets Activator use a non-public parameterless constructor. The
                // `as` cast leaves the field null if the type does not derive from UIBaseScene,
                // and every use of the field in this class checks for null.
                m_UIScene = Activator.CreateInstance(uiSceneType, true) as UIBaseScene;
            }
            // Runs after the scene is created, so InitParam and OnAwake can already reach UIScene.
            InitParam(param);
            OnAwake();
        }

        internal void SceneLoaded()
        {
            if (m_UIScene != null)
            {
                // The scene is initialised first so that OnSceneLoaded sees a ready UI.
                m_UIScene.Init();
            }
            OnSceneLoaded();
        }

        internal void Update(float deltaTime)
        {
            // The clock is ticked first, so OnUpdate reads a time that already includes this
            // frame's delta.
            m_GameTimer.Tick(deltaTime);
            OnUpdate();
        }

        internal void FixedUpdate(float fixedDeltaTime)
        {
            // Same order as Update, so OnFixedUpdate sees the simulation time after this step.
            m_SimulationTimer.Tick(fixedDeltaTime);
            OnFixedUpdate();
        }

        internal void Destroy()
        {
            // The subclass hook runs while the UI scene is still intact; the scene is torn down
            // afterwards.
            OnDestroy();
            if (m_UIScene != null)
            {
                m_UIScene.Destory();
            }
        }
        #endregion
    }
}

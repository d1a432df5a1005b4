/*
 * Switches games through a request-then-apply pattern. LoadAndRun only records the wanted type and
 * parameter. The next RunOneFrame destroys the current game, creates the new one and starts the
 * LoadGame coroutine. That coroutine sets m_Running once every step has passed, and only then do
 * RunOneFrame and FixedRunOneFrame forward updates to the game. A serial number ties each
 * coroutine to the load that started it, so a newer request makes the older coroutine stop at its
 * next check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Runs one BaseGame at a time. LoadAndRun asks for a game; at the next frame the current game is
    /// destroyed and the new one made, then loaded over the following frames (the loading scene, the
    /// game's scene, its preload resources, its loading processes, its UI scene) and run: OnUpdate
    /// from RunOneFrame, OnFixedUpdate from FixedRunOneFrame, UpdatePostLoadedStatus polled each frame
    /// until it reports Finished.
    /// </summary>
    public class GameEngine : MonoBehaviour
    {
        public static GameEngine instance;

        private ResourceID m_LoadingSceneResID = ResourceID.INVALID;
        private BaseGame m_Game;
        private bool m_Running = false;
        private bool m_PostLoaded = false;
        /// <summary>
        /// Each StartLoading raises this number. For example, if A loads with serial 1 and B is
        /// requested before A finishes, the serial becomes 2, and A's coroutine sees 1 != 2 and
        /// quits.
        /// </summary>
        private int m_LoadSerial = 0;

        /// <summary>
        /// A second request before the next RunOneFrame overwrites the pending fields, so only the
        /// last request is loaded.
        /// </summary>
        private bool m_HasPendingGame = false;
        private Type m_PendingGameType;
        private object m_PendingGameParam;

        private void Awake()
        {
            instance = this;
            // Scenes are replaced while games load, so the engine's own object has to outlive them.
            DontDestroyOnLoad(gameObject);
        }

        public void SetLoadingSceneResourceID(ResourceID id)
        {
            m_LoadingSceneResID = id;
        }

        public void LoadAndRun<T>(object param) where T : BaseGame
        {
            LoadAndRun(typeof(T), param);
        }

        public void LoadAndRun(Type gameType, object param)
        {
            // Abstract types and types not derived from BaseGame are refused here, before
            // Activator or the cast in StartLoading could fail.
            if (gameType == null || !gameType.IsSubclassOf(typeof(BaseGame)) || gameType.IsAbstract)
            {
                BSLog.GeneralError("[GameEngine] Not a game type: " + gameType);
                return;
            }
            m_PendingGameType = gameType;
            m_PendingGameParam = param;
            m_HasPendingGame = true;
        }

        public void RunOneFrame()
        {
            // The switch is applied before any game update, so a request made during a game's
            // Update takes effect on the next frame.
            if (m_HasPendingGame)
            {
                m_HasPendingGame = false;
                StartLoading(m_PendingGameType, m_PendingGameParam);
            }

            // m_Running stays false throughout loading, so a half-loaded game gets no updates.
            if (m_Game == null || !m_Running)
            {
                return;
            }

            m_Game.Update(Time.deltaTime);

            // Once the status is Finished, polling stops; StartLoading clears the flag for the
            // next game.
            if (!m_PostLoaded && m_Running &&
                m_Game.UpdatePostLoadedStatus(1f) == GamePostLoadedStatus.Finished)
            {
                m_PostLoaded = true;
            }
        }

        public void FixedRunOneFrame()
        {
            if (m_Game != null && m_Running)
            {
                m_Game.FixedUpdate(Time.fixedDeltaTime);
            }
        }

        private void StartLoading(Type gameType, object param)
        {
            // The previous game is kept so Awake can be told whether another game ran before it.
            BaseGame prevGame = m_Game;
            m_Running = false;
            m_PostLoaded = false;
            m_LoadSerial++;

            if (prevGame != null)
            {
                prevGame.Destroy();
            }

            // Passing true lets Activator use a non-public parameterless constructor.
            m_Game = (BaseGame)Activator.CreateInstance(gameType, true);
            m_Game.Awake(param, prevGame != null);
            StartCoroutine(LoadGame(m_Game, m_LoadSerial));
        }

        private IEnumerator LoadGame(BaseGame game, int serial)
        {
            BSLog.GeneralLog("[GameEngine] Loading " + game.GetType().Name);

            if (m_LoadingSceneResID != ResourceID.INVALID)
            {
                // The loading scene is loaded with false, where the game's own scene passes its
                // LoadAdditive.
                AsyncOperation loadingSceneOp = ResourceManager.instance.StartLoadingSceneAsync(m_LoadingSceneResID, false);
                if (loadingSceneOp != null)
                {
                    yield return loadingSceneOp;
                }
            }
            // Every wait is followed by a serial check, so a superseded load never reaches
            // SceneLoaded.
            if (serial != m_LoadSerial)
            {
                yield break;
            }

            ResourceID sceneID = game.GetSceneResourceID();
            if (sceneID != ResourceID.INVALID)
            {
                AsyncOperation sceneOp = ResourceManager.instance.StartLoadingSceneAsync(sceneID, game.LoadAdditive);
                if (sceneOp != null)
                {
                    yield return sceneOp;
                }
                else
                {
                    BSLog.GeneralError("[GameEngine] Scene not found, id: " + sceneID);
                }
            }
            if (serial != m_LoadSerial)
            {
                yield break;
            }

            List<ResourceID> preloadIDs = game.GetPreloadResourceID();
            if (preloadIDs != null)
            {
                for (int i = 0; i < preloadIDs.Count; i++)
                {
                    // Preload resources are fetched one at a time, each awaited before the next.
                    yield return ResourceManager.instance.GetResourceAsync(preloadIDs[i]);
                    if (serial != m_LoadSerial)
                    {
                        yield break;
                    }
                }
            }

            LoadingProcess[] processes = game.GetLoadingProcesses();
            if (processes != null)
            {
                for (int i = 0; i < processes.Length; i++)
                {
                    // The first UpdateProcess call also starts the process; after that it is
                    // polled once per frame until it stops reporting Running.
                    EProcessStatus status = processes[i].UpdateProcess();
                    while (status == EProcessStatus.Running)
                    {
                        yield return null;
                        if (serial != m_LoadSerial)
                        {
                            // A superseded load still cleans up the process it was running.
                            processes[i].CleanProcess();
                            yield break;
                        }
                        status = processes[i].UpdateProcess();
                    }
                    processes[i].CleanProcess();

                    // A failed process that is not the main one is only logged, and loading
                    // continues with the next. A failed main process calls OnLoadingFailed with
                    // its index and leaves m_Running false.
                    if (status == EProcessStatus.Exception)
                    {
                        BSLog.GeneralError("[GameEngine] Loading process failed: " + processes[i].GetType().Name);
                        if (processes[i].IsMainProcess())
                        {
                            game.OnLoadingFailed(i);
                            yield break;
                        }
                    }
                }
            }

            game.SceneLoaded();
            m_Running = true;
            BSLog.GeneralLog("[GameEngine] Running " + game.GetType().Name);
        }
    }
}

// Stand-in for UnityEngine.SceneManagement: scenes are not written, so loading one gives an empty scene
// (only DontDestroyOnLoad objects stay), its AsyncOperation completing over the next frames.
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string sceneName;

        public string name { get { return sceneName ?? ""; } }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static Scene active = new Scene { sceneName = "Main" };

        public static Scene GetActiveScene() { return active; }

        /// <summary>Raised as a loaded scene becomes active, before the loading operation reports done.</summary>
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;


        /// <summary>
        /// The names of the scenes in the build, as the player lists them. Unity finds a scene by
        /// its name in any case and the loaded scene bears the name of the scene itself.
        /// </summary>
        public static readonly System.Collections.Generic.List<string> buildSceneNames = new System.Collections.Generic.List<string>();

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.onDone = () => Switch(sceneName, mode);
            EngineLoop.Track(op, 3);
            return op;
        }

        static void Switch(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) EngineLoop.ClearScene();
            active = new Scene { sceneName = buildSceneNames.FirstOrDefault(n => string.Equals(n, sceneName, StringComparison.OrdinalIgnoreCase)) ?? sceneName };
            if (sceneLoaded != null) sceneLoaded(active, mode);
        }

        internal static void Reset()
        {
            active = new Scene { sceneName = "Main" };
            sceneLoaded = null;
        }
    }
}

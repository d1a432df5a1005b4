/*
 * Maps numeric resource IDs to asset paths and loads those assets either from Resources or from
 * asset bundles, caching each loaded asset under its lower-cased path. ParseResourceConf fills the
 * ID tables from a JSON config: it assigns sequential IDs, writes them into static fields of a
 * caller-supplied type by reflection, and records preload groups. Init must run before any
 * asset-bundle load, because dependency lookups go through the manifest it loads. On top of
 * loading, it keeps per-ID pools of inactive GameObject instances under a shared root:
 * PoolCreateRes and PoolGetRes fill and drain a pool, and PoolReturnRes (called by
 * ReusableObject.Recycle) refills it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using LitJson;
using System;
using System.IO;
using System.Reflection;
using TsiU;

namespace SolneZa
{

    public class ResourceManager : TSingleton<ResourceManager>
    {
        /// <summary>
        /// Resource ID to its asset path, as given to AddResourceMapping; the path is lower-cased
        /// only when loading.
        /// </summary>
        private Dictionary<ResourceID, string> m_ResourceMapping = new Dictionary<ResourceID, string>();
        // Anoymous Resources
        private Dictionary<string,ResourceID> m_ResourceAnoymousMapping = new Dictionary<string, ResourceID>();
        /// <summary>
        /// Resource ID to its config name; only names that are not empty are stored.
        /// </summary>
        private Dictionary<ResourceID, string> m_NameMapping = new Dictionary<ResourceID, string>();
        /// <summary>
        /// Preload group (an enum value parsed from the config) to the IDs that belong to it.
        /// </summary>
        private Dictionary<System.Enum, ResourceID[] > m_PreloadResource = new Dictionary<System.Enum, ResourceID[]>();
        /// <summary>
        /// Wanted precache instance count per resource ID, kept by RegisterPrecacheObject.
        /// </summary>
        private Dictionary<ResourceID, int> m_PrecacheResource = new Dictionary<ResourceID, int>();
        /// <summary>
        /// Loaded assets keyed by lower-cased path, so paths that differ only in case share one
        /// entry.
        /// </summary>
        private Dictionary<string, UnityEngine.Object> m_LoadedResources = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// Next ID that AddResourceMapping will assign; ParseResData resets it from each group's
        /// "startID".
        /// </summary>
        private ResourceID startID = (ResourceID)0;

        private Transform m_PooledGameObjectRootTF;
        private Transform m_NonPooledGameObjectRootTF;
        private bool m_HasInited = false;
        private bool m_HasParsed = false;

        private AssetBundleManifest m_ABManifest;
        private bool m_UseAssetBundle = false;
        /// <summary>
        /// Asset bundles loaded so far, keyed by lower-cased bundle path; they stay loaded until
        /// UnLoadAB removes them.
        /// </summary>
        private Dictionary<string, AssetBundle> m_ResourceBundle = new Dictionary<string,AssetBundle>();
        /// <summary>
        /// Inactive instances waiting for reuse, one list per ID; PoolGetRes takes from the front
        /// and PoolReturnRes appends to the back.
        /// </summary>
        private Dictionary<ResourceID, LinkedList<UnityEngine.Object>> m_ResPool =
            new Dictionary<ResourceID, LinkedList<UnityEngine.Object>>();

        private Transform PooledGameObjectRootTF
        {
            get
            {
                // Unity's null check is also true for a destroyed object, so the root is rebuilt
                // if it was destroyed, for example by a scene change.
                if (m_PooledGameObjectRootTF == null)
                {
                    GameObject go = new GameObject("_PooledGameObjectRoot");
                    m_PooledGameObjectRootTF = go.transform;
                }
                return m_PooledGameObjectRootTF;
            }
        }

        private Transform NonPooledGameObjectRootTF
        {
            get
            {
                if (m_NonPooledGameObjectRootTF == null)
                {
                    GameObject go = new GameObject("_NonPooledGameObjectRootTF");
                    m_NonPooledGameObjectRootTF = go.transform;
                }
                return m_NonPooledGameObjectRootTF;
            }
        }

        #region Interface
        /// <summary>
        /// Calling it again after it has succeeded does nothing and returns true. In asset-bundle
        /// mode it succeeds only if the manifest bundle loads and contains an AssetBundleManifest;
        /// otherwise it returns false and leaves the flag unset, so a later call can try again.
        /// </summary>
        public bool Init(bool useAssetBundle)
        {
            if (m_HasInited)
            {
                return true;
            }
            m_UseAssetBundle = useAssetBundle;

            m_ResourceBundle.Clear();
            m_LoadedResources.Clear();
            if (m_UseAssetBundle)
            {
                AssetBundle ab = ResHotUpdater.instance.LoadAssetBundle(ResHotUpdater.instance.AssetBundleManifestPath);
                if (ab == null)
                {
                    return false;
                }
                m_ABManifest = ab.LoadAsset(@"AssetBundleManifest") as AssetBundleManifest;
                // Unload(false) frees the manifest bundle but keeps the loaded manifest object
                // usable.
                ab.Unload(false);
                if (m_ABManifest != null) { m_HasInited = true; }
            }
            else
            {
                m_HasInited = true;
            }
            return m_HasInited;
        }

        /// <summary>
        /// Maps the current startID to resPath and then advances it, e.g. startID 100 maps to the
        /// path and becomes 101. If that ID is already mapped, it returns false and startID does
        /// not move.
        /// </summary>
        public bool AddResourceMapping(string resPath, string strName = @"")
        {
            if (m_ResourceMapping.ContainsKey(startID))
            {
                return false;
            }
            m_ResourceMapping.Add(startID, resPath);
            if (!m_NameMapping.ContainsKey(startID) && strName != String.Empty)
            {
                m_NameMapping.Add(startID, strName);
            }
            startID = (ResourceID)((uint)startID + 1);

            return true;
        }

        /// <summary>
        /// Stores the current startID, not a new one, under the name; the following
        /// AddResourceMapping call then uses that same ID for the path. A name that is already
        /// present keeps its first ID.
        /// </summary>
        public bool AddResourceAnoymousMapping(string resName)
        {
            if (!m_ResourceAnoymousMapping.ContainsKey(resName))
            {
                m_ResourceAnoymousMapping.Add(resName, startID);
            }

            return true;
        }

        /// <summary>
        /// Adds one inactive instance to the pool for id, creating the pool list if it does not
        /// exist. The finally block runs after either lookup branch, so resList is always set when
        /// it instantiates.
        /// </summary>
        protected void PoolCreateRes(ResourceID id)
        {
            LinkedList<UnityEngine.Object> resList = null;

            try { resList = m_ResPool[id]; }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                resList = new LinkedList<UnityEngine.Object>();
                m_ResPool[id] = resList;
            }
            finally
            {
                UnityEngine.Object obj = GetResource(id);
                if (obj != null)
                {
                    GameObject go = UnityEngine.Object.Instantiate(obj, PooledGameObjectRootTF) as GameObject;
                    if (go != null)
                    {
                        go.SetActive(false);
                        // The prefab must carry a ReusableObject component; robj is used without a
                        // null check.
                        ReusableObject robj = go.GetComponent<ReusableObject>();
                        robj.ResID = id;
                        robj.Prepare();
                        resList.AddLast(go);
                    }
                }
            }
        }


        /// <summary>
        /// Returns a pooled instance when one is available and creates a new one otherwise. In both
        /// cases the instance is activated and Prepare is called. Returns null if the ID has no
        /// mapping or its asset does not load.
        /// </summary>
        public UnityEngine.Object PoolGetRes(ResourceID id, bool keepOnLoad = false)
        {
            LinkedList<UnityEngine.Object> resList = null;
            UnityEngine.Object obj = null;
            try { resList = m_ResPool[id]; }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                resList = new LinkedList<UnityEngine.Object>();
                m_ResPool[id] = resList;
            }
            finally
            {
                // Skips entries that Unity has destroyed while they sat in the pool, since those
                // compare equal to null.
                while (resList.Count > 0)
                {
                    obj = resList.First.Value;
                    resList.RemoveFirst();
                    if (obj != null)
                    {
                        break;
                    }
                }

                if (obj == null)
                {
                    UnityEngine.Object newobj = GetResource(id);
                    if (newobj != null)
                    {
                        // New instances are also placed under the pooled root, so an instance from
                        // this method looks the same whether or not it came from the list.
                        obj = UnityEngine.Object.Instantiate(newobj, PooledGameObjectRootTF);
                    }
                }
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                go.SetActive(true);
                ReusableObject robj = go.GetComponent<ReusableObject>();
                robj.ResID = id;
                robj.Prepare();
                // DontDestroyOnLoad only applies to root objects, so the instance is first
                // detached from the pooled root.
                if (keepOnLoad)
                {
                    go.transform.SetParent(null);
                    UnityEngine.Object.DontDestroyOnLoad(go);
                }
            }
            return obj;
        }

        /// <summary>
        /// Returns false when no pool list exists for id, that is, when neither PoolCreateRes nor
        /// PoolGetRes has been called for it. In that case the indexer throws, the error is logged,
        /// and ReusableObject.Recycle then destroys the object. Returns true only for GameObjects,
        /// which are deactivated and moved back under the pooled root.
        /// </summary>
        public bool PoolReturnRes(ResourceID id, UnityEngine.Object obj)
        {
            try
            {
                LinkedList<UnityEngine.Object> resList = m_ResPool[id];
                if (!m_ResPool.TryGetValue(id, out resList))
                {
                    return false;
                }
                resList.AddLast(obj);

                GameObject go = obj as GameObject;
                if (go != null)
                {
                    go.SetActive(false);
                    if (go.transform.parent != PooledGameObjectRootTF)
                    {
                        go.transform.parent = PooledGameObjectRootTF;
                    }
                    return true;
                }
            }
            catch (KeyNotFoundException)
            {
                Debug.LogError("Key not found: id: " + id.ToString() + ", object name: " + obj.name);
            }
            return false;
        }

        /// <summary>
        /// Creates an instance that is not pooled. It loads the asset with typeof(T) as the
        /// fallback type hint and by default places the instance under the non-pooled root.
        /// </summary>
        public T CreateResInstance<T>(ResourceID id, Transform parent = null) where T : UnityEngine.Object
        {
            UnityEngine.Object obj = GetResource(id, false, typeof(T));
            if (parent == null)
            {
                parent = NonPooledGameObjectRootTF;
            }

            return (T)UnityEngine.Object.Instantiate(obj, parent);
        }

        /// <summary>
        /// Returns null for an unmapped ID; otherwise it loads by the mapped path.
        /// </summary>
        public UnityEngine.Object GetResource(ResourceID id, bool notUsingABForcefully = false, System.Type InResType = null)
        {
            string path;
            if (m_ResourceMapping.TryGetValue(id, out path))
            {
                return GetResource(path, notUsingABForcefully, InResType);
            }
            return null;
        }


        /// <summary>
        /// The path is lower-cased, and a cached asset that is not destroyed is returned at once.
        /// In asset-bundle mode, every dependency bundle is loaded first; then the bundle named by
        /// the path is loaded and the asset is taken from it by file name without extension, e.g.
        /// "Prefabs/Hero.prefab" becomes bundle "prefabs/hero.prefab" and asset "hero".
        /// allowNotExist only silences the error logs; null is still returned.
        /// </summary>
        public UnityEngine.Object GetResource(string resPath, bool notUsingABForcefully = false, System.Type InResType = null, bool allowNotExist = false)
        {
            resPath = resPath.ToLower();
            if (m_LoadedResources.ContainsKey(resPath) && m_LoadedResources[resPath] != null)
            {
                return m_LoadedResources[resPath];
            }

            if (m_UseAssetBundle && !notUsingABForcefully)
            {
                // Dependency bundles must be loaded before an asset that references them is loaded
                // from its own bundle.
                string[] dependence = m_ABManifest.GetAllDependencies(resPath);
                for (int index = 0; index < dependence.Length; ++index)
                {
                    if (LoadABWithoutLoadingAssets(dependence[index]) == null)
                    {
                        Debugger.LogError("load dependency resource failed: " + dependence[index]);
                        return null;
                    }
                }
                AssetBundle ab = LoadABWithoutLoadingAssets(resPath);
                if (ab == null)
                {
                    if (!allowNotExist) { Debugger.LogError("load resource failed: " + resPath); }
                    return null;
                }
                // A scene bundle holds no loadable assets; scenes go through
                // StartLoadingSceneAsync instead.
                if (!ab.isStreamedSceneAssetBundle)
                {
                    string resName = Path.GetFileNameWithoutExtension(resPath);
                    UnityEngine.Object res = ab.LoadAsset(resName);
                    if (res == null)
                    {
                        if (!allowNotExist) { Debugger.LogError("load resource failed: " + resPath); }
                        return null;
                    }
                    FinishedLoadingResource(resPath);
                    m_LoadedResources[resPath] = res;
                    return res;
                }
                else
                {
                    if (!allowNotExist) { Debugger.LogError("not a valid resource" + resPath); }
                    return null;
                }
            }
            else
            {
                // An untyped load is tried first; the typed load with InResType is tried only when
                // that returns null.
                UnityEngine.Object res = Resources.Load(resPath);
                if (res == null)
                {
                    if (InResType != null)
                    {
                        res = Resources.Load(resPath, InResType);
                    }
                    if (res == null)
                    {
                        if (!allowNotExist) { Debugger.LogError("load resource failed: " + resPath); }
                        return null;
                    }
                }
                m_LoadedResources[resPath] = res;
                return res;
            }
        }


        /// <summary>
        /// Loads a bundle once and reuses it on later calls; a failed load is logged, returns null
        /// and is not cached.
        /// </summary>
        private AssetBundle LoadABWithoutLoadingAssets(string resPath)
        {
            resPath = resPath.ToLower();
            AssetBundle ab;
            if (!m_ResourceBundle.TryGetValue(resPath, out ab))
            {
                ab = ResHotUpdater.instance.LoadAssetBundle(resPath);
                if (ab == null)
                {
                    Debugger.LogError("load resource failed: " + resPath);
                    return null;
                }
                m_ResourceBundle.Add(resPath, ab);
            }
            return ab;
        }

        /// <summary>
        /// isDeep is passed to AssetBundle.Unload, where true also unloads the assets that were
        /// loaded from the bundle. The cache entry is removed even if no bundle was stored under
        /// the path.
        /// </summary>
        private void UnLoadAB(string resPath, bool isDeep = false)
        {
            resPath = resPath.ToLower();
            AssetBundle ab;
            if (m_ResourceBundle.TryGetValue(resPath, out ab))
            {
                ab.Unload(isDeep);
            }
            m_ResourceBundle.Remove(resPath);
        }

        /// <summary>
        /// A coroutine that only fills the asset cache and yields nothing to the caller; once it
        /// ends, GetResource(id) returns the cached asset. It stops at once for an unmapped ID or
        /// an asset that is already cached, and while a load is in progress it yields null once per
        /// frame.
        /// </summary>
        public System.Collections.IEnumerator GetResourceAsync(ResourceID id, bool notUsingABForcefully = false)
        {
            string resPath;
            if (!m_ResourceMapping.TryGetValue(id, out resPath))
            {
                yield break;
            }
            resPath = resPath.ToLower();
            if (m_LoadedResources.ContainsKey(resPath) && m_LoadedResources[resPath] != null)
            {
                yield break;
            }

            if (m_UseAssetBundle && !notUsingABForcefully)
            {
                string[] dependence = m_ABManifest.GetAllDependencies(resPath);
                for (int index = 0; index < dependence.Length; ++index)
                {
                    if (LoadABWithoutLoadingAssets(dependence[index]) == null)
                    {
                        Debugger.LogError("load dependency resource failed: " + dependence[index]);
                        yield break;
                    }
                }

                // This goes through ResHotUpdater directly, so the bundle is not added to
                // m_ResourceBundle.
                AssetBundle ab = ResHotUpdater.instance.LoadAssetBundle(resPath);
                if (ab == null)
                {
                    Debugger.LogError("load resource failed: " + resPath);
                    yield break;
                }
                if (!ab.isStreamedSceneAssetBundle)
                {
                    string resName = Path.GetFileNameWithoutExtension(resPath);
                    AssetBundleRequest op = ab.LoadAssetAsync(resName);
                    while (!op.isDone)
                    {
                        yield return null;
                    }
                    if (op.asset != null)
                    {
                        m_LoadedResources[resPath] = op.asset;
                    }
                }
                else
                {
                    ab.Unload(true);
                    Debugger.LogError("not a valid resource" + resPath);
                    yield break;
                }
            }
            else
            {
                ResourceRequest op = Resources.LoadAsync(resPath);
                while (!op.isDone)
                {
                    yield return null;
                }
                if (op.asset != null)
                {
                    m_LoadedResources[resPath] = op.asset;
                }
            }
        }


        /// <summary>
        /// Returns null when a dependency or the scene bundle fails to load, or when the bundle is
        /// not a scene bundle. In asset-bundle mode the scene name is the file name of the bundle's
        /// first scene path; otherwise the lower-cased path itself is passed to SceneManager as the
        /// scene name.
        /// </summary>
        public AsyncOperation StartLoadingSceneAsync(string scenePath, LoadSceneMode mode = LoadSceneMode.Single, bool notUsingABForcefully = false)
        {
            scenePath = scenePath.ToLower();
            string sceneName = scenePath;
            if (m_UseAssetBundle && !notUsingABForcefully)
            {

                string[] dependence = m_ABManifest.GetAllDependencies(scenePath);
                for (int index = 0; index < dependence.Length; ++index)
                {
                    if (LoadABWithoutLoadingAssets(dependence[index]) == null)
                    {
                        Debugger.LogError("load dependency resource failed: " + dependence[index]);
                        return null;
                    }
                }
                AssetBundle ab = LoadABWithoutLoadingAssets(scenePath);
                if (ab == null)
                {
                    Debugger.LogError("load resource failed: " + scenePath);
                    return null;

                }
                if (ab.isStreamedSceneAssetBundle)
                {
                    string[] scenePaths = ab.GetAllScenePaths();
                    if (scenePaths == null || scenePaths.Length == 0)
                    {
                        return null;
                    }
                    sceneName = Path.GetFileNameWithoutExtension(scenePaths[0]);
                }
                else
                {
                    return null;
                }

                if (ab != null)
                {
                    string[] scenePaths = ab.GetAllScenePaths();
                    sceneName = Path.GetFileNameWithoutExtension(scenePaths[0]);
                }
            }
            BSLog.GeneralLog("start load scene:{0}", sceneName);
            return SceneManager.LoadSceneAsync(sceneName, mode);
        }

        /// <summary>
        /// Looks up the mapped path and turns additive into LoadSceneMode.Additive, or Single when
        /// it is false.
        /// </summary>
        public AsyncOperation StartLoadingSceneAsync(ResourceID id, bool additive)
        {
            string resPath;
            if (!m_ResourceMapping.TryGetValue(id, out resPath))
            {
                return null;
            }
            return StartLoadingSceneAsync(resPath, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }

        public void FinishedLoadingResource(string resPath)
        {
            if (!m_UseAssetBundle)
            {
                return;
            }
        }

        /// <summary>
        /// An unmapped ID returns without doing anything.
        /// </summary>
        public void FinishedLoadingResource(ResourceID id)
        {
            string resPath;
            if (!m_ResourceMapping.TryGetValue(id, out resPath))
            {
                return;
            }
            FinishedLoadingResource(resPath);
        }

        /// <summary>
        /// Starts an asynchronous Resources load of the mapped path, lower-cased, and hands back
        /// the request for the caller to poll.
        /// </summary>
        public ResourceRequest StartLoadingAsync(ResourceID id, bool notUsingABForcefully = false)
        {
            string resPath = GetResoucePath(id);
            resPath = resPath.ToLower();
            return Resources.LoadAsync(resPath);
        }

        /// <summary>
        /// Returns null for a group that the config did not list.
        /// </summary>
        public ResourceID[] GetPreloadResource(System.Enum gametype)
        {
            ResourceID[] assets;
            if (m_PreloadResource.TryGetValue(gametype, out assets))
            {
                return assets;
            }
            return null;
        }

        /// <summary>
        /// Returns the live dictionary, so any change the caller makes also changes this manager's
        /// mapping.
        /// </summary>
        public Dictionary<ResourceID, string> GetResourceMapping()
        {
            return m_ResourceMapping;
        }

        /// <summary>
        /// Only IDs registered with a name that is not empty have an entry; otherwise it returns
        /// String.Empty and logs unless InLogErr is false.
        /// </summary>
        public string GetResourceIDName(ResourceID ResID, bool InLogErr = true)
        {
            string resName;
            if (m_NameMapping.TryGetValue(ResID, out resName))
            {
                return resName;
            }

            if (InLogErr) { Debugger.LogError(@"Failed to find name of Resource  id:" + ResID.ToString()); }
            return String.Empty;
        }

        /// <summary>
        /// Looks first for a static field of resIDDefType with that name. If there is none, it
        /// falls back to the anonymous name table. A field still holding 0 counts as not yet
        /// assigned by the config and gives ResourceID.INVALID, as do a null or unknown name.
        /// </summary>
        public ResourceID GetResourceIDByName(Type resIDDefType, string strResid, bool InLogErr = true)
        {
            if (strResid == null)
            {
                return ResourceID.INVALID;
            }
            ResourceID resResult = 0;
            FieldInfo fileinfo = resIDDefType.GetField(strResid);
            if (null == fileinfo)
            {
                if (m_ResourceAnoymousMapping.TryGetValue(strResid, out resResult))
                {
                    return resResult;
                }
                if (InLogErr) { Debugger.LogError(@"Undefined Resource Name: " + strResid); }
                return ResourceID.INVALID;
            }

            resResult = (ResourceID)fileinfo.GetValue(resIDDefType);
            if (resResult == 0)
            {
                if (InLogErr) { Debugger.LogError(@"Unload Resource Name: " + strResid); }
                return ResourceID.INVALID;
            }
            return resResult;
        }

        /// <summary>
        /// Reads one config group. The group name itself takes the group's startID, then each
        /// member takes the next ID, e.g. startID 1000 maps "res" to 1000 and the first member to
        /// 1001. A member whose static field already holds a nonzero value is logged and skipped
        /// without using an ID.
        /// </summary>
        bool ParseResData(Type resIDDefType, JsonData JObjRoot, string resGroup)
        {
            int startres = (int)JObjRoot[resGroup]["startID"];
            startID = (ResourceID)(uint)startres;
            JsonData JObjRes = JObjRoot[resGroup]["members"];
            if (startres < 0 || JObjRes == null)
            {
                Debugger.LogError(@"Config Root Format ERROR");
                return false;
            }

            AddResourceMapping(resGroup, string.Empty);
            ResourceID resID;
            FieldInfo fileinfo;
            JsonData tagres;
            for (int i = 0; i < JObjRes.Count; i++)
            {
                tagres = JObjRes[i];
                resID = 0;
                string  staticfield = tagres[@"name"].ToString();
                fileinfo = resIDDefType.GetField(staticfield);
                if (fileinfo != null)
                {
                    // For a static field, FieldInfo.GetValue ignores the object argument.
                    resID = (ResourceID)fileinfo.GetValue((object)resIDDefType);
                    if (resID != 0)
                    {
                        Debugger.LogError(@"Already Defined ID Name: " + tagres[@"name"].ToString());
                        continue;
                    }
                }

                string url = (string)tagres[@"url"];
                if (((System.Collections.IDictionary)tagres).Contains(@"modifier"))
                {
                    // An optional "modifier" names a static method on the resIDDefType type that rewrites
                    // the url before it is mapped.
                    MethodInfo medinfo = resIDDefType.GetMethod((string)tagres[@"modifier"]);
                    url = (string)medinfo.Invoke(null, new object[] { url });
                }
                // The field is set to startID before AddResourceMapping advances it, so the field
                // holds the same ID as the path mapping. A member with no matching field is
                // registered as anonymous in the same way.
                if (fileinfo != null)
                {
                    fileinfo.SetValue(resIDDefType, startID);
                }
                else
                {
                    // Anoymous resource 
                    AddResourceAnoymousMapping(staticfield);
                }

                AddResourceMapping(url, staticfield);
            }
            return true;
        }

        /// <summary>
        /// Runs only once: after a full success, later calls return true without parsing again.
        /// Both ID groups are parsed before the preload groups, because preload entries are
        /// resolved through the static fields and anonymous names those groups set. If it fails
        /// partway, m_HasParsed stays false, and the IDs already written into the static fields
        /// stay in place.
        /// </summary>
        public bool ParseResourceConf(Type resIDDefType, Type EnumGame, string jsonPath)
        {
            if (m_HasParsed)
            {
                return true;
            }
            // Sets up localization from the LocGlobal prefab before loading the config, when no
            // language has been chosen yet.
            if (LocManager.instance.CurrentLanguage == LocLang.None)
            {
                GameObject go = (UnityEngine.Resources.Load(@"Localization/LocGlobal") as GameObject);
                LocGlobalComponent globalLocalization = go.GetComponent<LocGlobalComponent>();
                LocManager.instance.Init(globalLocalization, LocLang.None);

            }
            JsonData JObjRoot = LoadJsonResouce(jsonPath);
            if (JObjRoot == null)
            {
                Debugger.LogError(@"Read Config ERROR: " + jsonPath);
                return false;
            }

            if (!ParseResData(resIDDefType, JObjRoot, "res"))
            {
                return false;
            }
            if (!ParseResData(resIDDefType, JObjRoot, "res_buffs"))
            {
                return false;
            }
            ResourceID resID;
            FieldInfo fileinfo;
            JsonData bundles = JObjRoot[@"preloadassets"];
            if (bundles == null)
            {
                Debugger.LogError(@"Preloadassets Format ERROR.");
                return false;
            }
            for (int i = 0; i < bundles.Count; i++)
            {
                JsonData item = bundles[i];
                List<ResourceID> tmplist = new List<ResourceID>();
                // Enum.Parse throws when the group name is not a member of EnumGame.
                Enum bundlename = (Enum)Enum.Parse(EnumGame, (string)item["name"]);
                for (int j = 0; j < item["resource"].Count; j++)
                {
                    JsonData tagres = item["resource"][j];
                    resID = 0;
                    string staticfield = tagres.ToString();
                    fileinfo = resIDDefType.GetField(staticfield);
                    if (fileinfo == null)
                    {
                        // Entries that cannot be resolved are logged and left out, so a preload
                        // group can end up shorter than its config list.
                        if (!m_ResourceAnoymousMapping.TryGetValue(staticfield, out resID))
                        {
                            BSLog.GeneralError("Undefined ResID Name:" + staticfield);
                            continue;
                        }
                    }
                    else
                    {
                        resID = (ResourceID)fileinfo.GetValue((object)resIDDefType);
                        if (resID == 0)
                        {
                            Debugger.LogError(@"Undefined ResID Name: " + staticfield);
                            continue;
                        }
                    }
                    tmplist.Add(resID);
                }

                // Dictionary.Add throws if two preload groups parse to the same enum value.
                m_PreloadResource.Add(bundlename, tmplist.ToArray());
            }
            m_HasParsed = true;
            return true;
        }

        public string GetResoucePath(ResourceID ResID)
        {
            string path;
            if (!m_ResourceMapping.TryGetValue(ResID, out path))
            {
                return null;
            }

            return path;
        }

        /// <summary>
        /// Relies on the loaded asset's ToString giving the JSON text, as a TextAsset does. A
        /// missing resource gives a null reference here.
        /// </summary>
        public JsonData LoadJsonResouce(ResourceID resID)
        {
            string text = GetResource(resID).ToString();
            return JsonMapper.ToObject(text);
        }

        public JsonData LoadJsonResouce(string path)
        {
            string text = GetResource(path).ToString();

            return JsonMapper.ToObject(text);
        }

        /// <summary>
        /// Keeps the larger of the old and new counts, or adds them when byAdd is true, e.g. an old
        /// count of 3 with cnt 5 stores 5, or 8 with byAdd.
        /// </summary>
        public void RegisterPrecacheObject(ResourceID res, int cnt, bool byAdd = false)
        {
            int count = 0;
            m_PrecacheResource.TryGetValue(res, out count);
            cnt = byAdd ? count + cnt : Mathf.Max(cnt, count);
            m_PrecacheResource[res] = cnt;
        }

        /// <summary>
        /// Returns the live dictionary; the manager itself never reads the counts.
        /// </summary>
        public Dictionary<ResourceID, int> GetPrecacheMap()
        {
            return m_PrecacheResource;
        }

        public void ClearPrecacheMap()
        {
            m_PrecacheResource.Clear();
        }

        /// <summary>
        /// Each call adds exactly one pooled instance, whatever count was registered for the ID.
        /// </summary>
        public void Precache(ResourceID res)
        {
            PoolCreateRes(res);
        }

        #endregion
    }
}

// Stand-in for UnityEngine.AssetBundle: the game ships no asset bundles here (its assets load through Resources),
// so opening one finds nothing, as Unity does for a missing bundle file.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public bool isStreamedSceneAssetBundle { get { return false; } }

        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }
        public Object LoadAsset(string name) { return null; }
        public AssetBundleRequest LoadAssetAsync(string name)
        {
            var request = new AssetBundleRequest();
            EngineLoop.Track(request, 1);
            return request;
        }
        public string[] GetAllScenePaths() { return new string[0]; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get { return null; } }
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
    }
}

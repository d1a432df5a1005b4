using System.IO;
using UnityEngine;
using TsiU;

namespace SolneZa
{
    /// <summary>
    /// Holds the client version and opens the asset bundles downloaded into the data folder. The
    /// game runs from Resources (ResourceManager.Init(false)), so no bundle is ever downloaded.
    /// </summary>
    public class ResHotUpdater : TSingleton<ResHotUpdater>
    {
        private const string BundleFolder = "AssetBundles";

        public string Version
        {
            get { return Application.version; }
        }

        /// <summary>
        /// The manifest bundle is named after the bundle folder, as Unity's build writes it.
        /// </summary>
        public string AssetBundleManifestPath
        {
            get { return BundleFolder; }
        }

        /// <summary>
        /// Null when the bundle is not in the data folder.
        /// </summary>
        public AssetBundle LoadAssetBundle(string bundlePath)
        {
            string file = Path.Combine(Path.Combine(Application.persistentDataPath, BundleFolder), bundlePath);
            if (!File.Exists(file))
            {
                return null;
            }
            return AssetBundle.LoadFromFile(file);
        }
    }
}

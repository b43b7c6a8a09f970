// Stand-in for the Unity engine's asset bundle members the game's framework calls: blank bundles built from the Resources folder, holding no scenes and no dependencies.
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public partial class AssetBundle
    {
        /// <summary>Whether an asset of that name ships (a file of that name in the Resources folder).</summary>
        public bool Contains(string name)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Resources.Root, name));
            return Directory.Exists(dir) && Directory.GetFiles(dir, Path.GetFileName(name) + ".*").Any();
        }
        public bool isStreamedSceneAssetBundle { get { return false; } }
    }
    public partial class AssetBundleManifest
    {
        public string[] GetDirectDependencies(string assetBundleName) { return new string[0]; }
    }
}

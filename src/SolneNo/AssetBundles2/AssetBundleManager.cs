using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.AssetBundles2
{
	/// <summary>
	/// Loads asset bundles by name ("name" or "name.variant") and keeps each one loaded until it is
	/// unloaded; the manifest, read with the first bundle, gives their dependencies.
	/// </summary>
	public class AssetBundleManager : Singleton<AssetBundleManager>
	{
		public const string kManifestBundleName = "AssetBundles";

		Dictionary<string, LoadedAssetBundle> _loaded = new Dictionary<string, LoadedAssetBundle>();
		AssetBundleManifest _manifest;

		public AssetBundleManifest AssetBundleManifest
		{
			get
			{
				if (_manifest == null)
				{
					AssetBundle bundle = AssetBundle.LoadFromFile(kManifestBundleName);
					_manifest = bundle == null ? null : bundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");
				}
				return _manifest;
			}
		}

		public static string GetBaseName(string assetBundleName)
		{
			int dot = assetBundleName.LastIndexOf('.');
			return dot < 0 ? assetBundleName : assetBundleName.Substring(0, dot);
		}

		public static string GetVariantName(string assetBundleName)
		{
			int dot = assetBundleName.LastIndexOf('.');
			return dot < 0 ? string.Empty : assetBundleName.Substring(dot + 1);
		}

		public bool IsAssetBundleDownloaded(string assetBundleName)
		{
			return _loaded.ContainsKey(GetBaseName(assetBundleName));
		}

		/// <summary>
		/// The bundle, loaded now if it was not yet, with its dependencies; null and an error
		/// message when it cannot be loaded.
		/// </summary>
		public LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
		{
			error = null;
			string baseName = GetBaseName(assetBundleName);
			LoadedAssetBundle loaded;
			if (_loaded.TryGetValue(baseName, out loaded))
			{
				return loaded;
			}

			AssetBundle bundle = AssetBundle.LoadFromFile(assetBundleName);
			if (bundle == null)
			{
				error = "Fail to load AssetBundle \"" + assetBundleName + "\"";
				return null;
			}
			loaded = new LoadedAssetBundle(bundle, assetBundleName);
			_loaded[baseName] = loaded;

			if (loaded.dependencies != null)
			{
				foreach (string dependency in loaded.dependencies)
				{
					LoadedAssetBundle dep = GetLoadedAssetBundle(dependency, out error);
					if (dep != null)
					{
						dep.SetReference(baseName);
					}
				}
			}
			return loaded;
		}

		public void UnloadAll(bool unloadAllLoadedObjects)
		{
			foreach (LoadedAssetBundle loaded in _loaded.Values)
			{
				loaded.OnUnload(unloadAllLoadedObjects);
			}
			_loaded.Clear();
		}
	}
}

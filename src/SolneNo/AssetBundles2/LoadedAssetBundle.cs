using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SolneNo.AssetBundles2
{
	/// <summary>
	/// Wraps one loaded AssetBundle with its split name, its dependency lists from the manifest and
	/// the names of everything that still references it.
	/// </summary>
	[Serializable]
	public class LoadedAssetBundle
	{
		public string assetBundleBaseName;
		public string assetBundleVariantName;

		public AssetBundle assetBundle;

		public string[] directDependencies;
		public string[] dependencies;
		public List<string> referenceFromList = new List<string>();

		public LoadedAssetBundle(AssetBundle assetBundle, string assetBundleName)
		{
			this.assetBundle = assetBundle;
			this.assetBundleBaseName = AssetBundleManager.GetBaseName(assetBundleName);
			this.assetBundleVariantName = AssetBundleManager.GetVariantName(assetBundleName);

			// The bundle always lists itself as its first reference, so a count of one means
			// nothing else holds it.
			this.referenceFromList = new List<string>();
			this.referenceFromList.Add(this.assetBundleBaseName);

			var manifest = Singleton<AssetBundleManager>.Instance.AssetBundleManifest;

			// Without a manifest both dependency arrays stay null, and IsDownloadedAllDependencies
			// then reports true.
			if (manifest != null)
			{
				directDependencies = manifest.GetDirectDependencies(this.assetBundle.name);
				dependencies = manifest.GetAllDependencies(this.assetBundle.name);
			}
		}

		/// <summary>
		/// True only when every dependency, direct or indirect, reports downloaded; an empty or
		/// null list counts as complete.
		/// </summary>
		public bool IsDownloadedAllDependencies()
		{
			if (dependencies != null)
			{
				for (int i = 0; i < dependencies.Length; ++i)
				{
					string baseDepName = dependencies[i];
					if (!Singleton<AssetBundleManager>.Instance.IsAssetBundleDownloaded(baseDepName))
					{
						return false;
					}
				}
			}

			return true;
		}

		// The Unload(true) method destroys all Objects that are contained in the bundle 
		// as well as the memory of the bundle itself.
		// Sometimes it can be useful to destroy the bundle without destroying
		// loaded Objects because after destroying the bundle you can no longer 
		// load Assets from it.
		// But Objects that have been loaded before are kept intact. 
		// The Unload(false) method is similar to Unload(true) 
		// but destroys just the Asset Bundle but not loaded Objects.

		internal event Action<bool> unload;

		/// <summary>
		/// The Unity bundle is unloaded before listeners are told, so handlers must not load from
		/// it.
		/// </summary>
		internal void OnUnload(bool unloadAllLoadedObjects)
		{
			this.assetBundle.Unload(unloadAllLoadedObjects);

			if (this.unload != null)
			{
				this.unload(unloadAllLoadedObjects);
			}
		}

		/// <summary>
		/// Duplicates are skipped, so repeated calls from one referrer add a single entry.
		/// </summary>
		public void SetReference(string referenceFrom)
		{
			if (!referenceFromList.Contains(referenceFrom))
				referenceFromList.Add(referenceFrom);
		}

		public void RemoveReference(string reference)
		{
			if (referenceFromList.Contains(reference))
				referenceFromList.Remove(reference);
		}

		public UnityEngine.Object LoadAsset(string assetName, System.Type type)
		{
			// Returns null, not an exception, when the bundle is gone or any dependency is
			// missing; callers must check.
			if (this.assetBundle != null && IsDownloadedAllDependencies())
			{
				return this.assetBundle.LoadAsset(assetName, type);
			}
			return null;
		}

		public AssetBundleRequest LoadAssetAsync(string assetName, System.Type type)
		{
			if (this.assetBundle != null && IsDownloadedAllDependencies())
			{
				return this.assetBundle.LoadAssetAsync(assetName, type);
			}

			return null;
		}

		public void LoadScene(string sceneName, LoadSceneMode mode)
		{
			if (this.assetBundle != null)
			{
				// Scenes can only come from a streamed scene bundle; other bundles log an error
				// and load nothing.
				if (this.assetBundle.isStreamedSceneAssetBundle)
				{
					SceneManager.LoadScene(sceneName, mode);
				}
				else
				{
					Debug.LogError("Fail to load Scene \"" + sceneName + "\" this not a Streamed Scene Asset Bundle");
				}
			}
		}

		public AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (this.assetBundle != null)
			{
				if (this.assetBundle.isStreamedSceneAssetBundle)
				{
					return SceneManager.LoadSceneAsync(sceneName, mode);
				}
				else
				{
					Debug.LogError("Fail to load Scene \"" + sceneName + "\" this not a Streamed Scene Asset Bundle");
				}
			}

			return null;
		}


	}//End of class
}//End of namespace

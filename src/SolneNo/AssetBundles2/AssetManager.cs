using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using SimpleJSON;
using SolneNo.AssetBundles2;
using SolneNo.Localization;
using Dorretra.Network;

/// <summary>
/// Loads scenes through the Loading scene and hands out the game's shared assets. A scene change
/// releases what was loaded, shows the Loading scene, loads the listed assets, then the scene;
/// the progress the Loading scene shows moves toward the real progress at most
/// progressPerSecond, so the bar fills smoothly and the scene opens when it is full.
/// </summary>
public class AssetManager : Singleton<AssetManager>, IRequestCallBack
{
	public const string sSceneLoading = "Loading";
	public const string sSceneMain = "Main";
	public const string sSceneFriendMain = "FriendMain";

	/// <summary>
	/// The bundle that holds the shared prefabs and sprites asked for by name.
	/// </summary>
	public const string kCommonBundleName = "common";
	public const string kLoadingTipDataPath = "LoadingTipData";

	public float progressPerSecond = 1f;

	Dictionary<string, UnityEngine.Object> _objects = new Dictionary<string, UnityEngine.Object>();
	Dictionary<string, int> _versions = new Dictionary<string, int>();
	float _realProgress;
	float _shownProgress;
	Coroutine _loading;

	void Awake()
	{
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	void Update()
	{
		if (_shownProgress < _realProgress)
		{
			_shownProgress = Mathf.Min(_realProgress, _shownProgress + progressPerSecond * Time.deltaTime);
		}
	}

	/// <summary>
	/// Keeps the data versions the login reply names (for example global_data).
	/// </summary>
	public void SetupVersion(JSONNode versionNode)
	{
		if (versionNode == null || versionNode.AsObject == null)
		{
			return;
		}
		foreach (string key in versionNode.AsObject.GetKeys())
		{
			_versions[key] = versionNode[key].AsInt;
		}

		// Game data older than the server's, or none yet, is fetched again before the next scene needs it.
		int version;
		if (_versions.TryGetValue("global_data", out version) && (SerializableGlobalData.Instance == null || SerializableGlobalData.Instance.version != version))
		{
			DessertRequest.Instance.CallAPI(DessertURL.LIST_GLOBAL_DATA, new Dictionary<string, string>(), this, false, true, true);
		}
	}

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode)
	{
		if (request.url == DessertURL.LIST_GLOBAL_DATA)
		{
			SerializableGlobalData.UpdateItemData(_versions["global_data"], jsonNode["data"]);
		}
		return RequestCallbackResult.Continue;
	}

	/// <summary>
	/// Fraction (0 to 1) of the current scene load that the Loading scene shows.
	/// </summary>
	public float GetLoadingSceneProgress()
	{
		return _shownProgress;
	}

	public void ReleaseAndLoadScene(string sceneName, List<LoadResourceAssetData> loadList, Action callback = null)
	{
		if (_loading != null)
		{
			StopCoroutine(_loading);
		}
		ReleaseAll();
		_loading = StartCoroutine(LoadSceneThroughLoading(sceneName, loadList ?? new List<LoadResourceAssetData>(), callback));
	}

	IEnumerator LoadSceneThroughLoading(string sceneName, List<LoadResourceAssetData> loadList, Action callback)
	{
		_realProgress = _shownProgress = 0f;
		SceneManager.LoadScene(sSceneLoading);
		yield return null;

		float steps = loadList.Count + 1f;
		for (int i = 0; i < loadList.Count; i++)
		{
			LoadResourceAssetData data = loadList[i];
			UnityEngine.Object asset = LoadFromAssetBundle(data.assetBundleName, data.assetName, data.assetType);
			if (asset != null)
			{
				_objects[data.assetName] = asset;
			}
			_realProgress = (i + 1f) / steps;
			yield return null;
		}

		// The scene loads in the background and opens once the shown progress is full; a held
		// back scene load reports 0.9 when it is ready.
		while (DessertRequest.Instance.queueRequestList.Count > 0)
		{
			yield return null;
		}
		AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
		operation.allowSceneActivation = false;
		while (_shownProgress < 1f)
		{
			_realProgress = (loadList.Count + Mathf.Clamp01(operation.progress / 0.9f)) / steps;
			yield return null;
		}
		operation.allowSceneActivation = true;
		yield return operation;
		yield return null;

		_loading = null;
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// The Loading scene shows this manager's progress, and its tips come from the shipped tip
	/// table when the scene holds none.
	/// </summary>
	void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		if (scene.name != sSceneLoading)
		{
			return;
		}
		LoadingScene loadingScene = FindObjectOfType<LoadingScene>();
		if (loadingScene == null)
		{
			return;
		}
		if (loadingScene.tipData == null || loadingScene.tipData.keysData.Count == 0)
		{
			loadingScene.tipData = Resources.Load<LanguageData>(kLoadingTipDataPath);
		}
		loadingScene.assetManager = this;
	}

	/// <summary>
	/// Forgets the loaded assets and unloads every asset bundle.
	/// </summary>
	public void ReleaseAll()
	{
		_objects.Clear();
		Singleton<AssetBundleManager>.Instance.UnloadAll(false);
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// An asset loaded for the current scene, found by name; any other name is loaded from the
	/// common bundle: a prefab when the game has a script of that name, else a sprite.
	/// </summary>
	public UnityEngine.Object GetObjectByName(string name)
	{
		UnityEngine.Object asset;
		if (_objects.TryGetValue(name, out asset) && asset != null)
		{
			return asset;
		}
		Type script = typeof(AssetManager).Assembly.GetType(name);
		Type type = script != null && typeof(Component).IsAssignableFrom(script) ? typeof(GameObject) : typeof(Sprite);
		asset = LoadFromAssetBundle(kCommonBundleName, name, type);
		if (asset != null)
		{
			_objects[name] = asset;
		}
		return asset;
	}

	public UnityEngine.Object LoadFromAssetBundle(string assetBundleName, string assetName, Type type)
	{
		string error;
		LoadedAssetBundle bundle = Singleton<AssetBundleManager>.Instance.GetLoadedAssetBundle(assetBundleName, out error);
		if (bundle == null)
		{
			Debug.LogError(error);
			return null;
		}
		return bundle.LoadAsset(assetName, type);
	}

	/// <summary>
	/// The texts of the data tables (daily missions, achievements, ...) are kept in the main
	/// localization table under the same keys.
	/// </summary>
	public string LocalizationGet(AssetBundleLangType langType, string key)
	{
		return Localization.Get(key);
	}
}

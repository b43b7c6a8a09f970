/// <summary>
/// One asset to load while the loading scene shows: the bundle, the asset's name and its type.
/// AssetManager.GetObjectByName finds it afterwards by its name.
/// </summary>
public class LoadResourceAssetData
{
	public string assetBundleName;
	public string assetName;
	public System.Type assetType = typeof(UnityEngine.Object);

	public LoadResourceAssetData()
	{
	}

	public LoadResourceAssetData(string assetBundleName, string assetName, System.Type assetType)
	{
		this.assetBundleName = assetBundleName;
		this.assetName = assetName;
		this.assetType = assetType;
	}
}

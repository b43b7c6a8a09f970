using UnityEngine.Purchasing;

namespace Dorretra.Config
{
	/// <summary>
	/// One store product of the IAP config: its id in the stores and its kind.
	/// </summary>
	[System.Serializable]
	public class DorretraIAPConfigItem
	{
		public string productId = string.Empty;
		public ProductType productType = ProductType.Consumable;
	}
}

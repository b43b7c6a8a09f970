/// <summary>
/// A MyCard top-up choice: its name (the amount paid), what it buys and how many.
/// </summary>
public class MyCardProductData
{
	public enum ProductType
	{
		RealCoin,
		Coin
	}

	public string name = string.Empty;
	public ProductType productType = ProductType.RealCoin;
	public int amount;
}

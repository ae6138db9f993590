using System.Globalization;

/// <summary>
/// Store data of a product: texts, currency and price. USDPrice is the stored price; the local
/// price shown to the player is USDPrice times ExchangeRate in CurrencyCode.
/// </summary>
public class ProductInfo
{
	public string URL = string.Empty;
	public string Name = string.Empty;
	public string Description = string.Empty;
	public string CurrencyCode = "USD";
	public float USDPrice = 0f;
	public float ExchangeRate = 1f;

	public float LocalPrice
	{
		get { return this.USDPrice * this.ExchangeRate; }
	}

	public ProductInfo()
	{
	}

	public ProductInfo(float price)
	{
		this.USDPrice = price;
	}

	public virtual string GetFormatPrice()
	{
		return GetFormatPrice(this.USDPrice);
	}

	/// <summary>
	/// A stored price turned into the local currency, two decimals and the currency code. Example:
	/// 0.99 with a rate of 1 and code USD gives "0.99 USD".
	/// </summary>
	public string GetFormatPrice(float price)
	{
		string amount = (price * this.ExchangeRate).ToString("0.00", CultureInfo.InvariantCulture);
		return string.IsNullOrEmpty(this.CurrencyCode) ? amount : amount + " " + this.CurrencyCode;
	}
}

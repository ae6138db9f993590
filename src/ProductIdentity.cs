/// <summary>
/// One entry of the product catalogue: the catalogue ID (the store's own product ID), the SKU the
/// purchasing service knows it by, whether it can be bought again, and the store info once loaded.
/// </summary>
public class ProductIdentity
{
	public string ID { get; private set; }
	public string SKU { get; private set; }
	public bool Consumable { get; private set; }

	private ProductInfo productInfo = null;
	/// <summary>Null until the store has answered with the product's price and texts.</summary>
	public ProductInfo info
	{
		get { return this.productInfo; }
	}

	public ProductIdentity(string id, string sku, bool consumable)
	{
		this.ID = id;
		this.SKU = sku;
		this.Consumable = consumable;
	}

	public void SetInfo(ProductInfo info)
	{
		this.productInfo = info;
	}
}

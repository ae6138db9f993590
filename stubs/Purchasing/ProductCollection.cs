// Stand-in for UnityEngine.Purchasing.ProductCollection (Unity IAP): the store's products, looked up by ID.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ProductCollection
	{
		private readonly List<Product> products;

		internal ProductCollection(List<Product> products)
		{
			this.products = products;
		}

		/// <summary>The product with that ID (or store-specific ID), or null.</summary>
		public Product WithID(string id)
		{
			Product product = products.Find(p => p.definition.id == id);
			return product ?? products.Find(p => p.definition.storeSpecificId == id);
		}
	}
}

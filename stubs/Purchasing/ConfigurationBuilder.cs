// Stand-in for UnityEngine.Purchasing.ConfigurationBuilder (Unity IAP): collects the product catalogue and store modules.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class ConfigurationBuilder
	{
		internal readonly List<IPurchasingModule> modules = new List<IPurchasingModule>();
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

		private ConfigurationBuilder()
		{
		}

		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
		{
			ConfigurationBuilder builder = new ConfigurationBuilder();
			builder.modules.Add(first);
			builder.modules.AddRange(rest);
			return builder;
		}

		/// <summary>Adds a product; its store-specific ID is the one given for Google Play, or the id itself.</summary>
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			string storeId = storeIDs != null ? storeIDs.ForStore(GooglePlay.Name) : null;
			products.RemoveAll(p => p.id == id);
			products.Add(new ProductDefinition(id, storeId ?? id, type));
			return this;
		}

		/// <summary>The configuration interface T offered by one of the modules.</summary>
		public T Configure<T>() where T : IStoreConfiguration
		{
			foreach (IPurchasingModule module in modules)
			{
				if (module is T)
					return (T)module;
			}
			throw new ArgumentException("No purchasing module offers " + typeof(T).Name);
		}
	}
}

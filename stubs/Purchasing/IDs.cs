// Stand-in for UnityEngine.Purchasing.IDs (Unity IAP): a product's IDs per store.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	public class IDs
	{
		private readonly Dictionary<string, string> idsByStore = new Dictionary<string, string>();

		public void Add(string id, params string[] stores)
		{
			foreach (string store in stores)
				idsByStore[store] = id;
		}

		internal string ForStore(string store)
		{
			string id;
			return idsByStore.TryGetValue(store, out id) ? id : null;
		}
	}
}

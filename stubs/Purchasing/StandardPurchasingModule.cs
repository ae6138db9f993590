// Stand-in for UnityEngine.Purchasing.StandardPurchasingModule (Unity IAP): the store module; keeps the Google Play settings.
namespace UnityEngine.Purchasing
{
	public class StandardPurchasingModule : IPurchasingModule, IGooglePlayConfiguration
	{
		private static StandardPurchasingModule instance;

		public string googlePlayPublicKey { get; private set; }

		public static StandardPurchasingModule Instance()
		{
			if (instance == null)
				instance = new StandardPurchasingModule();
			return instance;
		}

		public void SetPublicKey(string key)
		{
			googlePlayPublicKey = key;
		}
	}
}

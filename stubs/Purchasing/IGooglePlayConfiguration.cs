// Stand-in for UnityEngine.Purchasing.IGooglePlayConfiguration (Unity IAP): Google Play store settings.
namespace UnityEngine.Purchasing
{
	public interface IGooglePlayConfiguration : IStoreConfiguration
	{
		void SetPublicKey(string key);
	}
}

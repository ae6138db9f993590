// Stand-in for UnityEngine.Purchasing.UnityPurchasing (Unity IAP): starts the (stand-in) store for a listener.
namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		/// <summary>Opens the stand-in store; the listener hears OnInitialized (or OnInitializeFailed) on a later frame.</summary>
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			StandInStore.Open(listener, builder);
		}
	}
}

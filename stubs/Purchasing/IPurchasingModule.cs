// Stand-in for UnityEngine.Purchasing.IPurchasingModule (Unity IAP): a store module given to ConfigurationBuilder.
namespace UnityEngine.Purchasing
{
	public interface IPurchasingModule
	{
	}
}

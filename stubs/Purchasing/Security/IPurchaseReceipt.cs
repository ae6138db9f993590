// Stand-in for UnityEngine.Purchasing.Security.IPurchaseReceipt (Unity IAP): one product entry of a validated receipt.
namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
	}
}

// Stand-in for UnityEngine.Purchasing.IStoreConfiguration (Unity IAP): base of store configuration interfaces.
namespace UnityEngine.Purchasing
{
	public interface IStoreConfiguration
	{
	}
}

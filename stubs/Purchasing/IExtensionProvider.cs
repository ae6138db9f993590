// Stand-in for UnityEngine.Purchasing.IExtensionProvider (Unity IAP): store extensions (none are used).
namespace UnityEngine.Purchasing
{
	public interface IExtensionProvider
	{
	}
}

// Stand-in for UnityEngine.Purchasing.GooglePlay (Unity IAP): the Google Play store name.
namespace UnityEngine.Purchasing
{
	public class GooglePlay
	{
		public const string Name = "GooglePlay";
	}
}

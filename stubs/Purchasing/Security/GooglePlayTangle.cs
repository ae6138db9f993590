// Stand-in for UnityEngine.Purchasing.Security.GooglePlayTangle (Unity IAP, generated): no Google Play public key here.
namespace UnityEngine.Purchasing.Security
{
	public class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}
}

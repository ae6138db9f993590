// Stand-in for UnityEngine.Purchasing.Security.AppleTangle (Unity IAP, generated): no Apple root certificate here.
namespace UnityEngine.Purchasing.Security
{
	public class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}
}

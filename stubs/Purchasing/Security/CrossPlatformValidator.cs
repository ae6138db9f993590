// Stand-in for UnityEngine.Purchasing.Security.CrossPlatformValidator (Unity IAP): refuses every receipt.
namespace UnityEngine.Purchasing.Security
{
	public class CrossPlatformValidator
	{
		private readonly byte[] googlePublicKey;
		private readonly byte[] appleRootCert;
		private readonly string appBundleId;

		public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
		{
			this.googlePublicKey = googlePublicKey;
			this.appleRootCert = appleRootCert;
			this.appBundleId = appBundleId;
		}

		/// <summary>No receipt can be verified without the stores' keys, so every one is refused.</summary>
		public IPurchaseReceipt[] Validate(string unityIAPReceipt)
		{
			if (string.IsNullOrEmpty(unityIAPReceipt))
				throw new IAPSecurityException("Empty receipt");
			throw new IAPSecurityException("Receipt signature cannot be verified for " + appBundleId
				+ " (Google key " + googlePublicKey.Length + " bytes, Apple certificate " + appleRootCert.Length + " bytes)");
		}
	}
}

// Stand-in for UnityEngine.Purchasing.Security.IAPSecurityException (Unity IAP): a refused receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
	public class IAPSecurityException : Exception
	{
		public IAPSecurityException()
		{
		}

		public IAPSecurityException(string message) : base(message)
		{
		}
	}
}

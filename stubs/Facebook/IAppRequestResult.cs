// Stand-in for Facebook.Unity.IAppRequestResult (Facebook SDK): the result of an app request (its ID and recipients).
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IAppRequestResult : IResult
	{
		string RequestID { get; }
		IEnumerable<string> To { get; }
	}
}

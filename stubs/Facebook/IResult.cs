// Stand-in for Facebook.Unity.IResult (Facebook SDK): a call's error, raw JSON text and parsed dictionary.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
	}
}

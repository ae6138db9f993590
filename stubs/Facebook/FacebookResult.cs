// Stand-in for the Facebook SDK's result classes (GraphResult, LoginResult, AppRequestResult …): one answer,
// kept as raw JSON text and parsed into ResultDictionary, or an error.
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
	internal class FacebookResult : IGraphResult, ILoginResult, IShareResult, IAppInviteResult, IAppRequestResult
	{
		public string Error { get; private set; }
		public string RawResult { get; private set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }

		public FacebookResult(object response)
		{
			RawResult = Json.Serialize(response);
			ResultDictionary = Json.Deserialize(RawResult) as Dictionary<string, object> ?? new Dictionary<string, object>();
		}

		public static FacebookResult Failed(string error)
		{
			FacebookResult result = new FacebookResult(new Dictionary<string, object> { { "error", error } });
			result.Error = error;
			return result;
		}

		public string RequestID
		{
			get
			{
				object id;
				return ResultDictionary.TryGetValue("request", out id) ? id as string : null;
			}
		}

		/// <summary>The recipients, given in the answer as a comma separated "to" string.</summary>
		public IEnumerable<string> To
		{
			get
			{
				object to;
				if (!ResultDictionary.TryGetValue("to", out to) || !(to is string))
					return null;
				return ((string)to).Split(',');
			}
		}
	}
}

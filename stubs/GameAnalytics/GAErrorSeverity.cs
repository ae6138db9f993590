// Stand-in for GameAnalyticsSDK.GAErrorSeverity (GameAnalytics SDK).
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Undefined,
		Debug,
		Info,
		Warning,
		Error,
		Critical
	}
}

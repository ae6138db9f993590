// Stand-in for GameAnalyticsSDK.GameAnalytics (GameAnalytics SDK): the analytics object (Plugins/GameAnalytics
// prefab); every event is written to the log as "GameAnalytics: …" instead of being sent.
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
	public class GameAnalytics : MonoBehaviour
	{
		private void Awake()
		{
			// Like the SDK's object, it lives for the whole run.
			DontDestroyOnLoad(gameObject);
			Debug.Log("GameAnalytics: session started");
		}

		public static void NewDesignEvent(string eventName)
		{
			Debug.Log("GameAnalytics: design " + eventName);
		}

		public static void NewDesignEvent(string eventName, float eventValue)
		{
			Debug.Log("GameAnalytics: design " + eventName + " = " + eventValue.ToString(CultureInfo.InvariantCulture));
		}

		public static void NewErrorEvent(GAErrorSeverity severity, string message)
		{
			Debug.Log("GameAnalytics: error " + severity + " " + message);
		}

		public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId,
			string cartType, string receipt, string signature)
		{
			Debug.Log("GameAnalytics: business " + itemType + ":" + itemId + " " + amount + " " + currency + " (cart " + cartType
				+ (string.IsNullOrEmpty(receipt) ? ", no receipt" : ", with receipt") + ")");
		}
	}
}

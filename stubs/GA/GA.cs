// Stand-in for GameAnalytics: events are logged, the keys kept.
using UnityEngine;

/// <summary>
/// GameAnalytics sends events to its servers; this stub only writes them to the log.
/// </summary>
public static class GA
{
	public static class API
	{
		public static class Design
		{
			public static void NewEvent(string eventName)
			{
				Debug.Log("GA design event: " + eventName);
			}

			public static void NewEvent(string eventName, float x, float y, float z)
			{
				Debug.Log("GA design event: " + eventName + " at (" + x + ", " + y + ", " + z + ")");
			}
		}

		public static class Business
		{
			public static void NewEvent(string eventName, string currency, int amount)
			{
				Debug.Log("GA business event: " + eventName + " " + amount + " " + currency);
			}
		}
	}

	public static class SettingsGA
	{
		public static string GameKey;
		public static string SecretKey;
	}
}

// Stand-in for the Upsight ads SDK: the token is kept, requests are logged.
using UnityEngine;

public static class Upsight
{
	public static string appToken;

	public static void init(string appToken, string appSecret, object extra)
	{
		Upsight.appToken = appToken;
		Debug.Log("Upsight init: " + appToken);
	}

	public static void requestAppOpen()
	{
		Debug.Log("Upsight: app open");
	}

	public static void sendContentRequest(string placement, bool showOverlay, bool animate, object extra)
	{
		Debug.Log("Upsight content request: " + placement);
	}
}

// Stand-in for the Twitter Android plugin's TwitterAndroid API: never logged in, so login and posts fail.
using UnityEngine;

public static class TwitterAndroid
{
	public static void init(string consumerKey, string consumerSecret)
	{
		Debug.Log("TwitterAndroid.init (stand-in: no Twitter service)");
	}

	public static bool isLoggedIn()
	{
		return false;
	}

	public static void logout()
	{
		Debug.Log("TwitterAndroid.logout");
	}

	public static void showLoginDialog()
	{
		Debug.Log("TwitterAndroid.showLoginDialog: no login in the stand-in");
		PluginEvents.Later(() => TwitterAndroidManager.RaiseLoginDidFail("no login in the stand-in"));
	}

	public static void postUpdate(string update)
	{
		Debug.Log("TwitterAndroid.postUpdate: not logged in");
		PluginEvents.Later(() => TwitterAndroidManager.RaiseRequestFailed("not logged in"));
	}
}

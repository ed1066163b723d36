// Stand-in for the Facebook Android plugin's FacebookAndroid API: there is never a session, so login and dialogs fail.
using System.Collections.Generic;
using UnityEngine;

public static class FacebookAndroid
{
	public static void init()
	{
		Debug.Log("FacebookAndroid.init (stand-in: no Facebook service)");
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static void login()
	{
		Debug.Log("FacebookAndroid.login: no session in the stand-in");
		PluginEvents.Later(() => FacebookManager.RaiseLoginFailed("no session in the stand-in"));
	}

	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		Debug.Log("FacebookAndroid.showDialog " + dialogType + ": no session in the stand-in");
		PluginEvents.Later(() => FacebookManager.RaiseDialogFailed("no session in the stand-in"));
	}
}

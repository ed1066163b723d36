// Stand-in for the Twitter Android plugin's TwitterAndroidManager events; only the failures are ever raised.
#pragma warning disable 0067
using System;

public static class TwitterAndroidManager
{
	public static event Action<string> loginDidSucceedEvent;
	public static event Action<string> loginDidFailEvent;
	public static event Action<object> requestSucceededEvent;
	public static event Action<string> requestFailedEvent;

	internal static void RaiseLoginDidFail(string error)
	{
		if (loginDidFailEvent != null)
			loginDidFailEvent(error);
	}

	internal static void RaiseRequestFailed(string error)
	{
		if (requestFailedEvent != null)
			requestFailedEvent(error);
	}
}

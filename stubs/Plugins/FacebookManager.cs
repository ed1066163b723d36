// Stand-in for the Facebook Android plugin's FacebookManager events; only the failures are ever raised.
#pragma warning disable 0067
using System;

public static class FacebookManager
{
	public static event Action<string> loginFailedEvent;
	public static event Action sessionOpenedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<string> dialogFailedEvent;
	public static event Action dialogDidNotCompleteEvent;

	internal static void RaiseLoginFailed(string error)
	{
		if (loginFailedEvent != null)
			loginFailedEvent(error);
	}

	internal static void RaiseDialogFailed(string error)
	{
		if (dialogFailedEvent != null)
			dialogFailedEvent(error);
	}
}

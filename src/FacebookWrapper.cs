/*
 * Posts a message and image to Facebook through the Android plugin and reports the outcome to one
 * static callback taking a success flag and an error text. SetCallback stores that callback and
 * initializes the plugin once. PostSomething keeps the message and image name in static fields. If
 * a session is open it shows the feed dialog at once; otherwise it logs in first and shows the
 * dialog when the session opens. Dialog outcomes arrive as manager events and are turned into
 * callback calls.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookWrapper 
{

	private static System.Action<bool, string> callback;
	private static string message;
	private static string imageName;
	
	private static bool fbInitialized = false;
	
	public static void SetCallback(System.Action<bool, string> callerCallback)
	{
		callback = callerCallback;
		if(!fbInitialized)
		{
			FacebookAndroid.init();
			fbInitialized = true;
		}
	}
	
	public static void PostSomething(string messageToPost, string imageNameToUse)
	{
		message = messageToPost;
		imageName = imageNameToUse;			
		
		if(FacebookAndroid.isSessionValid())
		{
			ShowFacebookPostUI();
		}
		else
		{
			// Removing before adding keeps each handler subscribed only once, however many posts
			// are attempted, so one event raises one callback.
			FacebookManager.loginFailedEvent -= HandleFacebookManagerloginFailedEvent;	
			FacebookManager.loginFailedEvent += HandleFacebookManagerloginFailedEvent;
			
			FacebookManager.sessionOpenedEvent -= ShowFacebookPostUI;	
			FacebookManager.sessionOpenedEvent += ShowFacebookPostUI;		
			
			FacebookAndroid.login();
		}
	}

	static void HandleFacebookManagerloginFailedEvent (string errorMessage)
	{
		callback(false, errorMessage);
	}
	
	private static void ShowFacebookPostUI()
	{
		FacebookManager.dialogCompletedWithUrlEvent -= FacebookPostSucceeded;
		FacebookManager.dialogCompletedWithUrlEvent += FacebookPostSucceeded;
		FacebookManager.dialogFailedEvent -= FacebookPostFailed;
		FacebookManager.dialogFailedEvent += FacebookPostFailed;
		FacebookManager.dialogDidNotCompleteEvent -= dialogDidNotCompleteEvent;
		FacebookManager.dialogDidNotCompleteEvent += dialogDidNotCompleteEvent;
		
		// The picture URL is plain concatenation, so the PublicAssetRoot value has to supply any
		// separating slash before the image name.
		var parameters = new Dictionary<string, string>() {
			{ "link", Settings.GetVal<string>("FacebookPageUrl") },
			{ "name", message },
			{ "picture", Settings.GetVal <string>("PublicAssetRoot") + imageName},
		};
	
		FacebookAndroid.showDialog("stream.publish", parameters);
	}

	static void dialogDidNotCompleteEvent ()
	{
		callback(false, "dialogDidNotCompleteEvent");
	}

	static void FacebookPostFailed (string error)
	{		
		callback(false, "FacebookPostFailed");
	}

	static void FacebookPostSucceeded(string msg)
	{
		Debug.Log("RESULT: " + msg);
		// A completed dialog counts as a success only when its URL carries a post_id parameter;
		// any other completion URL is reported as a failure.
		if (msg.Contains("post_id=")) 
			callback(true, string.Empty);
		else
			callback(false, "post failed");
	}
}

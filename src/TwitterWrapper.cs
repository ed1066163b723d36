/*
 * Posts a tweet through the Android Twitter plugin and reports success or failure to one static
 * callback taking a flag and a text. Every public entry point calls Init first, which initializes
 * the plugin once with the consumer key and secret read from Settings. PostSomething stores the
 * text and posts at once when already logged in. Otherwise it shows the login dialog and posts
 * from the login-success event.
 */
using UnityEngine;

public class TwitterWrapper : MonoBehaviour 
{
	private static System.Action<bool, string> callback;
	private static string message;
	static bool twitterInitialized = false;
	
	static void Init()
	{		
		if(!twitterInitialized)
		{
			TwitterAndroid.init(Settings.GetVal<string>("twitterConsumerKey"), Settings.GetVal<string>("twitterConsumerSecret"));
			twitterInitialized=true;
		}
	}
	
	public static void SetCallback(System.Action<bool, string> callerCallback)
	{
		Init();
		callback = callerCallback;
	}
	
	public static void EnsureLoggedOut()
	{
		Init();
		if(TwitterAndroid.isLoggedIn())
			TwitterAndroid.logout();		
	}
	
	public static void PostSomething(string messageToPost)
	{
		Init();
		message = messageToPost;	
		
		if(TwitterAndroid.isLoggedIn())
		{
			// ShowPostUI has the signature of the login-success handler, but it ignores its string
			// argument, so null is passed here.
			ShowPostUI(null);
		}
		else
		{
			TwitterAndroidManager.loginDidFailEvent -= LoginFailedHandler;
			TwitterAndroidManager.loginDidFailEvent += LoginFailedHandler;
			
			TwitterAndroidManager.loginDidSucceedEvent -= ShowPostUI;
			TwitterAndroidManager.loginDidSucceedEvent += ShowPostUI;
			
			TwitterAndroid.showLoginDialog();
		}
		
	}
	
	static void LoginFailedHandler(string errorMessage)
	{
		callback(false, errorMessage);
	}
	
	private static void ShowPostUI(string s)
	{
		TwitterAndroidManager.requestSucceededEvent -= TweetSuccess;
		TwitterAndroidManager.requestSucceededEvent += TweetSuccess;
		
		TwitterAndroidManager.requestFailedEvent -= TweetFailed;
		TwitterAndroidManager.requestFailedEvent += TweetFailed;
		
		TwitterAndroid.postUpdate(message);
	}
	
	static void TweetFailed (string s)
	{
		callback (false, "TweetPostFailed");
	}
	
	static void TweetSuccess (object o)
	{
		callback (true, string.Empty);
	}
}

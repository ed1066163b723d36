/*
 * Keeps one persistent object that asks the hosting page to load the Kongregate API and submits
 * scores once the page calls OnKongregateAPILoaded. Before that callback arrives,
 * RegisterHighScore does nothing.
 */
using UnityEngine;

public class kongregateProxy : MonoBehaviour 
{
	bool initialized;
	int  userId;
	string username;
	string gameAuthToken;
  private static bool singletonCreated = false;

  void Start() 
  {
    // The static flag outlives scene loads, so a copy found in a later scene destroys itself.
    if( singletonCreated )
    {
      GameObject.Destroy(gameObject);
      return;
    }
    singletonCreated = true;
    GameObject.DontDestroyOnLoad(gameObject);

    initialized = false;
		// The script acts only when kongregateUnitySupport exists on the page; otherwise
		// initialized stays false.
		Application.ExternalEval(
			"if(typeof(kongregateUnitySupport) != 'undefined'){" +
			" kongregateUnitySupport.initAPI('KongregateProxy', 'OnKongregateAPILoaded');" +
			"};"
		);
  }

  void OnKongregateAPILoaded(string userInfoString) 
  {
	  initialized = true;
  }

  public void RegisterHighScore(int score)
  {
    if( initialized )
    {
      Application.ExternalCall("kongregate.stats.submit", "Score", score);
    }
  }
}

/*
 * Keeps a spendable savings balance and a gross total of positive earnings in PlayerSafePrefs,
 * clamping both at zero. Each savings change refreshes the earnings text on the camera's
 * cameraScript. PostHighScore sends the gross total to the web app through the coPostScore
 * coroutine, and also to GameCircle on Kindle.
 */
using UnityEngine;
using System.Collections;
using System;

public class ScoreManager : MonoBehaviour
{
  private static string LastPostedHighScoreKey = "LastPostedHighScore";

  public static void AddToSavings(int amt)
  {
    int savings = PlayerSafePrefs.GetInt( Settings.SavingsKey );
    // A negative amount spends; SetSavings clamps, so savings of 30 with an amount of -50 ends at
    // 0.
    SetSavings(savings + amt);

    int grossSavings = PlayerSafePrefs.GetInt( Settings.GrossSavingsKey );
    // Gross savings only grows, so spending never lowers the score that gets posted.
    if( amt > 0 )
    {
      SetGrossSavings(grossSavings + amt);
    }
  }

  public static void ResetSavings()
  {
    // Forgetting the last posted score lets the next post go out for any total above the
    // threshold.
    PlayerSafePrefs.DeleteKey( LastPostedHighScoreKey );
    SetSavings(0);
    SetGrossSavings(0);
  }


  private static void SetSavings( int amount )
  {
    PlayerSafePrefs.SetInt( Settings.SavingsKey, Mathf.Max(0, amount) );
    tk2dCamera.inst.GetComponent<cameraScript>().UpdateEarningsText();
  }

  private static void SetGrossSavings( int amount )
  {
    PlayerSafePrefs.SetInt(Settings.GrossSavingsKey, Mathf.Max(0, amount) );
  }

  public static void PostHighScore()
  {
    int currentSavings = GrossSavings;

    // don't bother overriding existing score if it's too small
    if( currentSavings > Settings.GetVal<int>("HighScorePostThreshhold") && currentSavings > PlayerSafePrefs.GetInt(LastPostedHighScoreKey) )
		{
			// The coroutine runs on the camera object because this static method has no instance
			// to start it on.
			tk2dCamera.inst.StartCoroutine( coPostScore( currentSavings, (bool success) => {
        PlayerSafePrefs.SetInt(LastPostedHighScoreKey, currentSavings);
			}) );

      if( Settings.IsKindle )
      {
        GameCircle.submitScore( "Overall", currentSavings );
      }
		}
  }

  public static int Savings
  {
    get { return PlayerSafePrefs.GetInt(Settings.SavingsKey); }
  }

  public static int GrossSavings
  {
    get { return PlayerSafePrefs.GetInt(Settings.GrossSavingsKey); }
  }

	public static IEnumerator coPostScore(int score, Action<bool> callback)
	{
    string hash = NetUtil.GetHash(score);
    string device_id = SystemInfo.deviceUniqueIdentifier;
		
		var url = string.Format("{0}/new_score?hash={1}&score={2}&device_id={3}&gamer={4}", Settings.GetVal<string>("WebAppLocation"), NetUtil.GetHash(score), score, SystemInfo.deviceUniqueIdentifier, WWW.EscapeURL(Settings.Username) );
		var www = new WWW(url);

		yield return www;

		if( callback != null )
			callback( www.error == null );
	}
}

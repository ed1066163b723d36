// Stand-in for the Amazon GameCircle plugin's GameCircle API: each call only prints what it would do.
using UnityEngine;

public static class GameCircle
{
	public static void init(bool supportsAchievements, bool supportsLeaderboards, bool supportsWhispersync, bool showPopups)
	{
		Debug.Log("GameCircle.init(" + supportsAchievements + ", " + supportsLeaderboards + ", " + supportsWhispersync + ", " + showPopups + ")");
	}

	public static void showLeaderboardsOverlay()
	{
		Debug.Log("GameCircle.showLeaderboardsOverlay");
	}

	public static void submitScore(string leaderboardId, long score)
	{
		Debug.Log("GameCircle.submitScore(" + leaderboardId + ", " + score + ")");
	}
}

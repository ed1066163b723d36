/*
 * Starts either play of locally authored levels in the level choice scene or the designer on a new
 * level, setting design mode first in both cases.
 */
using UnityEngine;

public class createMenuScript : MonoBehaviour
{
	#region fields and properties
	#endregion

	#region from BaseMenuScript

	void OnBeforeShow()
	{
	}

	#endregion

	public void PlayLocalHandler()
	{
		Settings.IsDesignMode = false;
		sceneScript.LoadAuthoredLevels = true;
		LevelLoadFade.FadeAndLoadLevel("levelChoice", Settings.ScreenTransitionColor, 0.5f);
	}

	/// <summary>
	/// Replaces the level list with one designer entry at index 0 for the play scene to load.
	/// </summary>
	public void MakeNewHandler()
	{
		Settings.IsDesignMode = true;
		
		// empty the list
		listManager.Levels.Clear();

		// add the designer level data
		listManager.Levels.Add(new LevelInfo()
		{
			AuthoredName = "create",
			Filename = Settings.DesignerLevelStartFilenameNoExt,
			Folder = ".",
			BestMoves = 0
		});
		
		listManager.LevelIndex = 0;
		Settings.TurnOnAdvertising(false);
		LevelLoadFade.FadeAndLoadLevel("play", Settings.ScreenTransitionColor, 0.5f);
	}
}

/*
 * Debug controls for designer levels: single-key hotkeys toggle debug indicators (P), open a save
 * or load filename box (S, L) and flip design mode (D), while Ctrl+S and Ctrl+L save or load
 * straight away. The filename box is drawn with IMGUI in OnGUI and closes before its save or load
 * runs. Loading replaces the level list with a single entry for the typed name in the designer
 * folder and has the view reload.
 */
using UnityEngine;
using System.Collections.Generic;


public class InputManagerFileIO : MonoBehaviour 
{

	bool showFilenameControls;
	bool isSaveMode;
	Texture2D boxTexture;
	/// <summary>
	/// Static, so the typed name is shared by all instances and kept across scene loads.
	/// </summary>
	static string filenameEditValue = "test";


	void Start()
	{
		boxTexture = new Texture2D(1, 1);
		boxTexture.SetPixel(0, 0, Color.red);
		boxTexture.Apply();
	}

	public void ShowFileSaveControls()
	{
		isSaveMode = true;
		showFilenameControls = true;
	}
	
	public void ShowFileLoadControls()
	{
		isSaveMode = false;
		showFilenameControls = true;
	}

	void Update()
	{
		// Single-key hotkeys are ignored while the filename box is open, so letters typed into the
		// text field don't trigger them.
		if (!showFilenameControls && Input.GetKeyDown(KeyCode.P))
		{
			GetComponent<DebugIndicators>().ToggleIndicators();
		}
		
		if (!showFilenameControls && Input.GetKeyDown(KeyCode.S))
		{
			GetComponent<InputManagerFileIO>().ShowFileSaveControls();
		}
		
		if (!showFilenameControls && Input.GetKeyDown(KeyCode.L))
		{
			GetComponent<InputManagerFileIO>().ShowFileLoadControls();
		}

		if (!showFilenameControls && Input.GetKeyDown(KeyCode.D))
		{
			Settings.IsDesignMode = !Settings.IsDesignMode;
			print("isDesignMode: " + Settings.IsDesignMode);
			// Play input runs only outside design mode.
			GetComponent<InputManagerPlay>().enabled = !Settings.IsDesignMode;
		}

		
		// Ctrl shortcuts are not gated by the box. Trace of Ctrl+S with the box closed: the plain
		// S check above opens the save box, then SaveCurrentFilename saves and closes it again in
		// the same frame.
		if (Input.GetKey(KeyCode.LeftControl))
		{
			if (Input.GetKeyDown(KeyCode.S))
			{
				GetComponent<InputManagerFileIO>().SaveCurrentFilename();
			}
			
			if (Input.GetKeyDown(KeyCode.L))
			{
				GetComponent<InputManagerFileIO>().LoadCurrentFilename();
			}
		}

	}

	void OnGUI()
	{

		if (showFilenameControls)
		{
			// The text field limits the name to 25 characters.
			filenameEditValue = GUI.TextField(new Rect(100, 10, 200, 20), filenameEditValue, 25);
			
			bool wasButtonClicked = GUI.Button(new Rect(100, 40, 60, 20), isSaveMode ? "save" : "load");
			
			if (wasButtonClicked)
			{
				showFilenameControls = false;
				
				if (isSaveMode)
					SaveCurrentFilename();
				else
					LoadCurrentFilename();				
			}
			
			wasButtonClicked = GUI.Button(new Rect(180, 40, 60, 20), "cancel");
			
			if (wasButtonClicked)
			{
				showFilenameControls = false;
			}

		}
	}
	

	public void SaveCurrentFilename()
	{
		GridManager.Instance.levelLoader.SaveCurrentLevel(filenameEditValue);
		showFilenameControls = false;
	}


	public void LoadCurrentFilename()
	{
		// The whole level list is discarded and index 0 set, so the view's reload picks up exactly
		// this file from the designer folder.
		listManager.Levels = new List<LevelInfo>();
		listManager.Levels.Add(new LevelInfo { AuthoredName = filenameEditValue, Filename= filenameEditValue, Folder = Settings.LevelsDesignerFolder} );
		listManager.LevelIndex = 0;

		GetComponent<ViewScript>().LoadClearThenDrawLevel();
		showFilenameControls = false;
	}

}

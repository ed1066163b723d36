/*
 * Designer menu handlers: each hides the menu, then opens the save or submit dialog, deletes the
 * current level's file, or fades back to the main menu scene.
 */
using UnityEngine;
using System.IO;

public class DesignerMenuScript : DialogBase {
	
    void Load() {
		Hide();
		print("Load");
	}
	
    void New() {
		Hide();
		print("New");
    }
	
    void Save() {
		Hide();
		GameObject fileSaveDlg = GameObject.Find("FileSaveDialog");
		fileSaveDlg.GetComponent<FileSaveScript>().Show();
		print("Save");
    }
	
	void Submit() {
		Hide();
		GameObject submitDlg = GameObject.Find("SubmitDialog");
		submitDlg.GetComponent<SubmitScript>().Show();
		print("Submit");
	}
	
	void DeleteLevel() {
        // The path is the level's Folder joined with Filename plus ".xml"; once the file is
        // deleted, the menu returns to the main menu.
        string filename = listManager.CurrentLevel.Filename + ".xml";
        FileHelper.DeleteFileFromLocalStorage(Path.Combine(listManager.CurrentLevel.Folder, filename));
		GotoMainMenu();
	}
	
	void GotoMainMenu() {
		Hide();
		LevelLoadFade.FadeAndLoadLevel("mainMenu", Settings.ScreenTransitionColor, 0.5f);
	}
	
}

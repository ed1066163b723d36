using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class FileSaveScript : DialogBase {
	Rect textAreaRect;
	string filenameEditValue = string.Empty;
	
	public override void Show() {
		filenameEditValue = listManager.CurrentLevel.Filename;
		
		// A name still containing the designer start filename is treated as unnamed, so the field
		// starts empty.
		if (filenameEditValue.Contains(Settings.DesignerLevelStartFilenameNoExt)) {
			filenameEditValue = string.Empty;
		}
		float width = 300f;
		float height = 30f;
		// Centred on screen and raised 20 pixels; GUI coordinates are in screen pixels.
		textAreaRect = new Rect(Screen.width/2-width/2f, Screen.height/2-height/2f-20f, width, height);
		
		base.Show();
	}
	
	void OnGUI() {
		if (isShowing) {
			GUI.skin.textField.fontSize = 20;
			filenameEditValue = GUI.TextField(textAreaRect, filenameEditValue);
		}
	}
	
	void Load() {
		print("load");
	}
	
	void Save() {
		// \W also removes spaces and punctuation, so "my level!" becomes "mylevel"; a name of only
		// such characters ends up empty and is rejected.
		filenameEditValue = StripBadChars(filenameEditValue);
		
		if (!IsNameValid(filenameEditValue)) {
			// show the error message
			transform.FindChild("ErrorMessageText").renderer.enabled = true;
			// The error text hides itself after two seconds.
			ExecuteAfter(2f, () => {
				transform.FindChild("ErrorMessageText").renderer.enabled = false;
			});
			return;
		}
		
		print("saving:  " + filenameEditValue);
		// quick and nasty: save it and overwrite the existing level
		GridManager.Instance.levelLoader.SaveCurrentLevel(filenameEditValue);
		// reload the titlebar
		GameObject.Find("View").SendMessage("UpdateLevelNameText");
		Hide();
		
		// Cleared only after a successful save; the invalid-name path returns early and leaves it
		// set.
		Settings.IsDirty = false;
	}
	
	 string StripBadChars(string s) {
		// the regex below strips anything NOT on this list of allowed chars: a-z, A-Z, 0-9, and underscore
		return Regex.Replace(s, "\\W", string.Empty);
	}
	
	bool IsNameValid(string s) {
		// name can't be blank
		return (s.Length > 0);
	}
}

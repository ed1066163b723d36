/*
 * Lets the player name the current level and upload it as XML to the web app. Show prefills a
 * centered text field, which OnGUI draws and edits. Submit checks that the level was saved and
 * cleans the name. It then stamps author, device and version attributes onto the copy on disk,
 * saves it under the new name and starts the UploadFile coroutine. On success the callback writes
 * the server's level_id back into that saved file, and DisplayMessage reports each stage in one
 * text mesh.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System;
using System.Text;
using System.Text.RegularExpressions;

public class SubmitScript : DialogBase
{
	public SubmitScript(){}

	private Rect textAreaRect;
	private string levelNameEditValue = string.Empty;

	public override void Show(){
		// Designer starter levels get an empty field instead of their default name, so the player
		// has to type a name before submitting.
		levelNameEditValue = listManager.CurrentLevel.Filename;
		if (levelNameEditValue.Contains(Settings.DesignerLevelStartFilenameNoExt)) {
			levelNameEditValue = string.Empty;
		}
		float width = 300;
		float height = 30;
		// Centers a 300 by 30 field and raises it 20 pixels above the middle of the screen.
		textAreaRect = new Rect(Screen.width/2 - width/2, Screen.height/2 - height/2 - 20, width, height);
		base.Show();
	}

	void OnGUI(){
		if (isShowing) {
			GUI.skin.textField.fontSize = 20;
			levelNameEditValue = GUI.TextField (textAreaRect, levelNameEditValue);
		}
	}

	void Submit(){
		// The upload sends the file as read from disk, so unsaved edits would be missing from it.
		if (Settings.IsDirty) {
			DisplayError("Please save your level before submitting.");
			return;
		}
		// \W removes every character that is not a letter, digit or underscore, so "My Level!"
		// becomes "MyLevel"; a name made only of symbols ends up empty and is rejected below.
		levelNameEditValue = StripBadChars(levelNameEditValue);
		if (!IsNameValid(levelNameEditValue)) {
			DisplayError("missing name");
			return;
		}

		XmlDocument xmlDoc = ReadCurrentLevelFromDisk();
		XmlElement node = xmlDoc.DocumentElement;
		listManager.CurrentLevel.Author = "levelauthor";
		listManager.CurrentLevel.Email = "levelauthor@mail.example";
		listManager.CurrentLevel.DeviceId = SystemInfo.deviceUniqueIdentifier;
		listManager.CurrentLevel.Version = Settings.GetVal<string>("AppVersion");
		node.SetAttribute("author", listManager.CurrentLevel.Author);
		node.SetAttribute("email", listManager.CurrentLevel.Email);
		node.SetAttribute("device_id", listManager.CurrentLevel.DeviceId);
		node.SetAttribute("version", listManager.CurrentLevel.Version);
		// original_name has to be written before Filename is replaced, since it records the name
		// the file was read under.
		node.SetAttribute("original_name", listManager.CurrentLevel.Filename);
		listManager.CurrentLevel.Filename = levelNameEditValue;

		// Because Filename now holds the new name, this writes a new file such as
		// Folder/MyLevel.xml; the file under the old name is not changed here.
		SaveContentAsCurrentLevel(xmlDoc.InnerXml);
		string url = string.Format("{0}/upload_level?format=xml", Settings.GetVal<string>("WebAppLocation"));

		StartCoroutine(UploadFile(url, xmlDoc.InnerXml, UploadCompleteCallback));

	}

	XmlDocument ReadCurrentLevelFromDisk(){
		string fileName = listManager.CurrentLevel.Filename + ".xml";
		string path = string.Format ("{0}/{1}/{2}", Application.persistentDataPath, listManager.CurrentLevel.Folder, fileName);
		var content = FileHelper.ReadFile(path);
		XmlDocument xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(content);
		return xmlDoc;
	}

	void SaveContentAsCurrentLevel(string content){
		string fileName = listManager.CurrentLevel.Filename + ".xml";
		string path = string.Format ("{0}/{1}/{2}", Application.persistentDataPath, listManager.CurrentLevel.Folder, fileName);
		FileHelper.SaveFileToLocalStorage(content, path);
	}

	void UploadCompleteCallback(string resultXml){
		DisplayMessage("Success", Color.green, true);
		Invoke("Hide", 2f);

		// store the level id from the result in the saved level
		XmlDocument resultDoc = new XmlDocument();
		print(resultXml);
		resultDoc.LoadXml(resultXml);
		// Expects the root element of the response to carry a level_id attribute.
		string level_id = resultDoc.DocumentElement.Attributes["level_id"].Value;

		// Rereads the file just saved under the new name and adds level_id to it.
		var currentLevelDoc = ReadCurrentLevelFromDisk();
		var currentLevelNode = currentLevelDoc.DocumentElement;
		currentLevelNode.SetAttribute("level_id", level_id);
		SaveContentAsCurrentLevel(currentLevelDoc.InnerXml);
	}

	public IEnumerator  UploadFile(string url, string text, Action<string> successCallback){
		var form = new WWWForm();
		// The form only supplies a header table; the request body is the raw UTF-8 XML, not form
		// fields.
		var headers = form.headers;
		headers["Content-Type"] = "text/xml; charset=utf-8";
		var formData = Encoding.UTF8.GetBytes(text);
		WWW www = new WWW(url, formData, headers);
		DisplayMessage("sending...", Color.white, false);
		yield return www;
		// A null error means success, and the callback receives the response body.
		if(www.error == null){
			print("upload success");
			successCallback(www.text);
		}else{
			print("upload failed");
			print(www.error);
			DisplayError(www.error);
		}
	}

	string StripBadChars(string s){
		return Regex.Replace(s, @"\W", string.Empty);
	}

	bool IsNameValid(string s){
		return s.Length > 0;
	}
	
	void DisplayError(string text){
		DisplayMessage(text, Color.red, true);
	}
	
	void DisplayMessage(string text, Color color, bool fadeAfter) {
		var errorTrans = transform.FindChild("ErrorMessageText");
		tk2dTextMesh textMesh = errorTrans.GetComponent<tk2dTextMesh>();
		textMesh.color = color;
		Util.UpdateText(textMesh, text);
		errorTrans.renderer.enabled = true;
		// Messages shown with fadeAfter are hidden 2 seconds later; "sending..." sets no hide
		// timer.
		if (fadeAfter) {
			ExecuteAfter(2f, () => {
				errorTrans.renderer.enabled = false;
			});
		}
	}
}

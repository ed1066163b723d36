/*
 * Backs the settings panel. Music and sound toggles are stored through Settings, reported to
 * Metrics and reflected in the button labels. Debug items, shown only on Windows, wipe progress,
 * unlock levels, clear cached manifests and level files, grant random badges and adjust savings.
 * Most debug actions work on PlayerSafePrefs keys built from a prefix plus an index, scanning
 * fixed index ranges.
 */
using UnityEngine;
using System.Xml;

public class settingsMenuScript : MonoBehaviourEx {

	void OnBeforeShow () {
		Metrics.CustomEvent("Settings page viewed");
	}
	// Use this for initialization
	void Start () {
		if(Settings.IsWindows){
			transform.FindChild("debugItems").gameObject.SetActive(true);
		} else {
			transform.FindChild("debugItems").gameObject.SetActive(false);
		}

		UpdateMusicButtonText();
		UpdateSoundButtonText();
		Util.UpdateText(transform.FindChild("versionText"), "v" + Settings.GetVal<string>("AppVersion"));
	}

	void ToggleSoundHandler(){
		Settings.SoundsEnabled = !Settings.SoundsEnabled;
		Metrics.CustomEvent("Settings/Sound turned " + (Settings.SoundsEnabled ? "on" : "off"));
		UpdateSoundButtonText();
	}
	/// <summary>
	/// The change takes effect at once: music starts if now enabled and stops otherwise.
	/// </summary>
	void ToggleMusicHandler(){
		Settings.MusicEnabled = !Settings.MusicEnabled;
		Metrics.CustomEvent("Settings/Music turned " + (Settings.MusicEnabled ? "on" : "off"));
		UpdateMusicButtonText();
		if(Settings.MusicEnabled){
			audioMgr.inst.EnsureMusicIsPlaying();
		} else {
			audioMgr.inst.StopMusic();
		}
	}

	/// <summary>
	/// Wipes player progress. That covers star ratings for level ids 0 to 9999, savings, and hints
	/// reset to the free count. It also clears unlock, completion, start, level-count and timer
	/// keys for chapters 0 to 99, the rating and sharing flags, the last difficulty, badges and the
	/// tutorial flags. Ids outside these ranges are left untouched.
	/// </summary>
	void ClearScores(){
		Metrics.CustomEvent("Settings/Scores cleared");
		for(int k=0; k<10000; k++){
			string levelKey = "stars_"+k;
			if(PlayerSafePrefs.HasKey(levelKey))
			{
				PlayerSafePrefs.DeleteKey(levelKey);
			}
		}

		ScoreManager.ResetSavings();
		
		// reset hint counts
		foreach(ChapterInfo chptr in listManager.Chapters){
			chptr.RemainingHints = Settings.GetVal<int>("NumFreeHints");
		}
		
		// reset chapterMap 
		for(int k=0; k<100; k++){
			string chapterKey = "chapterUnlocked_"+k;
			if(PlayerSafePrefs.HasKey(chapterKey)){
				PlayerSafePrefs.DeleteKey(chapterKey);
			}
			chapterKey = "chapterCompleted_"+k;
			PlayerSafePrefs.DeleteKey(chapterKey);
			chapterKey = "chapterStarted_"+k;
			PlayerSafePrefs.DeleteKey(chapterKey);
			chapterKey = "chapterLevelsCompleted_"+k;
			PlayerSafePrefs.DeleteKey(chapterKey);
		}
		
		// timers
		for(int k=0; k<100; k++){
			PlayerSafePrefs.DeleteKey("chapterTimer_"+k);
		}
		
		// misc
		PlayerSafePrefs.DeleteKey(Settings.HasLeftARatingKey);
		PlayerSafePrefs.DeleteKey(Settings.HasTwitteredOnChapterMapKey);
		PlayerSafePrefs.DeleteKey(Settings.HasFacebookedOnChapterMapKey);
		PlayerSafePrefs.DeleteKey(Settings.LastChosenDifficultyKey);

		BadgeManager.ClearBadgeData();

		Settings.HasTutorialBeenViewed = false;
		Settings.HavePlayButtonsBeenUsed = false;
	}

	void UpdateMusicButtonText(){
		tk2dTextMesh textMesh = transform.FindChild("ToggleMusicButton/Button/text").GetComponent<tk2dTextMesh>();
		Util.UpdateText(textMesh, Settings.MusicEnabled ? "music: on" : "music: off");
	}

	void UpdateSoundButtonText(){
		tk2dTextMesh textMesh = transform.FindChild("ToggleSoundButton/Button/text").GetComponent<tk2dTextMesh>();
		Util.UpdateText(textMesh, Settings.SoundsEnabled ? "sound fx: on" : "sound fx: off");
	}

	void ResetHintCount(){		
		foreach(ChapterInfo chptr in listManager.Chapters){
			chptr.RemainingHints = 0;
		}
	}

	/// <summary>
	/// On the web player, sets a global unlock setting. Elsewhere, for chapters 1 to 9, it writes 0
	/// to chapterUnlocked. For each level in a locally stored levels file, it gives 1 star only
	/// where no stars entry exists, so existing ratings are kept.
	/// </summary>
	void UnlockLevels(){
		print("UnlockLevels");
		if(Settings.IsWebPlayer){
			Settings.SetVal("unlockAllLevels", true);
		} else {
			XmlDocument doc = new XmlDocument();
			// With no resolver, external resources referenced by the XML are not resolved.
			doc.XmlResolver = null;
			
			for(int chapterId = 1; chapterId < 10; ++chapterId){
				string chapterKey = "chapterUnlocked_"+chapterId;
				PlayerSafePrefs.SetInt(chapterKey, 0);
				
				string filename = string.Format("levels_{0}.xml", chapterId);
				if(FileHelper.LocalFileExists(filename)){
					doc.LoadXml(FileHelper.ReadLocalFile(filename));
					foreach(XmlNode node in doc.DocumentElement.ChildNodes){
						// Every child of the root must be an element with an id attribute, or this
						// line throws.
						string levelId = node.Attributes["id"].Value;
						string levelKey = "stars_"+levelId;
						if(!PlayerSafePrefs.HasKey(levelKey)){
							PlayerSafePrefs.SetInt(levelKey, 1);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Deletes both manifests, level files levels_0 through levels_99, and any stored level_ids
	/// entries for indexes 0 to 99.
	/// </summary>
	void ClearManifest(){
		FileHelper.DeleteFileFromLocalStorage(Settings.GetVal<string>("globalManifestName"));
		FileHelper.DeleteFileFromLocalStorage(Settings.GetVal<string>("chaptersManifestName"));
		
		for(int i=0; i<100; i++){
			string filename = string.Format("levels_{0}.xml", i);
			FileHelper.DeleteFileFromLocalStorage(filename);
		}
		
		for(int i=0; i<100; i++){
			string idKey = "level_ids_"+i;
			if(PlayerSafePrefs.HasKey(idKey)){
				PlayerSafePrefs.DeleteKey(idKey);
			}
		}
	}

	/// <summary>
	/// Marks a random subset of badges as earned, with one Rand.Bool draw per badge.
	/// </summary>
	void GrantSomeBadgesHandler(){
		foreach(string key in BadgeManager.badges.Keys){
			string playerPrefsKey = Settings.BadgeSaveKeyPrefix + key;
			if(Rand.Bool){
				PlayerSafePrefs.SetInt(playerPrefsKey, 42);
			}
		}
	}

	void ThanksHandler(){
		panelScript.Panels["ThanksPanel"].Show2();
	}
	void FeedbackHandler(){
		panelScript.Panels["FeedbackMenu"].Show2();
	}
	void Subtract1000PointsHandler(){
		ScoreManager.AddToSavings(-1000);
	}
	void Add1000PointsHandler(){
		ScoreManager.AddToSavings(1000);
	}
	void ClearDownloadLevels(){
		DeleteLevels(Settings.LevelsDownloadFolder);
	}
	void ClearLocalLevels(){
		DeleteLevels(Settings.LevelsDesignerFolder);
	}
	/// <summary>
	/// Quits the application after half a second.
	/// </summary>
	void ExitApp(){
		ExecuteAfter(0.5f, ()=>{
			Application.Quit();
		});
	}

	/// <summary>
	/// Deletes every file listed in the given subfolder of local storage, passing each one as the
	/// folder path combined with its name.
	/// </summary>
	void DeleteLevels(string folderName){
		string path = System.IO.Path.Combine(FileHelper.GetLocalStorageDirectoryName(), folderName);

		foreach(string file in FileHelper.GetFileList(path)){
			string completePath = System.IO.Path.Combine(path, file);
			FileHelper.DeleteFileFromLocalStorage(completePath);
			print("deleted: " + completePath);
		}
	}
}

/*
 * Holds the game's configuration in a static string-keyed dictionary of boxed values, filled once
 * by Init with defaults and derived entries, plus typed properties that read player flags and
 * preferences through PlayerSafePrefs. GetVal and SetVal call Init on first use, so callers need
 * no setup step, and SetVal refuses to change the runtime type of an existing entry.
 * Dictionary-backed values last only for the session, while the PlayerSafePrefs-backed ones
 * persist. UpdateValFromString lets text input overwrite dictionary entries, and two helpers map
 * difficulty numbers to names.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.IO;

static public class Settings
{
	/// <summary>
	/// Values are stored boxed; each entry's runtime type is fixed by its assignment in Init, and
	/// readers must ask for exactly that type.
	/// </summary>
	static private Dictionary<string, object> settings;
	static public System.Globalization.CultureInfo InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;
	static public string HasLeftARatingKey = "HasLeftARatingKey";
	static public string HasFacebookedOnChapterMapKey = "HasFacebookedOnChapterMapKey";
	static public string HasTwitteredOnChapterMapKey = "HasTwitteredOnChapterMapKey";
	static public string SavingsKey = "earnings";
	static public string GrossSavingsKey = "grossEarnings";
	static public string HistoricalMoveCountKey = "historicalMoveCount";
	static public string BadgeSaveKeyPrefix = "badgeAwarded_";
	static public string LastChosenDifficultyKey = "LastChosenDifficultyKey";
	static public List<string> messages = new List<string> { "follow @examplestudiogames", "facebook.com/examplestudio", "examplestudio.example" };
	static private bool initialized = false;
	static public string PanelToJumpTo;

	static public void Init() { 
		if (initialized) {
			return;
		}
		// Set before the dictionary is filled so the GetVal calls made inside Init (through
		// cdnFolder and WebAppBaseLocation) skip Init; otherwise Init would call itself again from
		// those reads and recurse without end.
		initialized = true;
		
		settings = new Dictionary<string, object>();
		settings["AppVersion"]							= "1.03";
		// Stored as a float; audioMgr reads it with GetVal<float>, which only works because of the
		// f suffix.
		settings["MusicVolume"]                         = 0.4f;
		settings["AndroidPackageName"] 					= "com.examplestudio.rockslide";
		settings["TwitterChapterUnlockMessage"] 		= "I am playing Rock Slide! http://examplestudio.example";
		settings["FacebookChapterUnlockMessage"] 		= "I am playing Rock Slide!";
		settings["FacebookPageUrl"]						= "http://www.facebook.com/examplestudio";
		settings["PublicAssetRoot"] 					= "http://s3.examplestudio.example/assets/rs/";
		settings["TrophyEarnSocialMessage"] 			= "I earned the {0} trophy playing Rock Slide!";
		settings["IsWebPlayer"] 						= false;
		settings["MaxScale"] 						    = new Vector2(1, 1);
		settings["ScreenFillPercentage"] 				= 0.9f;
		settings["ScreenFillPercentageDesigner"] 		= 0.9f;
		settings["SnakeMoveSpeedConstant"] 				= 1400;
		settings["Brown"] 								= new Color(0.7019608f, 0.4f, 0.043137256f);
		settings["Gray"] 								= new Color(0.2f, 0.2f, 0.2f);
		settings["DarkRed"] 							= new Color(0.8f, 0, 0);
		settings["BrightRed"] 							= new Color(1f, 0, 0);
		settings["ScreenTransitionColor"] 				= Color.black;
		settings["ColorLevel"] 							= 1f;
		settings["HasSplashBeenShown"] 					= false;
		settings["HighScorePostThreshhold"] 			= 1000;
		settings["MaxSnakeCount"] 						= 4;
		settings["MaxDudCount"] 						= 20;
		settings["SlideDuration"] 						= 1f;
		settings["NumFreeHints"] 						= 3;
		settings["AvatarSleepTimeout"] 					= 20;
		settings["AvatarActionInterval"] 				= 4;
		settings["unlockAllLevels"] 					= false;
		settings["chapterUnlockPrice"] 					= 5000;
		settings["hint3PackPrice"] 						= 5000;
		settings["ButtonLabelHintShowInterval"]			= 5;
		settings["UseCDNForLeaderboards"]				= false;
		settings["DisableMetrics"]						= false;
		
		//score settings
		settings["1StarAward"]							= 50;
		settings["2StarAward"]							= 100;
		settings["3StarAward"]							= 150;
			
		//design stuff
		settings["IsDesignMode"] 						= false;
		settings["LevelsDesignerFolder"] 				= "levelsLocal";
		settings["LevelsDownloadFolder"] 				= "levels";
		settings["DesignerLevelStartFilenameNoExt"] 	= "designerLevel";
		settings["MouseTapThreshhold"] 					= 0.15f;
		settings["BoundaryWidth"] 						= 13;
		settings["BoundaryHeight"] 						= 15;
		settings["IsDirty"] 							= false;

		//cdn setup
		settings["cdnFolder"] 							= "http://s3.amazonaws.com/examplestudio/jam/";
		// Reads cdnFolder back through its property, so the line above must run first. Because the
		// base ends in '/', Path.Combine adds no separator and just appends "levels".
		settings["cdnLevelsFolder"] 					= Path.Combine(cdnFolder, "levels");
		settings["levelsManifestName"] 					= "levels.xml";
		// Derived from AppVersion, so the chapters manifest name changes with each version: "1.03"
		// gives "chapters_1.03.xml".
		settings["chaptersManifestName"] 				= string.Format("chapters_{0}.xml",settings["AppVersion"]);
		settings["globalManifestName"] 					= "manifest.xml";
		
		settings["networkTestUrl"] 						= "http://s3.examplestudio.example/assets/empty.html";
		const bool bIsProduction = true;
		settings["WebAppBaseLocation"] 					= bIsProduction ? "http://www.examplestudio.example" : "http://highscores-staging.example";
		// Appends the game path to whichever base the constant chose on the line above, so it must
		// come after it.
		settings["WebAppLocation"] 						= GetVal<string>("WebAppBaseLocation") + "/jam_game";
		
		settings["twitterConsumerKey"]					= "YOUR_TWITTER_CONSUMER_KEY";
		settings["twitterConsumerSecret"]				= "YOUR_TWITTER_CONSUMER_SECRET";
		settings["latestChapterManifestVersion"] 		= "";
			
		// First-run defaults: the setters write the "on" marker so a stored key exists from then
		// on.
		if (!PlayerSafePrefs.HasKey("MusicEnabled")) {
			MusicEnabled = true;
		}
		if (!PlayerSafePrefs.HasKey("SoundEnabled")) {
			SoundsEnabled = true;
		}
		settings["SKey"] = 403477;
	}
	
	/// <summary>
	/// Like the other dictionary-backed properties, this goes back to its Init default on each
	/// launch because nothing writes it to PlayerSafePrefs.
	/// </summary>
	static public bool IsDirty {
		get {
			return GetVal<bool>("IsDirty");
		}
		set {
			SetVal("IsDirty", value);
		}
	}
	
	static public bool IsWebPlayer
	{
		get
		{
			return GetVal<bool>("IsWebPlayer");
		}
	}
	
	static public bool IsDesignMode
	{
		get
		{
			return GetVal<bool>("IsDesignMode");
		}
		set
		{
			SetVal("IsDesignMode", value);
		}
	}
	
	static public bool HasSplashBeenShown
	{
		get
		{
			return GetVal<bool>("HasSplashBeenShown");
		}
		set
		{
			SetVal("HasSplashBeenShown", value);
		}
	}
	
	static public string LevelsDownloadFolder
	{
		get
		{
			return GetVal<string>("LevelsDownloadFolder");
		}
	}
		
	static public string LevelsDesignerFolder
	{
		get
		{
			return GetVal<string>("LevelsDesignerFolder");
		}
	}
	
	static public string cdnFolder
	{
		get
		{
			return GetVal<string>("cdnFolder");
		}
	}
		
	static public string cdnLevelsFolder
	{
		get
		{
			return GetVal<string>("cdnLevelsFolder");
		}
	}
	
	static public Vector3 ScaledRes;
	
	static public Color ScreenTransitionColor
	{
		get
		{
			return GetVal<Color>("ScreenTransitionColor");
		}
	}
	
	static private Dictionary<string, int> ce;
	
	static public int BoundaryWidth
	{
		get
		{
			return GetVal<int>("BoundaryWidth");
		}
	}
	
	static public int BoundaryHeight
	{
		get
		{
			return GetVal<int>("BoundaryHeight");
		}
	}
	
	static public string DesignerLevelStartFilenameNoExt
	{
		get
		{
			return GetVal<string>("DesignerLevelStartFilenameNoExt");
		}
	}
	
	/// <summary>
	/// True only in the Windows editor, not in a Windows build; the badge popup uses it to double a
	/// bonus without posting anything.
	/// </summary>
	static public bool IsWindows
	{
		get
		{
			return Application.platform == RuntimePlatform.WindowsEditor;
		}
	}
	
	static public bool HasVal(string key)
	{
		return settings.ContainsKey(key);
	}

	/// <summary>
	/// A missing key throws KeyNotFoundException naming the key. The cast unboxes, so T must match
	/// the stored type exactly: "BoundaryWidth" holds an int, and
	/// GetVal&lt;float&gt;("BoundaryWidth") throws InvalidCastException.
	/// </summary>
	static public T GetVal<T>(string key)
	{
		if (!initialized) {
			Init();
		}
		if (!settings.ContainsKey(key)) {
			throw new KeyNotFoundException("Key: " + key);
		}
		return (T)settings[key];
	}
	
	/// <summary>
	/// New keys are accepted with any type. For an existing key the runtime types must match, so
	/// SetVal("MusicVolume", 1) throws because 1 is an int and the entry is a float.
	/// </summary>
	static public void SetVal(string key, object value)
	{
		if (!initialized) {
			Init();
		}
		if (settings.ContainsKey(key) && settings[key].GetType() != value.GetType()) {
			throw new InvalidOperationException(string.Format("type mismatch in Settings setter: {0} => {1}",key, value.ToString()));
		}
		settings[key] = value;
	}
		
	/// <summary>
	/// Parses with the invariant culture, so "0.5" reads the same on devices whose locale uses a
	/// comma decimal. A malformed number makes Parse throw FormatException, and a typeString other
	/// than int, float or string is ignored without a log. The parsed type must also match an
	/// existing entry, or SetVal throws.
	/// </summary>
	static public void UpdateValFromString(string key, string valueString, string typeString)
	{
		switch(typeString) {
		case "int":
			int i = int.Parse(valueString, System.Globalization.CultureInfo.InvariantCulture);
			SetVal(key, i);
			Debug.Log(string.Format("Set int {0} => {1}", key, i));
			break;
		case "float":
			float f = float.Parse(valueString, System.Globalization.CultureInfo.InvariantCulture);
			SetVal(key, f);
			Debug.Log(string.Format("Set float {0} => {1}", key, f));
			break;
		case "string":
			SetVal(key, valueString);
			Debug.Log(string.Format("Set string {0} => {1}", key, valueString));
			break;
		}
	}
	
	static public void AppendMoveCountToUpload(int moveCount)
	{
		// Builds a '|'-separated list of level:moves pairs: from empty, level 7 in 12 moves gives
		// "7:12", then level 8 in 30 gives "7:12|8:30". The write goes through the setter, so once
		// the result would reach 1000 characters it is dropped and the stored list stays as it
		// was.
		MoveCountToUpload += string.Format("{0}{1}:{2}",string.IsNullOrEmpty(MoveCountToUpload)?string.Empty:"|",listManager.CurrentLevel.Id,moveCount);
	}
	
	static public string Username
	{
		get
		{
			// A missing name is generated and saved through the setter, which turns "Player 1234"
			// into "player1234"; Random.Range with int bounds excludes 9999, so the number is 1000
			// to 9998.
			if (!PlayerSafePrefs.HasKey("Username")) {
				Username = "Player " + UnityEngine.Random.Range(1000,9999).ToString();
			}
			return PlayerSafePrefs.GetString("Username");
		}
		set
		{
			// Trims, strips every run of non-word characters (underscores stay), lowercases and
			// keeps at most 11 characters, so "  Bob Smith! " becomes "bobsmith". If nothing is
			// left, the stored name is not changed.
			string username = value.Trim();
			username = Regex.Replace(username, @"\W+", string.Empty);
			username = username.ToLowerInvariant();
			username = username.Substring(0, Mathf.Min(username.Length,11));
			if (username.Length > 0) {
				PlayerSafePrefs.SetString("Username",username);
			}
		}
	}
	static public string MoveCountToUpload
	{
		get
		{
			return PlayerSafePrefs.GetString("MoveCountToUpload", string.Empty);
		}
		set
		{
			if (value.Length < 1000) { //to prevent security limit on cookies...
			PlayerSafePrefs.SetString("MoveCountToUpload",value);
			}
		}
	}
	
	/// <summary>
	/// These flags are stored as key presence: the getter only checks HasKey, the 42 written is
	/// never read back, and setting false deletes the key.
	/// </summary>
	static public bool HaveHintsBeenViewed {
		get {
			return PlayerSafePrefs.HasKey("HaveHintsBeenViewed");
		}
		set
		{
			if (value) {
				PlayerSafePrefs.SetInt("HaveHintsBeenViewed", 42);
			} else {
				PlayerSafePrefs.DeleteKey("HaveHintsBeenViewed");
			}
		}
	}
	
	static public bool HavePlayButtonsBeenUsed {
		get {
			return PlayerSafePrefs.HasKey("HavePlayButtonsBeenUsed");
		}
		set
		{
			if (value) {
				PlayerSafePrefs.SetInt("HavePlayButtonsBeenUsed", 42);
			} else {
				PlayerSafePrefs.DeleteKey("HavePlayButtonsBeenUsed");
			}
		}
	}
	
	static public bool HasTutorialBeenViewed {
		get {
			return PlayerSafePrefs.HasKey("HasTutorialBeenViewed");
		}
		set
		{
			if (value) {
				PlayerSafePrefs.SetInt("HasTutorialBeenViewed", 42);
			} else {
				PlayerSafePrefs.DeleteKey("HasTutorialBeenViewed");
			}
		}
	}
	
	static public bool SoundsEnabled {
		get {
			// A missing key reads as enabled; a stored 42 means on and any other value, including
			// the 0 the setter writes, means off.
			return !PlayerSafePrefs.HasKey("SoundEnabled") || PlayerSafePrefs.GetInt("SoundEnabled") == 42;
		}
		set
		{
			if (value) {
				PlayerSafePrefs.SetInt("SoundEnabled", 42);
			} else {
				PlayerSafePrefs.SetInt("SoundEnabled", 0);
			}
		}
	}
	
	static public bool MusicEnabled {
		get {
			return !PlayerSafePrefs.HasKey("MusicEnabled") || PlayerSafePrefs.GetInt("MusicEnabled") == 42;
		}
		set
		{
			if (value) {
				PlayerSafePrefs.SetInt("MusicEnabled", 42);
			} else {
				PlayerSafePrefs.SetInt("MusicEnabled", 0);
			}
		}
	}
	
	static public bool IsKongregate 
	{ 
		get 
		{ 
			// Case-insensitive substring match on the lowercased page address from
			// Application.absoluteURL.
			return Application.absoluteURL.ToLowerInvariant().Contains("kongregate.com");
		} 
	}
	
	static public bool IsKindle 
	{ 
		get 
		{ 
			// Case-insensitive substring match on the device model name.
			return SystemInfo.deviceModel.ToLowerInvariant().Contains("kindle"); 
		} 
	}
	
	/// <summary>
	/// Covers 0 to 2 only; 3, which GetWorldName does name, returns "undefined" here.
	/// </summary>
	static public string GetDifficultyDisplayString(int difficulty) {
		switch(difficulty)
		{
		case 0:
			return "easy";
		case 1:
			return "medium";
		case 2:
			return "hard";
		default:
			return "undefined";
		}
	}
		
	/// <summary>
	/// Unknown values give an empty string rather than a placeholder.
	/// </summary>
	static public string GetWorldName(int difficulty)
	{
		switch(difficulty) {
		case 0:
			return "easy egypt";
		case 1:
			return "medium mexico";
		case 2:
			return "hard hawaii";
		case 3:
			return "brutal bhutan";
		default:
			return string.Empty;
		}
	}
		
	static public bool IsAdminDevice()
	{
		// True only on the device whose unique identifier equals this fixed string.
		return SystemInfo.deviceUniqueIdentifier == "0379146e23c62ba23bc4df4a3daafb16";
	}

		static public void TurnOnAdvertising(bool onOrOff)
		{
		}
}

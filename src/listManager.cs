/*
 * Holds the chapter and level catalog and the player's progress for each. LevelInfo and
 * ChapterInfo keep static details as plain properties. Stars, hint, unlock, start and completion
 * flags and play time are instead read and written straight through PlayerSafePrefs, under keys
 * built from Id, so Id must be set before these are used. listManager keeps the loaded chapters
 * and levels in static lists, with index fields selecting the current ones.
 * LoadLevelsForCurrentChapter replaces the level list from an XML manifest.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.Text.RegularExpressions;

public class LevelInfo
{
	#region Properties 

	// All authored details 
	public string AuthoredName { get; set; }
	public string Author { get; set; }
	public string Email { get; set; }
	public string DeviceId { get; set; }
	public string Version { get; set; }
	
	// All system generated details 
	public int Id { get; set; }
	public int OrdinalInList { get; set; }
	public string Filename { get; set; }   
	public string Folder { get; set; } 
	public string Sha1Hash { get; set; }
	
	// Scenarios where new fields are required 
	public string Solution { get; set; }
	public bool ExistsLocally { get; set; }
	public int CurrentMoves { get; set; }
	public int BestMoves { get; set; }
	
	public int CurrentStars { get; set; }
	public int StarsPR
	{
		// Returns -1 when nothing has been stored for this Id.
		get { return PlayerSafePrefs.GetInt("stars_" + Id.ToString(), -1); }
		set { PlayerSafePrefs.SetInt("stars_" + Id.ToString(), value);}
	}
	
	public bool HintHasBeenViewed
	{
		// Only the presence of the key counts; setting the value to false deletes the key instead
		// of storing 0.
		get  { return PlayerSafePrefs.HasKey("hintViewed_" + Id.ToString());}
		set 
		{
			if(value == true)
			{
				PlayerSafePrefs.SetInt("hintViewed_" + Id.ToString(), 1);
			}
			else
			{
				PlayerSafePrefs.DeleteKey("hintViewed_" + Id.ToString());
			}
		}
	}
	
	public int MovesNeededForTwoStars { get; set; }
	public int MovesNeededForThreeStars { get; set; }
	#endregion
	
	public string FilenameHash {
		get {
			// Takes the alphanumeric run after the first underscore. For Filename "12_ab3f" the
			// result is "ab3f"; a name with no underscore followed by a letter or digit gives an
			// empty string.
			Match match = Regex.Match(this.Filename, @"_([\da-zA-Z]+)\.*");
			if (match.Success && match.Groups.Count == 2) 
			{ 
				return match.Groups[1].Value;
			}
			return string.Empty;
		}
	}
}

public class ChapterInfo
{
	public int Id { get; set; }
	public string Name { get; set; }
	public string Sprite { get; set;}
	public int TotalLevels {get; set;}
	public int Difficulty {get; set; }
	
	public bool IsStarted
	{
		// The flag is the presence of the key; these getters never read the stored value 42.
		get	{ return PlayerSafePrefs.HasKey("chapterStarted_" + Id);	}
		set
		{
			if(value == true)
				PlayerSafePrefs.SetInt("chapterStarted_" + Id, 42);
			else
				PlayerSafePrefs.DeleteKey("chapterStarted_" + Id);
		}
	}
	
	public bool IsCompleted
	{
		get { return PlayerSafePrefs.HasKey("chapterCompleted_" + Id);	}
		set
		{
			if(value == true)
				PlayerSafePrefs.SetInt("chapterCompleted_" + Id, 42);
			else
				PlayerSafePrefs.DeleteKey("chapterCompleted_" + Id);			
		}
	}
	
	public bool IsUnlocked
	{
		get 
		{
			// Chapter 1 reads as unlocked whatever is stored, so setting this property on it does
			// not change the getter.
			return Id == 1 ? true : PlayerSafePrefs.HasKey("chapterUnlocked_" + Id);
		}
		
		set
		{
			if(value == true)
				PlayerSafePrefs.SetInt("chapterUnlocked_" + Id, 42);
			else
				PlayerSafePrefs.DeleteKey("chapterUnlocked_" + Id);
		}
	}
	
	public int RemainingHints 
	{
		// Until a value is stored, a chapter's hint count is the NumFreeHints setting.
		get { return PlayerSafePrefs.GetInt("hints_for_chapter_" + Id.ToString(), Settings.GetVal<int>("NumFreeHints")); }
		set { PlayerSafePrefs.SetInt("hints_for_chapter_" + Id.ToString(), value); }
	}
	
	public int HintsUsed
	{
		get { return PlayerSafePrefs.GetInt("hints_used_for_chapter_" + Id.ToString());}
		set { PlayerSafePrefs.SetInt("hints_used_for_chapter_" + Id.ToString(), value); }
	}
	public int PlayTimeInMinutes
	{
		get { return PlayerSafePrefs.GetInt("chapterTimer_" + Id);	}
		set { PlayerSafePrefs.SetInt("chapterTimer_" + Id, value);	}
	}	
	public int CalcLevelsCompleteForChapter()
	{
		var solvedLevelCount = 0;
		// level_ids_ holds the chapter's level Ids separated by '|'. For "3|4|5" with stars_3 = 2
		// and stars_5 = 1, the result is 2, since only positive star values count.
		var levelIds = PlayerSafePrefs.GetString("level_ids_" + Id).Split('|');
		foreach(var levelId in levelIds)
		{
			var key = "stars_" + levelId;
			if(PlayerSafePrefs.GetInt(key) > 0)
				solvedLevelCount++;
		}
		return solvedLevelCount;
	}		
}

public static class listManager
{
	
	public static int ChapterIndex;
	public static List<ChapterInfo> Chapters = new List<ChapterInfo>();
	public static ChapterInfo CurrentChapter
	{
		get	
		{
			// Null when no chapters are loaded; otherwise ChapterIndex must be a valid index into
			// Chapters.
			return Chapters.Count > 0 ? Chapters[ChapterIndex] : null;
		}
	}
	
	public static string CurrentLevelsManifestName
	{
		get	
		{ 
			return string.Format("levels_{0}.xml", CurrentChapter.Id.ToString());
		}
	}
	
	public static int LevelIndex;
	public static List<LevelInfo> Levels = new List<LevelInfo>();
	
	/// <summary>
	/// Moves to the next level; after the last one it wraps LevelIndex to 0 and returns false. For
	/// example, with 3 levels, advancing from index 2 returns false and leaves index 0.
	/// </summary>
	public static bool IncrementCurrentLevel() {
		LevelIndex++;
		if (LevelIndex < Levels.Count) {
			return true; 
		} else {
			LevelIndex = 0; 
			return false;
		}
	}
	
	public static LevelInfo CurrentLevel {
		get {
			return Levels[LevelIndex];
		}
	}
	
	public static void LoadLevelsForCurrentChapter(string manifestText)
	{
		Levels.Clear();
		
		XmlDocument doc = new XmlDocument();
		// With no resolver set, the manifest cannot pull in external DTDs or entities while
		// loading.
		doc.XmlResolver = null;
		doc.Load(new System.IO.StringReader(manifestText));
		
		int ordinal = 1;
		var nodes = doc.SelectNodes("levels/level");
		foreach (XmlNode node in nodes)
		{
			// Each level node needs id, solution, hash and best attributes. A missing one makes
			// the indexer return null, so .Value throws; a non-numeric id or best makes int.Parse
			// throw.
			var id = int.Parse(node.Attributes["id"].Value);
			var solution = node.Attributes["solution"].Value;
			// Only solutions ending in "010" go through the transform below; all others are stored
			// as read.
			if(solution.EndsWith("010"))
				solution = EM.Julius(solution, false);

			// Filename joins the id and hash with an underscore, which FilenameHash later
			// extracts; OrdinalInList counts from 1 in manifest order.
			Levels.Add(new LevelInfo
			{
				Filename = string.Format("{0}_{1}", id, node.Attributes["hash"].Value),
				Folder = Settings.LevelsDownloadFolder,
				Id = id,
				OrdinalInList = ordinal++,			
				BestMoves = int.Parse(node.Attributes["best"].Value),
				Solution = solution
			});
		}
	}
}

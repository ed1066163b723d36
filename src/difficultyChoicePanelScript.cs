/*
 * Runs the difficulty-choice panel. On each show the three buttons are reset, moved one screen
 * height up and tweened back in with staggered delays, while the fox slides in from the left and
 * the message fades in. Medium and hard stay locked and show a lock until the tutorial has been
 * viewed. Choosing a button saves the difficulty and zooms that button to the center. When the
 * zoom finishes, the panel either loads the first chapter's levels and jumps to the "play" scene,
 * or opens the chapter map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class difficultyChoicePanelScript : MonoBehaviourEx {
	Transform message; 
	GameObject foxGO;
	Transform easyButton;
	Transform mediumButton;
	Transform hardButton;
	Vector3 easyStartPos;
	Vector3 mediumStartPos;
	Vector3 hardStartPos;
	/// <summary>
	/// Counts fox taps across the panel's whole lifetime; it is never reset.
	/// </summary>
	int counter = 0;		
	
	void Start () {
		message = transform.FindChild("message");		
		easyButton = transform.FindChild("easyButton");	
		mediumButton = transform.FindChild("mediumButton");	
		hardButton = transform.FindChild("hardButton");	
		
		easyStartPos = easyButton.localPosition;
		mediumStartPos = mediumButton.localPosition;
		hardStartPos = hardButton.localPosition;		
		
		foxGO = transform.FindChild("fox").gameObject;
	}
	
	/// <summary>
	/// Random.Range over the array length picks one of the 16 entries, because the integer maximum
	/// is exclusive.
	/// </summary>
	string[] messages = new string[] { 	"choose difficulty", "how hard, amigo?", "pick yer poison!", 
		"where to?", "what's your choice?", "decisions, decisions",
		"whaddyathink?", "it's a stumper, huh?", "you feel lucky?",
		"follow your heart", "ah the illusion of choice", "make a call",
		"impress me", "where to, champ?", "where we going?",
		"it's your call"
	}; 
	
	void OnBeforeShow()
	{
		// Resets scale, alpha and position because SetDifficulty leaves the chosen button enlarged
		// fourfold and its labels hidden.
		easyButton.localScale = Vector3.one;
		mediumButton.localScale = Vector3.one;
		hardButton.localScale = Vector3.one;
		AnimUtil.SetAlpha(easyButton.FindChild("stats"), 1);
		AnimUtil.SetAlpha(easyButton.FindChild("text"), 1);
		AnimUtil.SetAlpha(mediumButton.FindChild("stats"), 1);
		AnimUtil.SetAlpha(mediumButton.FindChild("text"), 1);
		AnimUtil.SetAlpha(hardButton.FindChild("stats"), 1);
		AnimUtil.SetAlpha(hardButton.FindChild("text"), 1);

		// Lifts each button one scaled screen height above its start position; coBringInFox tweens
		// them back down to the start positions.
		Vector3 heightAbove = new Vector3(0, Settings.ScaledRes.y, 0);
		easyButton.localPosition = easyStartPos + heightAbove;
		mediumButton.localPosition = mediumStartPos + heightAbove;
		hardButton.localPosition = hardStartPos + heightAbove;
		Util.UpdateText(easyButton.FindChild("stats"), GetCompletionPercentageText(0));
		Util.UpdateText(mediumButton.FindChild("stats"), GetCompletionPercentageText(1));
		Util.UpdateText(hardButton.FindChild("stats"), GetCompletionPercentageText(2));

		// Before the tutorial is viewed, only easy stays clickable: the tk2dButton components of
		// medium and hard are disabled. MediumHandler and HardHandler also check the flag.
		if (!Settings.HasTutorialBeenViewed) {			
			Util.UpdateText(message, "start with easy!");
			mediumButton.GetComponent<tk2dButton>().enabled = false;
			hardButton.GetComponent<tk2dButton>().enabled = false;
		} else {
			SetRandomMessageText();
		}

		AnimUtil.SetAlpha(message, 0);
		
		mediumButton.FindChild("stats").renderer.enabled = Settings.HasTutorialBeenViewed;
		hardButton.FindChild("stats").renderer.enabled = Settings.HasTutorialBeenViewed;
		mediumButton.FindChild("lock").renderer.enabled = !Settings.HasTutorialBeenViewed;
		hardButton.FindChild("lock").renderer.enabled = !Settings.HasTutorialBeenViewed;

		
		StartCoroutine(coBringInFox());
	}

	
	/// <summary>
	/// Takes the levels manifest text as s, loads it into the current chapter, and stores the level
	/// ids joined by '|' under "level_ids_" plus the chapter id; for example, ids 4 and 7 become
	/// "4|7". It resets the first level's stars and the level index to 0, then fades into the
	/// "play" scene.
	/// </summary>
	void JumpStraightToTutorial(string s) {
		listManager.LoadLevelsForCurrentChapter(s);
		PlayerSafePrefs.SetString("level_ids_" + listManager.CurrentChapter.Id, string.Join("|", listManager.Levels.ConvertAll(li => li.Id.ToString()).ToArray()));
		listManager.Levels[0].StarsPR = 0;
		listManager.LevelIndex = 0;			
		
		// Outside the web player, a level counts as present locally when its Filename plus ".xml"
		// exists in the download folder.
		if (!Settings.IsWebPlayer) {			
			foreach(LevelInfo li in listManager.Levels) {
				string filepath = string.Format("{0}/{1}.xml", Settings.LevelsDownloadFolder, li.Filename);
				if ( FileHelper.LocalFileExists(filepath) ) {
					li.ExistsLocally = true;
				} 				
			}
		}
		Settings.TurnOnAdvertising(false);
		LevelLoadFade.FadeAndLoadLevel("play", Settings.ScreenTransitionColor, .5f);			
					
	}

		void OnDismiss() {
	}	
	
	
	void FoxTapHandler() {
		// The pre-increment compares the new count, so the badge event is registered only on the
		// third tap, not on later ones.
		if (++counter == 3) {
			BadgeManager.RegisterOneTimeEvent("tappedFoxOut", ()=>{});														  
		}
	}
	
	
	/// <summary>
	/// Sums total and completed levels over all chapters of the given difficulty.
	/// </summary>
	string GetCompletionPercentageText(int difficulty) {
		int levels = 0;
		int levelsComplete =0;
		
		foreach( ChapterInfo ci in listManager.Chapters.FindAll( (ci) => ci.Difficulty == difficulty ) )
		{
			levels += ci.TotalLevels;
			levelsComplete += ci.CalcLevelsCompleteForChapter();			
		}
		
		// The division is integer division, so it truncates before RoundToInt. For example, 2 of 3
		// levels gives 200 / 3 = 66, which returns "66%".
		return Mathf.RoundToInt((( 100 * levelsComplete ) / levels )).ToString() + "%";
	}
	
	IEnumerator coBringInFox() {
		Transform foxTrans = foxGO.transform;
		foxTrans.parent = transform;
		
		tk2dAnimatedSprite foxSprite = foxGO.GetComponent<tk2dAnimatedSprite>();
		
		// Places the fox 64 units beyond one full scaled width to the left. The later MoveByLocal
		// by -offscreenX brings it back to x 0.
		float offscreenX = -1 * (tk2dCamera.inst.ScaledResolution.x + 64);
		foxTrans.localPosition = new Vector3(offscreenX, -355, -.5f);
		
		float time = .6f;
		StartCoroutine( AnimUtil.coFade(easyButton, 0, 1, time) );
		StartCoroutine( AnimUtil.coFade(mediumButton, 0, 1, time) );
		StartCoroutine( AnimUtil.coFade(hardButton, 0, 1, time) );
		
		yield return new WaitForSeconds(.1f);
		
		iTweenExtensions.MoveToLocal(easyButton.gameObject, easyStartPos, time, 0, EaseType.easeOutBack, (o) => {} );
		// The 0, 0.2 and 0.4 s tween delays match the three woosh sounds scheduled below.
		iTweenExtensions.MoveToLocal(mediumButton.gameObject, mediumStartPos, time, .2f, EaseType.easeOutBack, (o) => {} );
		iTweenExtensions.MoveToLocal(hardButton.gameObject, hardStartPos, time, .4f, EaseType.easeOutBack, (o) => {} );
		
		ExecuteAfter( 0, () => audioMgr.inst.PlayAudio("wooshClip") );
		ExecuteAfter( .2f, () => audioMgr.inst.PlayAudio("wooshClip") );
		ExecuteAfter( .4f, () => audioMgr.inst.PlayAudio("wooshClip") );
		
		float duration = .9f;
		foxSprite.Play("side");
		audioMgr.inst.PlayAudio("avatarSlideClip");
		// Slides the fox in over 0.9 s with the "side" animation and switches to "talk" when it
		// arrives. Once the message has faded in, it switches to "idle" 0.6 s later.
		iTweenExtensions.MoveByLocal(foxGO, new Vector3(-offscreenX,0,0), duration, 0, EaseType.easeOutQuad, (o) => foxSprite.Play("talk") );
		
		yield return new WaitForSeconds(duration);
		
		StartCoroutine( AnimUtil.coFade(message, 0, 1, .3f) );

		yield return new WaitForSeconds(.6f);
		
		foxSprite.Play("idle");
		
	}

	void EasyHandler() {
		SetDifficulty(0);
	}
	
	void MediumHandler() {
		if (Settings.HasTutorialBeenViewed) {
			SetDifficulty(1);
		}
	}
	
	void HardHandler() {
		if (Settings.HasTutorialBeenViewed) {
			SetDifficulty(2);
		}
	}
	
	/// <summary>
	/// Any difficulty other than 0 or 1 selects the hard button.
	/// </summary>
	void SetDifficulty(int difficulty) {
		PlayerSafePrefs.SetInt(Settings.LastChosenDifficultyKey, difficulty);
		Transform t;

		if (difficulty == 0) t = easyButton;
		else if (difficulty == 1) t = mediumButton;
		else t = hardButton;

		// Moves the chosen button forward to z -0.95 before it grows, and keeps that z as its
		// target.
		float z = -.95f;
		Vector3 startPos = t.localPosition;
		startPos.z = z;
		t.localPosition = startPos;
	
		AnimUtil.SetAlpha(t.FindChild("stats"), 0);
		AnimUtil.SetAlpha(t.FindChild("text"), 0);
		iTweenExtensions.MoveToLocal(t.gameObject, new Vector3(0, 0, z), .4f, 0, EaseType.linear, (o) => {} );
		// The branch runs in the completion callback of the 0.4 s scale to 4×, so the zoom
		// finishes before the scene or panel changes.
		iTweenExtensions.ScaleTo(t.gameObject, Vector3.one * 4, .4f, 0, EaseType.linear, (o) => {
			if (!Settings.HasTutorialBeenViewed) {
				listManager.Levels.Clear();
				listManager.ChapterIndex = 0;
				
				string s;
				
				// if web player, we don't have the levels in memory, request asynchronously
				if (Settings.IsWebPlayer) {
					// The key is always built for chapter 1; the fetch is asynchronous and calls
					// JumpStraightToTutorial with the downloaded text.
					string key = "latestLevelsManifestVersionForChapter_" + 1;
					NetUtil.GetLatestFileVersion(listManager.CurrentLevelsManifestName, Settings.GetVal<string>(key), JumpStraightToTutorial );
				} else {
					s = FileHelper.ReadLocalFile("levels_1.xml");
					JumpStraightToTutorial(s);					
				}			
			} else {
				panelScript.Panels["ChapterMap"].Show2(false);
			}
		});
	}
	
	void SetRandomMessageText() {
		string messageText = messages[ Random.Range(0, messages.Length)];
		Util.UpdateText(message, messageText);
	}
	
}

/*
 * Level-complete screen: Show marks the chapter done on its last level, builds a queue of
 * speech-bubble messages while awarding W currency for new stars, then runs a coroutine that plays
 * them and later pulses the next button. The navigation handlers stop that coroutine and leave via
 * a scene fade or a level reload, with canNavigate stopping a second press from running twice. A
 * new three-star record also updates the level's best move count and uploads the moves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class GameOverUIScript : MonoBehaviourEx {
	
	Transform bubbleText;
	List<string> messages;
	ViewScript view;
	bool canNavigate;
	
	/// <summary>
	/// Each entry is passed to Loc.T as it stands.
	/// </summary>
	string[] niceJobPhrases = new string[] {
		"$GameOver.greatjob|great job!",
		"$GameOver.awesomework|awesome work!",
		"$GameOver.youdidit|you did it!",
		"$GameOver.welldone|well done!",
		"$GameOver.yourock|you rock!",
		"$GameOver.superjob|super job!",
		"$GameOver.mostexcellent|most excellent!",
		"$GameOver.yogogirl|you go girl!",
		"$GameOver.whoda|whodathunk?!",
		"$GameOver.natural|you're a natural!",
		"$GameOver.muybueno|muy bueno!",
		"$GameOver.getttinit|yer gettin' it!",
		"$GameOver.bangup|bang up job!",
		"$GameOver.cowabunga|cowabunga!",
		"$GameOver.bravo|bravo!",
		"$GameOver.dynamite|dynamite!",
		"$GameOver.gnarly|gnarly!",
		"$GameOver.hotdang|hot dang!",
		"$GameOver.fab|fabulous!",
		"$GameOver.dreamy|dreamy!"
	};
	
	void Start() {
		messages = new List<string>();
		bubbleText = transform.FindChild("Character/speech/text");
		view = GameObject.Find("View").GetComponent<ViewScript>();
	}
	
	string GetNiceJobPhrase() {
		// Random.Range with ints excludes the upper bound, so the index runs from 0 to Length-1.
		return Loc.T(niceJobPhrases[UnityEngine.Random.Range(0, niceJobPhrases.Length)]);
	}
	
	public void Show() {
		if (listManager.CurrentLevel == listManager.Levels.Last()) {
			RecordChapterCompletion();
		}
		// Messages must exist before the coroutine starts, because it reads the first one at once.
		SetupMessages();
		
		StartCoroutine(coRunSpeechBubble());
		canNavigate = true;
	}
	
	void TryAgain() {
		if (!canNavigate) { return; }
		// cancel any lingering effects
		canNavigate = false;
		view.gameObject.GetComponent<winnerShowScript>().CancelCurrentEffect();
		// Stops the speech bubble and button pulses started on this object before the reload.
		StopAllCoroutines();
		view.TryAgainType = TryAgainType.fromGameOver;
		view.LoadClearThenDrawLevel();
	}
	
	void GotoChapterMap() {
		StopAllCoroutines();
		Settings.PanelToJumpTo = "ChapterMap";
		LevelLoadFade.FadeAndLoadLevel("mainMenu", Settings.ScreenTransitionColor, 0.5f);
	}
	
	void GotoMainMenu() {
		StopAllCoroutines();
		Settings.PanelToJumpTo = "PlainMenu";
		LevelLoadFade.FadeAndLoadLevel("mainMenu", Settings.ScreenTransitionColor, 0.5f);
	}
	
	void Update() {
		// Escape is ignored while the badge popup is up.
		if (Input.GetKeyUp(KeyCode.Escape) && !badgePopupScript.isShowing) {
			GotoMainMenu();
		}
	}
	
	private void RecordChapterCompletion() {
		if (listManager.CurrentChapter != null) {
			listManager.CurrentChapter.IsCompleted = true;
		}
	}
	
	void GoToNextLevel() {
		if (!canNavigate) { return; }
		// cancel any lingering effects
		canNavigate = false;
		view.gameObject.GetComponent<winnerShowScript>().CancelCurrentEffect();
		StopAllCoroutines();
		
		// Example: with 10 levels, finishing index 9 makes it 10, which sends the player to the
		// chapter-done panel instead of reloading.
		listManager.LevelIndex++;
		
		if (listManager.LevelIndex >= listManager.Levels.Count) {
			Settings.PanelToJumpTo = "ChapterDonePanel";
			LevelLoadFade.FadeAndLoadLevel("mainMenu", Settings.ScreenTransitionColor, 0.5f);
		} else {
			GameObject.Find("View").GetComponent<ViewScript>().LoadClearThenDrawLevel();
		}
	}
	
	private void SetupMessages() {
		int moveCount = GameObject.Find("View").GetComponent<ViewScript>().MoveCount;
		int winsEarned = 0;
		messages.Clear();
		
		LevelInfo levelInfo = listManager.CurrentLevel;
		
		// A one-move solve gets its own line, and it also suppresses the star award message below,
		// although the award is still paid.
		if (moveCount == 1) {
			messages.Add(Loc.T("$GameOver.yougotit|you got it!\nNow keep going!"));
		} else {
			messages.Add(Loc.T("$GameOver.solved|{0}\nSolved in {1} moves!", GetNiceJobPhrase(), moveCount));
		}

		if (levelInfo.CurrentStars == 3) {
			// check for a new record
			if (levelInfo.CurrentMoves < levelInfo.BestMoves) {
				// RegisterNewRecord sets BestMoves to CurrentMoves, so the challenge check just
				// below is then false.
				RegisterNewRecord();
			}
			
			if (levelInfo.BestMoves < levelInfo.CurrentMoves) {
				messages.Add(Loc.T("$GameOver.challenge|best is {0}, can you figure it out?", levelInfo.BestMoves));
			}
		}
		
		// gen farm for newly attained stars
		if (levelInfo.CurrentStars > levelInfo.StarsPR) {
			Metrics.LevelEvent("stars achieved", levelInfo.CurrentStars);
			
			int wins = 0;
			// Only stars above the previous record pay, each tier adding its award: going from 1
			// to 3 stars gives 3StarAward plus 2StarAward; StarsPR is then raised to CurrentStars
			// so the same stars do not pay again.
			int amountOfImprovement = levelInfo.CurrentStars - levelInfo.StarsPR;
			
			if (levelInfo.CurrentStars == 3) {
				if (amountOfImprovement >= 1) {
					wins = Settings.GetVal<int>("3StarAward");
				}
				if (amountOfImprovement >= 2) {
					wins += Settings.GetVal<int>("2StarAward");
				}
				if (amountOfImprovement >= 3) {
					wins += Settings.GetVal<int>("1StarAward");
				}
			}
			
			if (levelInfo.CurrentStars == 2) {
				if (amountOfImprovement >= 1) {
					wins = Settings.GetVal<int>("2StarAward");
				}
				if (amountOfImprovement >= 2) {
					wins += Settings.GetVal<int>("1StarAward");
				}
			}
			
			// Improvement here is at least one, since CurrentStars exceeds StarsPR.
			if (levelInfo.CurrentStars == 1) {
				wins = Settings.GetVal<int>("1StarAward");
			}
			
			winsEarned += wins;
			
			// message
			string msg;
			if (levelInfo.CurrentStars == 1) {
				msg = Loc.T("$GameOver.starawardsing|here's 1 star,\nand {0} W!", wins);
			} else {
				msg = Loc.T("$GameOver.starawardplural|here's {0} stars,\nand {1} W!", levelInfo.CurrentStars, wins);
			}
			if (moveCount > 1) {
				messages.Add(msg);
			}
			
			// update the saved level
			levelInfo.StarsPR = levelInfo.CurrentStars;
		}
		
		if (levelInfo.CurrentStars == 2) {
			messages.Add(Loc.T("$GameOver.3stars|can you get 3 stars?\nit takes {0} moves", levelInfo.MovesNeededForThreeStars));
		}
		
		if (levelInfo.CurrentStars == 1) {
			messages.Add(Loc.T("$GameOver.2stars|can you get 2 stars?\nit takes {0} moves", levelInfo.MovesNeededForTwoStars));
		}
		
		// Savings grows by this level's total, while the external score is reported from
		// GrossSavings.
		ScoreManager.AddToSavings(winsEarned);
		RegisterHighScoreWith3rdPartyProviders(ScoreManager.GrossSavings);
		
		// Progress is shown 1-based: LevelIndex 0 displays as level 1.
		Util.UpdateText(transform.FindChild("frame/text/progressText").GetComponent<tk2dTextMesh>(), 
			Loc.T("$GameOver.progress|level {0} of {1}", (1 + listManager.LevelIndex), listManager.Levels.Count));
		Util.UpdateText(transform.FindChild("frame/text/coinsEarnedText").GetComponent<tk2dTextMesh>(), 
			Loc.T("$GameOver.earned|earned: {0} W", winsEarned));
		Util.UpdateText(transform.FindChild("frame/text/totalCoinsText").GetComponent<tk2dTextMesh>(), 
			Loc.T("$GameOver.total|total: {0} W", ScoreManager.Savings));
	}
	
	private void RegisterHighScoreWith3rdPartyProviders(int score) {
		// kongregate
		if(Settings.IsKongregate) {
			// Reports the cumulative total passed in, not this level's earnings.
			GameObject.Find("KongregateProxy").GetComponent<kongregateProxy>().RegisterHighScore(score);
		}
	}
	
	private void RegisterNewRecord() {
		LevelInfo li = listManager.CurrentLevel;
		
		// update stats
		li.BestMoves = li.CurrentMoves;
		
		print (string.Format("BEAT THE BEST OF {0} for level {1}", li.BestMoves, li.Id));
		Metrics.LevelEvent("new best solution found");
		
		// upload this to the net
		string url = string.Format("{0}/report_solution?format=xml&level_id={1}&version={2}&num_moves={3}&hash={4}",
			Settings.GetVal<string>("WebAppLocation"), li.Id, Settings.GetVal<string>("AppVersion"),
			li.BestMoves, NetUtil.GetHash(li.BestMoves));
		
		// The move dump is joined with '|', run through EM.Julius with encode true and wrapped in
		// a moves element to form the upload body.
		string[] moveDump = GridManager.Instance.GetMoveRecordDump().ToArray();
		string data = string.Join("|", moveDump);
		data = EM.Julius(data, encode:true);
		data = string.Format("<moves>{0}</moves>", data);
		cameraScript cam = tk2dCamera.inst.GetComponent<cameraScript>();
		// Run on the camera's script so that StopAllCoroutines on this object cannot cancel the
		// upload.
		cam.UnstoppableCoRoutine(NetUtil.coUploadFile(url, data));
	}
	
	public void UpdateStars() {
		transform.FindChild("frame/stars").GetComponent<starIndicatorScript>().SetStarLevel(listManager.CurrentLevel.CurrentStars);
	}
	
	IEnumerator coRunSpeechBubble() {
		StartCoroutine(AnimUtil.coScale(transform.FindChild("Character/speech"), 0.0f, 1.0f, 0.3f));
		
		tk2dAnimatedSprite charSprite = transform.FindChild("Character/sprite").GetComponent<tk2dAnimatedSprite>();
		
		do {
			// The do-while takes a message before checking, which holds because SetupMessages
			// always adds a first line.
			string msg = messages[0];
			messages.RemoveAt(0);
			
			// Waits for the fade-out before swapping the text; the fade-in is not awaited.
			yield return StartCoroutine(AnimUtil.coFade(bubbleText, 1, 0, 0.2f));
			Util.UpdateText(bubbleText.GetComponent<tk2dTextMesh>(), msg);
			StartCoroutine(AnimUtil.coFade(bubbleText, 0 , 1, 0.2f));
			
			charSprite.Play(charSprite.GetClipIdByName("yay"));
			yield return new WaitForSeconds(1);
			// Smile on the last message, idle otherwise.
			charSprite.Play(charSprite.GetClipIdByName(messages.Count == 0 ? "smile" : "idle"));
			yield return new WaitForSeconds(1);
		} while (messages.Count > 0);
		
		StartCoroutine(AnimUtil.coScale(transform.FindChild("Character/speech"), 1.0f, 0.0f, 0.3f));
		
		// we must now be on the 'done with chapter'
		if (listManager.CurrentLevel == listManager.Levels.Last()) {
			// wait, then transition to the chapter done dialog
			yield return new WaitForSeconds(2f);
			// On the chapter's last level this fades to the main menu after 2 seconds, and the
			// pulse loop below still starts meanwhile.
			Settings.PanelToJumpTo = "ChapterDonePanel";
			LevelLoadFade.FadeAndLoadLevel("mainMenu", Settings.ScreenTransitionColor, 0.5f);
		}
		
		// call attention to the next level button
		for (int i=0; i<25; i++) {
			// Pulses the next button every 2 seconds, 25 times, for about 50 seconds.
			yield return new WaitForSeconds(2f);
			StartCoroutine(AnimUtil.coBlipScale(transform.FindChild("buttons/NextButton"), 1.05f, 0.2f));
		}
	}
	
}

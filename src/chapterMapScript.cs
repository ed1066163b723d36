/*
 * Shows a scrolling map of chapter nodes for the last chosen difficulty, opens an info panel for
 * the tapped chapter, and lets the player unlock, play or continue it. OnBeforeShow checks
 * connectivity and rebuilds the nodes through LoadChapterListByDifficulty and LoadNodes. Play or
 * continue requests the chapter's level manifest; ProcessManifestCallback stores its level ids in
 * prefs and downloads and hash-checks any missing level files, then GoToLevelChoice loads the play
 * scene or shows the level choice panel. Update scrolls the map by drag and fling only while this
 * panel is current, and the gestureSize it records is read by the node click handler to ignore
 * taps that were really drags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public class chapterMapScript : MonoBehaviourEx
{
	#region fields and properties

	/// <summary>
	/// Multiplier applied to yVel on every momentum frame and again when bouncing off a limit.
	/// </summary>
	private float drag = 0.8f;
	/// <summary>
	/// Overshoot allowed past startPosition or topLimit before momentum is turned back.
	/// </summary>
	private float bounce = 50.0f;
	/// <summary>
	/// Lowest map y that dragging clamps to, and the floor for topLimit.
	/// </summary>
	private float startPosition = 120.0f;
	private List<ChapterInfo> chapters;
	/// <summary>
	/// Horizontal distance of each node from the centre; nodes alternate between -xOffset and
	/// +xOffset.
	/// </summary>
	private float xOffset = 130.0f;
	/// <summary>
	/// Vertical spacing between nodes; negative, so each later chapter sits lower on the map.
	/// </summary>
	private float yStep = -202.0f;
	/// <summary>
	/// Highest map y for scrolling, recomputed for each chapter list.
	/// </summary>
	private float topLimit = 500.0f;

	private tk2dTextMesh percentageDisplayText;
	private tk2dTextMesh levelsDisplayText;

	/// <summary>
	/// Set when a manifest request starts so further presses do nothing; cleared by an empty
	/// manifest or a list reload.
	/// </summary>
	private bool chapterButtonPressed;

	private Transform infoPanel;

	private ChapterInfo selectedChapter;
	private tk2dButton selectedButton;

	private Transform map;
	private Transform map_background;

	private Transform lockedTrans;
	private Transform unlockedTrans;

	private Transform savingsEnoughTrans;
	private Transform savingsNotEnoughTrans;
	private Transform prevChapNotDone;

	private bool isInfoPanelShowing;

	/// <summary>
	/// Fling velocity; while it is nonzero, momentum scrolling replaces finger dragging.
	/// </summary>
	private float yVel;
	private Vector3 startLocation;
	private bool touchDown;
	private Vector3 mapStartLocation;
	private float inputSpeedMagnitude;
	private Vector3 lastContactPos;
	private bool hasNetwork;
	/// <summary>
	/// Set by PlayChapterHandler and read in GoToLevelChoice to bypass the level choice panel.
	/// </summary>
	private bool skipLevelChoice;
	/// <summary>
	/// Pointer displacement since the press began, as recomputed by HandleInput.
	/// </summary>
	private Vector3 gestureSize;
	#endregion

	#region Unity code

	// Use this for initialization
	void Start()
	{
		// Child paths are looked up once here; later methods assume all of them exist.
		infoPanel = transform.FindChild("infoPanel");
		lockedTrans = infoPanel.FindChild("locked");
		savingsEnoughTrans = lockedTrans.FindChild("savingsEnough");
		savingsNotEnoughTrans = lockedTrans.FindChild("savingsNotEnough");
		prevChapNotDone = lockedTrans.FindChild("prevChapNotDone");
		unlockedTrans = infoPanel.FindChild("unlocked");

		// HandleInput raycasts against this collider to tell whether a press landed on the panel.
		if (infoPanel.GetComponent<BoxCollider>() == null)
		{
			infoPanel.gameObject.AddComponent<BoxCollider>();
		}

		percentageDisplayText = unlockedTrans.FindChild("percentage").GetComponent<tk2dTextMesh>();
		levelsDisplayText = infoPanel.FindChild("levels").GetComponent<tk2dTextMesh>();

		map = transform.FindChild("map");
		map_background = transform.FindChild("map_background");
	}

	#endregion

	#region from BaseMenuScript

	private void OnBeforeShow()
	{
		// evenly load the background sprite, just in case anything moved on the camera
		tk2dCamera.inst.GetComponent<cameraScript>().SetBackgroundForDifficulty();

		// hasNetwork is filled in when the coroutine reports, so until then
		// SetUnlockButtonEnablement sees the previous value.
		StartCoroutine(NetUtil.HasInternet((status) =>
		{
			hasNetwork = status;
		}));

		LoadChapterListByDifficulty(PlayerSafePrefs.GetInt(Settings.LastChosenDifficultyKey));
	}

	
	#endregion

	#region DisplayChapters

	private void LoadChapterListByDifficulty(int difficulty)
	{
		// Moves the panel far off screen rather than deactivating it.
		infoPanel.localPosition = new Vector3(0, 20000, infoPanel.localPosition.z);

		//reset button press flag in case it got stuck
		chapterButtonPressed = false;

		selectedChapter = null;

		// Keeps only chapters of the requested difficulty, in their list order.
		var list = listManager.Chapters.Where(c => c.Difficulty == difficulty).ToList();

		LoadNodes(list);

		map.localPosition = new Vector3(0, 140.0f, map.localPosition.z);
		// A small upward momentum that decays by drag each frame: 50, 40, 32 and so on, reaching
		// zero after about a dozen frames once below 5.
		yVel = 50;
		// Allows scrolling roughly to the last node: 5 chapters give 5 * 202 - 300 = 710, while 1
		// chapter gives -98 and is raised to startPosition, 120.
		topLimit = list.Count * -yStep - 300.0f;
		topLimit = Mathf.Max(topLimit, startPosition);

		isInfoPanelShowing = false;
		AnimUtil.SetAlpha(map_background, 0);

		// The background fades in from 0.2 s over 0.3 s; the map and world name follow at 0.5 s
		// over 0.5 s.
		ExecuteAfter(0.2f, () =>
		{
			StartCoroutine(AnimUtil.coFade(map_background, 0, 1, 0.3f));
		});

		AnimUtil.SetAlpha(map, 0);

		var worldNameTrans = transform.FindChild("worldName");
		Util.UpdateText(worldNameTrans, Settings.GetWorldName(difficulty));
		AnimUtil.SetAlpha(worldNameTrans, 0);

		ExecuteAfter(0.5f, () =>
		{
			StartCoroutine(AnimUtil.coFade(worldNameTrans, 0, 1, 0.5f));
			StartCoroutine(AnimUtil.coFade(map, 0, 1, 0.5f));
		});

		// Shows the levels text again in place of any download percentage left from an earlier
		// visit.
		DisplayDownloadingText(false);
	}

	private void LoadNodes(List<ChapterInfo> list)
	{
		Util.DestroyChildren(map);
		// Runs one step past the list; the extra last node becomes the coming-soon placeholder.
		for (int i = 0; i < list.Count + 1; i++)
		{
			GameObject box = (GameObject)Instantiate(Resources.Load("map_box"));
			Transform t = box.transform;
			t.parent = map;
			// Zigzag layout: even indexes sit at x -130 and odd ones at x 130, with y = i * -202,
			// so i = 3 lands at (130, -606).
			t.localPosition = new Vector3(-xOffset + xOffset * 2 * (i % 2), i * yStep, -0.1f);

			// Each box sprite is flipped on each axis by an independent coin toss.
			if (Rand.Bool)
			{
				t.GetComponent<tk2dSprite>().FlipX();
			}

			if (Rand.Bool)
			{
				t.GetComponent<tk2dSprite>().FlipY();
			}

			if (i < list.Count)
			{
				// Each real chapter gets a dotted line halfway down to the next node, at y = (i +
				// 0.5) * yStep, tilted 330 or 50 degrees by parity.
				GameObject dottedLine = (GameObject)Instantiate(Resources.Load("chapterDottedLine"));
				Transform dottedLineTransform = dottedLine.transform;
				dottedLineTransform.parent = map;
				dottedLineTransform.localPosition = new Vector3(
					0,
					i * yStep + 0.5f * yStep,
					-0.1f);
				var euler = dottedLineTransform.localEulerAngles;
				euler.Set(0, 0, i % 2 == 0 ? 330 : 50);
				dottedLineTransform.localEulerAngles = euler;

			}

			Transform lockTrans = t.FindChild("box/lock");
			Transform chapterTrans = t.FindChild("box");
			var charSprite = t.FindChild("char").GetComponent<tk2dSprite>();

			if (i < list.Count)
			{
				// chapter nodes
				ChapterInfo chapInfo = list[i];

				t.GetComponent<chapterBoxScript>().chapterInfo = chapInfo;
				// One-based, so the info panel shows the same number as the node.
				t.GetComponent<chapterBoxScript>().indexInList = i + 1;

				charSprite.spriteId = charSprite.GetSpriteIdByName(chapInfo.Sprite);

				// Only real chapter nodes get the click handler; the placeholder has none.
				t.GetComponent<tk2dButton>().ButtonPressedEvent += ChapterNodeClickHandler;
				t.FindChild("num").renderer.enabled = true;
				Util.UpdateText(t.FindChild("num"), (i + 1).ToString());
				t.FindChild("comingSoon").renderer.enabled = false;
				chapterTrans.renderer.enabled = true;
				charSprite.renderer.enabled = true;

				if (chapInfo.IsUnlocked)
				{
					charSprite.color = Color.white;
					lockTrans.renderer.enabled = false;

					chapterTrans.FindChild("star").renderer.enabled = true;
					chapterTrans.FindChild("text").renderer.enabled = true;
					// show this chapters completion %
					var totalPossibleScore = chapInfo.TotalLevels * 3;
					var totalScore = CalcTotalStarsCompleteForChapter(chapInfo);
					var percentMinusPercentSign = (100.0f * totalScore / (chapInfo.TotalLevels * 3f)).ToString("F0");
					var text = string.Format("{0}/{1}", totalScore, totalPossibleScore);
					text = percentMinusPercentSign + "%";
					Util.UpdateText(chapterTrans.FindChild("text"), text);
				}
				else
				{
					// The first chapter always counts as having its previous chapter completed.
					var isPreviousChapterCompleted = i == 0 || list[i - 1].IsCompleted;
					// Stored on the box so the click handler can decide whether unlocking is
					// offered.
					t.GetComponent<chapterBoxScript>().isPreviousChapterCompleted = isPreviousChapterCompleted;
					charSprite.color = ColorUtil.ColorFromHex("333333");
					lockTrans.renderer.enabled = true;
					if (isPreviousChapterCompleted)
					{
						// The lock animates when the chapter is unlockable and stays still
						// otherwise.
						lockTrans.GetComponent<tk2dAnimatedSprite>().Play("moving");
					}
					else
					{
						lockTrans.GetComponent<tk2dAnimatedSprite>().Play("stopped");
					}
					chapterTrans.FindChild("star").renderer.enabled = false;
					chapterTrans.FindChild("text").renderer.enabled = false;
				}
			}
			else
			{
				//next new chapter node
				lockTrans.renderer.enabled = false;
				chapterTrans.renderer.enabled = false;
				chapterTrans.FindChild("star").renderer.enabled = false;
				chapterTrans.FindChild("text").renderer.enabled = false;
				t.FindChild("comingSoon").renderer.enabled = true;
				charSprite.renderer.enabled = false;
				t.FindChild("num").renderer.enabled = false;
			}
		}
	}


	#endregion

	#region Chapter Selected Handlers

	void ChapterNodeClickHandler(tk2dButton button)
	{
		// Remembered so UnlockChapterHandler can refresh the panel for the same node after a
		// purchase.
		selectedButton = button;
		ChapterNodeClickHandler(button.GetComponent<chapterBoxScript>());
	}

	void ChapterNodeClickHandler(chapterBoxScript chapterBox)
	{
		// A press that moved more than 40 pixels counts as a scroll, so the panel is not opened.
		if (gestureSize.magnitude > 40.0f)
		{
			// anti-dragging done here
			// ignore it only if its dragging past a certain threshold
			return;
		}

		audioMgr.inst.PlayAudio("wooshClip");

		ChapterInfo chapInfo = chapterBox.chapterInfo;
		int index = chapterBox.indexInList;

		// Later read by the statistics, unlock and play handlers.
		selectedChapter = chapInfo;

		Util.UpdateText(infoPanel.FindChild("name"), String.Format("{0}. '{1}'",
			index, chapInfo.Name));

		Util.UpdateText(infoPanel.FindChild("levels"), string.Format("{0} levels",
			chapInfo.TotalLevels));

		//purchase and completion info
		if (chapInfo.IsUnlocked)
		{
			UpdateStatisticsText();
		}

		lockedTrans.gameObject.SetActive(!chapInfo.IsUnlocked);
		unlockedTrans.gameObject.SetActive(chapInfo.IsUnlocked);

		if (chapInfo.IsUnlocked)
		{
			string text;

			// "continue" only for a started, unfinished chapter; new or completed chapters show
			// "play".
			if (chapInfo.IsStarted && !chapInfo.IsCompleted)
			{
				text = "continue";
			}
			else
			{
				text = "play";
			}

			Util.UpdateText(unlockedTrans.FindChild("playButton/text"), text);
		}
		
		// get xml data
		int unlockPrice = Settings.GetVal<int>("chapterUnlockPrice");
		
		// Also used below to schedule the social and buy button states when savings fall short.
		bool isEnough = ScoreManager.Savings >= unlockPrice;
		
		if (!chapInfo.IsUnlocked)
		{
			Util.UpdateText(lockedTrans.FindChild("status"), string.Format("price: {0} W\nyou have: {1} W",
				unlockPrice, ScoreManager.Savings));

			Transform feedback = lockedTrans.FindChild("savingsNotEnough/feedback");
			feedback.renderer.enabled = false;

			// Unlocking is offered only after the previous chapter is completed; otherwise only
			// the message is shown and the price status is hidden.
			bool shouldAllowChapterUnlock = chapterBox.isPreviousChapterCompleted;

			string prevChapNotDoneMessage = "please complete previous chapter first!\n\nNeed help? Use the hints!";
			Util.UpdateText(prevChapNotDone.FindChild("message"), prevChapNotDoneMessage);

			prevChapNotDone.gameObject.SetActive(!shouldAllowChapterUnlock);
			savingsEnoughTrans.gameObject.SetActive(isEnough && shouldAllowChapterUnlock);
			savingsNotEnoughTrans.gameObject.SetActive(!isEnough && shouldAllowChapterUnlock);
			lockedTrans.FindChild("status").gameObject.SetActive(shouldAllowChapterUnlock);
		}

		// close Box
		infoPanel.localScale = Vector3.one * 0.01f;
		infoPanel.localPosition =
			new Vector3(0, -50, infoPanel.localPosition.z);

		//animation	
		infoPanel.gameObject.ScaleTo(Vector3.one, 0.3f, 0, EaseType.easeOutBack, obj => { });
		AnimUtil.SetAlpha(infoPanel, 0);
		StartCoroutine(AnimUtil.coFade(infoPanel, 0, 1, 0.2f));

		if (!isEnough)
		{
			// Runs once the 0.3 s scale animation has finished.
			ExecuteAfter(0.3f, () =>
				{
					SetUnlockButtonEnablement();
				});
		}

		// While true, HandleInput skips all map scrolling.
		isInfoPanelShowing = true;
	}

	private void UpdateStatisticsText()
	{
		var labels = unlockedTrans.FindChild("statsLeft");
		var values = unlockedTrans.FindChild("statsRight");

		// Four label lines, matched line for line by the values text below.
		Util.UpdateText(labels, "level progress:\nstars progress:\nhints used/left:\nplay time:");

		int stars = CalcTotalStarsCompleteForChapter(selectedChapter);
		int levelsComplete = selectedChapter.CalcLevelsCompleteForChapter();
		int total = selectedChapter.TotalLevels;
		int hintsUsed = selectedChapter.HintsUsed;
		int hintsLeft = selectedChapter.RemainingHints;

		var levelsText = string.Format("{0}/{1}", levelsComplete, total);
		// Stars are shown out of three per level.
		var starsText = string.Format("{0}/{1}", stars, (3 * total));
		var hintsText = string.Format("{0}/{1}", hintsUsed, hintsLeft);
		
		// Hours are not wrapped at 24: 135 minutes shows "02:15" and 1500 minutes shows "25:00".
		TimeSpan t = TimeSpan.FromMinutes(selectedChapter.PlayTimeInMinutes);
		string hr = ((int)t.TotalHours).ToString("00");
		string mn = t.Minutes.ToString("00");
		string playTime = string.Format("{0}:{1}", hr, mn);

		var text = string.Format("{0}\n{1}\n{2}\n{3}", levelsText, starsText, hintsText, playTime);

		Util.UpdateText(values, text);
	}

	private void HideInfoPanel()
	{
		// Fades out over 0.2 s and shrinks to zero over 0.3 s.
		StartCoroutine(AnimUtil.coFade(infoPanel, 1, 0.0f, 0.2f));
		infoPanel.gameObject.ScaleTo(Vector3.zero, 0.3f, 0, EaseType.linear);
		isInfoPanelShowing = false;
	}

	#endregion

	#region Unlockables

	void SetUnlockButtonEnablement()
	{
		// Social and buy buttons need a network and a platform other than the web player.
		bool canReview = !Settings.IsWebPlayer && hasNetwork; // no app store for the web player
		// Each social button stays disabled once its preference key has been saved.
		SetButtonState("review", canReview && !PlayerSafePrefs.HasKey(Settings.HasLeftARatingKey));
		SetButtonState("twitter", canReview && !PlayerSafePrefs.HasKey(Settings.HasTwitteredOnChapterMapKey));
		SetButtonState("facebook", canReview && !PlayerSafePrefs.HasKey(Settings.HasFacebookedOnChapterMapKey));
		SetButtonState("buy", canReview);
	}

	void SetButtonState(string name, bool setToEnabled)
	{
		// Disabled buttons are also dimmed to half alpha.
		savingsNotEnoughTrans.FindChild(name).GetComponent<tk2dButton>().enabled = setToEnabled;
		AnimUtil.SetAlpha(savingsNotEnoughTrans.FindChild(name), setToEnabled ? 1 : 0.5f);
	}

	void UnlockChapterHandler()
	{
		// Spends the price, marks the chapter unlocked and logs it, then rebuilds the panel
		// through the node handler so the unlocked view appears.
		int unlockPrice = Settings.GetVal<int>("chapterUnlockPrice");
		ScoreManager.AddToSavings(-unlockPrice);
		selectedChapter.IsUnlocked = true;
		Metrics.CustomEvent(string.Format("chapter {0} bought", selectedChapter.Id));

		ChapterNodeClickHandler(selectedButton.GetComponent<chapterBoxScript>());
	}

	void TwitterHandler()
	{
		// The shared review panel is set to the wanted type before it is shown; the facebook and
		// review handlers do the same.
		reviewPanelScript reviewScript = panelScript.Panels["ReviewPanel"].GetComponent<reviewPanelScript>();
		reviewScript.panelType = reviewPanelScript.PanelType.twitter;
		panelScript.Panels["ReviewPanel"].Show2();
	}

	void FacebookHandler()
	{
		reviewPanelScript reviewScript = panelScript.Panels["ReviewPanel"].GetComponent<reviewPanelScript>();
		reviewScript.panelType = reviewPanelScript.PanelType.facebook;
		panelScript.Panels["ReviewPanel"].Show2();
	}

	void BuyHandler()
	{
		// The feedback text appears, then fades out over 2 s.
		Transform feedback = lockedTrans.FindChild("savingsNotEnough/feedback");
		feedback.renderer.enabled = true;
		Util.UpdateText(feedback, "coming soon!");
		StartCoroutine(AnimUtil.coFade(feedback, 1.0f, 0.0f, 2.0f));
	}

	void ReviewHandler()
	{
		reviewPanelScript reviewScript = panelScript.Panels["ReviewPanel"].GetComponent<reviewPanelScript>();
		reviewScript.panelType = reviewPanelScript.PanelType.review;
		panelScript.Panels["ReviewPanel"].Show2();
	}

	#endregion

	#region navigation

	void ChooseLevelHandler()
	{
		// The pressed flag is set before the asynchronous request, so repeated presses are ignored
		// until the callback or a reload clears it.
		if (selectedChapter != null && !chapterButtonPressed)
		{
			if (chapterButtonPressed)
			{
				return;
			}

			chapterButtonPressed = true;

			// Index into the full chapter list, not the difficulty-filtered one.
			listManager.ChapterIndex = listManager.Chapters.IndexOf(selectedChapter);

			// Each chapter's manifest version comes from a settings key built from its id.
			string manifestVersionKey = "latestLevelsManifestVersionForChapter_" + selectedChapter.Id;
			NetUtil.GetLatestFileVersion(
				listManager.CurrentLevelsManifestName,
				Settings.GetVal<string>(manifestVersionKey),
				ProcessManifestCallback);
		}
	}

	void PlayChapterHandler()
	{
		// An unfinished chapter goes straight into play; a completed one shows the level choice
		// panel.
		skipLevelChoice = !selectedChapter.IsCompleted;
		ChooseLevelHandler();
	}

	private int CalcTotalStarsCompleteForChapter(ChapterInfo chapInfo)
	{
		int stars = 0;
		// Reads the pipe-separated level ids written by ProcessManifestCallback; e.g. "12|13|14"
		// with 3, 2 and 0 stars totals 5.
		string levelIdsString = PlayerSafePrefs.GetString("level_ids_" + chapInfo.Id);

		var ids = levelIdsString.Split('|');

		foreach (var id in ids)
		{
			stars += PlayerSafePrefs.GetInt("stars_" + id);
		}

		return stars;
	}

	public void ProcessManifestCallback(string manifestText)
	{
		// A null or empty manifest shows an error and clears the pressed flag so the player can
		// try again.
		if (string.IsNullOrEmpty(manifestText))
		{
			Util.ShowFatalErrorDialog("Unable to load level list from service", false);
			chapterButtonPressed = false;
			return;
		}

		// Cleared first so levels from a previous chapter are not mixed in.
		listManager.Levels.Clear();
		listManager.LoadLevelsForCurrentChapter(manifestText);

		// write level list data into prefs per-chapter
		string levelIdsString = string.Join("|", listManager.Levels.ConvertAll(li =>
				li.Id.ToString()).ToArray());
		PlayerSafePrefs.SetString("level_ids_" + listManager.CurrentChapter.Id, levelIdsString);

		// Requires the manifest to have produced at least one level, since Levels[0] is read here
		// and in GoToLevelChoice.
		if (listManager.Levels[0].StarsPR == -1)
		{
			// We are in the first chapter
			// and the first level of that chapter hasn't been played yet
			// show no stars to be consistent
			// Wait to mark it stars=0 because the tutorial hasn't been done yet
			// (tutorial shows 0 stars to be consistent with hintbook)
			listManager.Levels[0].StarsPR = 0;
		}

		// The web player goes on without checking or downloading local files.
		if (Settings.IsWebPlayer)
		{
			GoToLevelChoice();
		}
		else
		{
			StartCoroutine(EnsureLevelFilesAreLocal(GoToLevelChoice));
		}
	}

	private void GoToLevelChoice()
	{
		// Makes the info panel offer "continue" for this chapter afterwards.
		listManager.CurrentChapter.IsStarted = true;

		// The first chapter with its first level still at 0 stars loads level 0 directly.
		if (listManager.ChapterIndex == 0 && listManager.Levels[0].StarsPR == 0)
		{
			listManager.LevelIndex = 0;
			Settings.TurnOnAdvertising(false);
			print("A");
			LevelLoadFade.FadeAndLoadLevel("play", Settings.ScreenTransitionColor, 0.5f);
		}
		else if (skipLevelChoice)
		{
			print("B");
			// Picks the first level with exactly 0 stars, or index 0 if there is none; stars [3,
			// 2, 0, 0] give index 2.
			var levelIndexToPlay = 0;
			for (int i = 0; i < listManager.Levels.Count; i++)
			{
				var level = listManager.Levels[i];
				print(string.Format("i is {0}, starspr is {1}", i, level.StarsPR));
				if (level.StarsPR == 0)
				{
					levelIndexToPlay = i;
					break;
				}
			}
			listManager.LevelIndex = levelIndexToPlay;
			Settings.TurnOnAdvertising(false);
			LevelLoadFade.FadeAndLoadLevel("play", Settings.ScreenTransitionColor, 0.5f);
		}
		else
		{
			panelScript.Panels["LevelChoice"].Show2();
		}
	}


	#endregion

	#region all level loading code
	public IEnumerator EnsureLevelFilesAreLocal(Action callback)
	{
		// Marks every level first by hashing any copy already on disk.
		FileHelper.EnsureFolderExists(Settings.LevelsDownloadFolder);
		RecordWhichFilesAreMissing();
		int count = listManager.Levels.Count;
		for (int i = 0; i < count; i++)
		{
			LevelInfo levelInfo = listManager.Levels[i];
			if (!levelInfo.ExistsLocally)
			{
				var filenameWithExtension = levelInfo.Filename + ".xml";
				var path = Settings.cdnLevelsFolder + "/" + filenameWithExtension;
				print(path);
				// Files are downloaded one at a time; each yield waits for the request to finish.
				var download = new WWW(path);
				yield return download;
				if (download.error == null)
				{
					// Only content whose hash matches is saved. A failed or mismatched download
					// leaves the level marked missing, and the loop goes on.
					if (DoesSHA1Match(levelInfo, download.text))
					{
						FileHelper.SaveFileToLocalStorage(download.text,
							Path.Combine(Settings.LevelsDownloadFolder, filenameWithExtension));
						levelInfo.ExistsLocally = true;
					}
					else
					{
						print(string.Format("Hash mismatch for: {0}", levelInfo.Filename));
						levelInfo.ExistsLocally = false;
					}
				}
				else
				{
					print(string.Format("{0}: {1}", download.error, levelInfo.Filename));
				}
			}
			// Integer percent: with 7 levels, after the third it shows 300 / 7 = 42. The loop body
			// runs only when count is above zero.
			UpdatePercentageDisplay((100 * (i + 1)) / count);
		}

		DisplayDownloadingText(false);
		// Invoked after every level has been tried, whether or not all downloads succeeded.
		callback.Invoke();
	}

	private void DisplayDownloadingText(bool show)
	{
		// The percentage and levels texts share a spot; exactly one is visible.
		percentageDisplayText.renderer.enabled = show;
		levelsDisplayText.renderer.enabled = !show;
	}

	private void UpdatePercentageDisplay(int percentageDone)
	{
		percentageDisplayText.text = "downloading levels..." + percentageDone + "%";
		// Commit applies the new text to the mesh.
		percentageDisplayText.Commit();
		DisplayDownloadingText(true);
	}

	private void RecordWhichFilesAreMissing()
	{
		foreach (LevelInfo levelInfo in listManager.Levels)
		{
			var filename = levelInfo.Filename + ".xml";
			// A file counts as present only if it exists under the level's folder and its contents
			// hash matches.
			var filepath = Path.Combine(levelInfo.Folder, filename);
			if (FileHelper.LocalFileExists(filepath))
			{
				var contents = FileHelper.ReadLocalFile(filepath);
				levelInfo.ExistsLocally = DoesSHA1Match(levelInfo, contents);
			}
			else
			{
				levelInfo.ExistsLocally = false;
			}
		}
	}

	private bool DoesSHA1Match(LevelInfo info, string contents)
	{
		var savedHash = info.FilenameHash;
		// Compares the stored FilenameHash with the unsalted hash of the contents.
		var hash = NetUtil.GetHashNoSalt(contents);
		if (savedHash == hash)
		{
			return true;
		}
		else
		{
			print("hash mismatch: " + savedHash);
			return false;
		}
	}

	#endregion

	#region Input handling

	void Update()
	{
		// Input is handled only while the chapter map is the current panel.
		if (panelScript.CurrentPanelName == "ChapterMap")
			HandleInput();
	}

	void HandleInput()
	{
		// If we touch outside the info panel and the info panel is showing then close it
		if (Input.GetMouseButton(0))
		{
			BoxCollider infoPanelCollider = infoPanel.GetComponent<BoxCollider>();
			Ray inputRay = tk2dCamera.inst.camera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			bool touchedPanel = infoPanelCollider.Raycast(inputRay, out hit, 100000000.0f);

			if(!touchedPanel)
			{
				HideInfoPanel();
			}
		}

		if (isInfoPanelShowing)
		{
			return;
		}

		Vector3 inputPosition = Vector3.zero;
		TouchPhase touchPhase = TouchPhase.Canceled;

		// The first touch takes priority; otherwise mouse button states stand in for touch phases,
		// and Canceled means no input this frame.
		if (Input.touches.Length > 0)
		{
			inputPosition = Input.touches[0].position;
			touchPhase = Input.touches[0].phase;
		}
		else
		{
			inputPosition = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				touchPhase = TouchPhase.Began;
			}
			else if (Input.GetMouseButtonUp(0))
			{
				touchPhase = TouchPhase.Ended;
			}
			else if (Input.GetMouseButton(0))
			{
				touchPhase = TouchPhase.Moved;
			}
		}

		// Any active phase zeroes gestureSize first, and only Moved and Ended recompute it, so a
		// stationary touch leaves it at zero.
		if (touchPhase != TouchPhase.Canceled)
		{
			gestureSize = Vector3.zero;
		}

		if (touchPhase == TouchPhase.Began)
		{
			touchDown = true;
			startLocation = inputPosition;
			mapStartLocation = map.localPosition;
		}
		else if (touchPhase == TouchPhase.Moved)
		{
			if (touchDown)
			{
				gestureSize = inputPosition - startLocation;
				// Distance moved since the last contact, used on release to detect a flick.
				inputSpeedMagnitude = (inputPosition - lastContactPos).magnitude;
				lastContactPos = inputPosition;
			}
		}
		else if (touchPhase == TouchPhase.Ended)
		{
			touchDown = false;
			gestureSize = inputPosition - startLocation;
			// A flick needs more than 10 pixels of last-frame movement and more than 20 of
			// vertical travel, and it sets yVel to plus or minus 2000.
			if (inputSpeedMagnitude > 10)
			{
				if (Mathf.Abs(gestureSize.y) > 20)
				{
					yVel = 2000 * Mathf.Sign(gestureSize.y);
				}
			}
			inputSpeedMagnitude = 0;
		}

		Vector3 location = map.localPosition;

		if (Mathf.Abs(yVel) > 0)
		{
			// Below 70 (120 - 50), velocity is forced upward; above topLimit + 50 it is forced
			// downward, shrinking by drag each time.
			if (location.y < startPosition - bounce)
			{
				yVel = Mathf.Abs(yVel * drag);
			}

			if (location.y > topLimit + bounce)
			{
				yVel = Mathf.Abs(yVel * drag) * -1;
			}

			// With a fixedDeltaTime of 0.02, a 2000 fling moves 40 units first, and decay by 0.8
			// gives about 200 units in all.
			location.y += (Time.fixedDeltaTime) * yVel;
			yVel *= drag;

			if (Mathf.Abs(yVel) < 5.0f)
			{
				yVel = 0;
			}

			map.localPosition = location;
		}
		else
		{
			// Dragging follows only the vertical displacement, clamped to the scroll range, and
			// moves the map only past 20 pixels so taps don't nudge it.
			gestureSize.x = 0;
			gestureSize.z = 0;
			location = mapStartLocation + gestureSize;
			location.y = Mathf.Clamp(location.y, startPosition, topLimit);
			if (touchPhase != TouchPhase.Canceled)
			{
				if (Mathf.Abs(gestureSize.y) > 20)
				{
					map.localPosition = location;
				}
			}
		}
	}

	#endregion
}

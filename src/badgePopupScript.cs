/*
 * Shows earned badges as popups, one at a time, from a static queue. Game code queues badges with
 * the QueueBadgeAward*If methods, which mark them as awarded in PlayerSafePrefs right away, and
 * later calls ShowQueue with a callback. Each popup credits the badge bonus, and closing it starts
 * the next popup or, once the queue is empty, runs the callback. On each popup the player can
 * double the bonus once: by leaving a store rating, or, after a rating is recorded, by posting to
 * Facebook or Twitter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class badgePopupScript : MonoBehaviourEx
{
	/// <summary>
	/// Seconds after Show before a click outside the buttons may close the popup.
	/// </summary>
	private float minDisplayTime = 2;
	static public bool isShowing = false;
	static private Action callback;
	static private Queue<string> badgesToAward = new Queue<string>();
	private bool isClosing;
	static private bool didQueueHaveSomething = false;
	private RaycastHit hitInfo;
	
	static public void QueueBadgeAwardIf(bool condition, string badge)
	{
		if (condition) {
			QueueBadgeAward(badge, false);
		}
	}

	static public void QueueRepeatableBadgeAwardIf(bool condition, string badge)
	{
		if (condition) {
			QueueBadgeAward(badge, true);
		}
	}
	
	/// <summary>
	/// The prefs key is written when the badge is queued, not when it is shown, so a non-repeatable
	/// badge is queued at most once ever, even if its popup never appears; repeatable badges skip
	/// the check but still write the key.
	/// </summary>
	static private void QueueBadgeAward(string badge, bool isRepeatable)
	{
		if (!BadgeManager.badges.ContainsKey(badge)) {
			Debug.LogError("Badge not found:  " + badge);
		}
		string key = Settings.BadgeSaveKeyPrefix+badge;
		if (isRepeatable || !PlayerSafePrefs.HasKey(key)) {
			badgesToAward.Enqueue(badge);
			PlayerSafePrefs.SetInt(key, 42);
			Metrics.CustomEvent("badge awarded: " + badge);
		}
	}

	/// <summary>
	/// The high score is not posted when the last popup closes, because closeButtonHandler calls
	/// the callback directly. With two badges queued, the flag is set, both popups show, and only
	/// the next ShowQueue call with an empty queue posts the score and clears the flag.
	/// </summary>
	static public void ShowQueue(Action newCallback)
	{
		if (newCallback == null) {
			throw new ApplicationException("callback must not be null");
		}
		callback = newCallback;
		if (badgesToAward.Count > 0) {
			didQueueHaveSomething = true;
			ShowNextBadgeFromQueue();
		}
		else {
			if (didQueueHaveSomething) {
				ScoreManager.PostHighScore();
			}
			didQueueHaveSomething = false; //can only be true once per show
			callback();
		}
	}

	private static void ShowNextBadgeFromQueue()
	{
		// Show runs right after Instantiate, before the new popup's Start, so the texts are filled
		// before Start moves the popup out of view.
		GameObject popup = Instantiate(Resources.Load("badgePopUp")) as GameObject;
		popup.GetComponent<badgePopupScript>().Show(badgesToAward.Dequeue());
	}
	
	
	private void closeButtonHandler()
	{
		// The next popup is created before this one finishes shrinking; this object is destroyed
		// after 0.5 s, once the 0.3 s scale and fade are done.
		iTweenExtensions.ScaleTo(gameObject, Vector3.zero, 0.3f, 0, EaseType.linear);
		StartCoroutine(AnimUtil.coFade (transform, 1, 0, 0.3f));
		if (badgesToAward.Count > 0) {
			ShowNextBadgeFromQueue();
		}
		else {
			isShowing = false;
			callback();
		}
		Destroy(gameObject, 0.5f);
	}
	
	BadgeDetail badgeDetail;
	tk2dButton fbButton;
	tk2dButton twButton;
	tk2dButton reviewButton;
	float					startTime;
	bool isWaitingForFocusToReturn = false;
	bool areButtonsEnabled;
	private void Update()
	{
		// Clicks are ignored while a ConfirmationDialog exists. After ReviewHandler has opened the
		// store page, the next mouse release is taken as the rating being done: the player is
		// thanked, the bonus is doubled and the rating key is recorded, so later popups show the
		// social panel.
		if (Input.GetMouseButtonUp(0) && GameObject.Find("ConfirmationDialog") == null) {
			if (isWaitingForFocusToReturn) {
				isWaitingForFocusToReturn = false;
				Util.UpdateText(transform.FindChild("review/text"), "Thank you!");
				DoubleTheBonus();
				PlayerSafePrefs.SetInt(Settings.HasLeftARatingKey, 42);
				print ("copmleted transation!!!");
			}
			else if (!isClosing && !IsMouseOverButton() && (Time.time-startTime) > minDisplayTime) {
				isClosing = true;
				closeButtonHandler();
			}
		}
	}
		
	/// <summary>
	/// Tests only the buttons of the visible panel: the review button while it is active, otherwise
	/// the two social buttons.
	/// </summary>
	private bool IsMouseOverButton()
	{
		Ray ray = tk2dCamera.inst.camera.ScreenPointToRay(Input.mousePosition);
		if (reviewButton.gameObject.activeInHierarchy) {
			return reviewButton.collider.Raycast(ray, out hitInfo, 100000000f);
		}
		else {
			return fbButton.collider.Raycast(ray, out hitInfo, 100000000f) ||
				twButton.collider.Raycast(ray, out hitInfo, 100000000f);
		}
	}
	
	private void Start()
	{
		// Parents the popup to the camera's center anchor three scaled screen heights up, out of
		// view, and sizes a box collider to the whole scaled screen from Settings.ScaledRes, which
		// cameraScript fills in.
		transform.parent = tk2dCamera.inst.transform.FindChild("CenterAnchor");
		transform.localPosition = new Vector3(0, Settings.ScaledRes.y*3, -3);
		if (gameObject.GetComponent<BoxCollider>() == null) {
			gameObject.AddComponent<BoxCollider>();
		}
		((BoxCollider)collider).size = new Vector3(Settings.ScaledRes.x, Settings.ScaledRes.y, 1);
		((BoxCollider)collider).center = new Vector3(0,0,0.5f);
		
		isClosing = false;
		reviewButton = transform.FindChild("review/review").GetComponent<tk2dButton>();
		fbButton = transform.FindChild("social/facebook").GetComponent<tk2dButton>();
		twButton = transform.FindChild("social/twitter").GetComponent<tk2dButton>();
	}

	private void Show(string badge)
	{
		badgeDetail = BadgeManager.badges[badge];
		// The bonus is credited as soon as the popup is shown, before any doubling; the labels
		// show amounts with a " W" suffix.
		ScoreManager.AddToSavings(badgeDetail.BonusPoints);
		Util.UpdateText(transform.FindChild("badgeName"), badgeDetail.DisplayName);
		Util.UpdateText(transform.FindChild("badgeText"), badgeDetail.DisplayText);
		Util.UpdateText(transform.FindChild("bonusNumber"), string.Format("{0} W",badgeDetail.BonusPoints));
		Util.UpdateText(transform.FindChild("totalNumber"), string.Format("{0} W",ScoreManager.Savings));

		// After the delay the popup moves to the center and grows from zero with an overshooting
		// ease while fading in.
		ExecuteAfter(0.1f, delegate(){
			transform.localPosition = new Vector3(0, 0, -3);
			transform.localScale = Vector3.zero;
			iTweenExtensions.ScaleTo(gameObject, Vector3.one, 0.3f, 0, EaseType.easeOutBack);
			StartCoroutine(AnimUtil.coFade (transform, 0, 1, 0.3f));
		});
		
		areButtonsEnabled = true;
		// The review panel is offered until a rating is recorded; after that the social panel
		// replaces it.
		if (!PlayerSafePrefs.HasKey(Settings.HasLeftARatingKey)) {
			transform.FindChild("review").gameObject.SetActive(true);
			transform.FindChild("social").gameObject.SetActive(false);
		}
		else {
			transform.FindChild("review").gameObject.SetActive(false);
			transform.FindChild("social").gameObject.SetActive(true);
		}
		startTime = Time.time;
		isShowing = true;
	}
	
	private void ReviewHandler()
	{
		if (!areButtonsEnabled) {
			return;
		}
		print("got: ReviewHandler");
		// Opens the store listing for the Android package name and sets isWaitingForFocusToReturn
		// for Update to act on.
		string appName = Settings.GetVal<string>("AndroidPackageName");
		string url = "market://details?id=" + appName;
		Application.OpenURL(url);
		isWaitingForFocusToReturn = true;
	}
	
	private void FacebookHandler()
	{
		if (!areButtonsEnabled) {
			return;
		}
		// In the Windows editor the bonus is doubled without posting; elsewhere the result of the
		// post arrives in FacebookCallback.
		if (Settings.IsWindows) {
			DoubleTheBonus();
		}
		else {
			FacebookWrapper.SetCallback(FacebookCallback);
			string msg = string.Format(Settings.GetVal<string>("TrophyEarnSocialMessage"),badgeDetail.DisplayName);
			string linkimg = "game_icon.jpg";
			FacebookWrapper.PostSomething(msg, linkimg);	
		}
	}
	
	private void TwitterHandler()
	{
		if (!areButtonsEnabled) {
			return;
		}
		// Elsewhere nothing is posted until the player accepts the ConfirmationDialog, and the
		// result arrives in TwitterCallback.
		if (Settings.IsWindows) {
			DoubleTheBonus();
		}
		else {
			TwitterWrapper.SetCallback(TwitterCallback);
			string msg = string.Format(Settings.GetVal<string>("TrophyEarnSocialMessage"),badgeDetail.DisplayName);
			msg = msg + "no. " + UnityEngine.Random.Range(1000,9999).ToString(); //make the string unique
			ConfirmationDialog d = ConfirmationDialog.Create().GetComponent<ConfirmationDialog>();
			d.Message = string.Format("Post this message to twitter?\n\"{0}\"", msg);
			d.yesCallback = delegate {
				TwitterWrapper.PostSomething(msg);
			};
		}
	}
	
	private void FacebookCallback(bool success, string message)
	{
		// Failures only print the message; on success the sellSocial prompt is hidden before
		// doubling.
		if (!success) {
			print (message);
		}
		else {
			Metrics.CustomEvent("Bonus doubled via facebook");
			transform.FindChild("social/sellSocial").gameObject.SetActive(false);
			DoubleTheBonus();
		}
	}
	
	private void TwitterCallback(bool success, string message)
	{
		if (!success) {
			print (message);
		}
		else {
			Metrics.CustomEvent("Bonus doubled via twitter");
			transform.FindChild("social/sellSocial").gameObject.SetActive(false);
			DoubleTheBonus();
		}
	}
	
	private void DoubleTheBonus()
	{
		// Credits BonusPoints a second time: with 500 points the player gets 500 at Show and 500
		// here, and the label shows 1000 W. The two labels pulse one after the other, and
		// disabling the buttons stops the handlers from doubling again.
		ScoreManager.AddToSavings(badgeDetail.BonusPoints);
		Util.UpdateText(transform.FindChild("bonusNumber"), string.Format("{0} W",2*badgeDetail.BonusPoints));
		Util.UpdateText(transform.FindChild("totalNumber"), string.Format("{0} W",ScoreManager.Savings));
		iTween.ScaleBy(transform.FindChild("bonusNumber").gameObject, iTween.Hash("amount", 1.3f*Vector3.one, "time", 0.3f, "easetype","linear","looptype","pingPongOnce"));
		iTween.ScaleBy(transform.FindChild("totalNumber").gameObject, iTween.Hash("amount", 1.3f*Vector3.one, "time", 0.3f, "delay",0.3f, "easetype","linear","looptype","pingPongOnce"));
		areButtonsEnabled = false;
	}
	
}

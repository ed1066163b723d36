/*
 * Runs a prompt panel whose text and actions depend on panelType: a store review, a Facebook post
 * or a tweet. OnBeforeShow resets the panel to the description with OK and Later buttons.
 * OKHandler starts the external action and hides every button. The Done button comes back when a
 * social callback reports, or, for a review, when the application regains focus. DoneHandler then
 * returns to the chapter map; for a review it first stores a rating flag and registers a one-time
 * badge event.
 */
using UnityEngine;

public class reviewPanelScript : MonoBehaviour {

	Transform doneButton;
	Transform okButton;
	Transform laterButton;
	Transform resultMessage;

	bool isWaitingForFocusToReturn;

	public enum PanelType{
		review,
		facebook,
		twitter,
	}
	public PanelType panelType;

	// Use this for initialization
	void Start () {
		doneButton = transform.FindChild("doneButton");
		okButton = transform.FindChild("okButton");
		laterButton = transform.FindChild("laterButton");
		resultMessage = transform.FindChild("resultMessage");

	}

	void OnBeforeShow(){
		transform.FindChild("thankyou").gameObject.SetActive(false);
		transform.FindChild("description").gameObject.SetActive(true);
		resultMessage.gameObject.SetActive(false);

		doneButton.gameObject.SetActive(false);
		okButton.gameObject.SetActive(true);
		laterButton.gameObject.SetActive(true);

		// The star graphic appears only in the review variant.
		transform.FindChild("stars").gameObject.SetActive(panelType == PanelType.review);

		string desc = string.Empty;
		string okText = string.Empty;
		// Sets the description and OK label for each type; the review label has a line break.
		switch(panelType){
		case PanelType.review:
			desc = "if you enjoy this game, leaving a 5-star review is one of the best ways to support us!";
			okText = "leave\nreview";
			break;
		case PanelType.facebook:
			desc = "Post about Rock Slide to your facebook wall and earn 5000 W!";
			okText = "post";
			break;
		case PanelType.twitter:
			desc = "Tweet about Rock Slide and earn 5000 W!";
			okText = "tweet";
			break;
		}

		Util.UpdateText(transform.FindChild("description"), desc);
		Util.UpdateText(okButton.FindChild("text"), okText);
	}

	void LaterHandler(){
		panelScript.Panels["ChapterMap"].Show2();
	}

	void DoneHandler(){
		switch(panelType){
		case PanelType.review:
			// Stores the rating flag. The chapter map is shown from inside the badge event
			// callback.
			PlayerSafePrefs.SetInt(Settings.HasLeftARatingKey, 42);
			BadgeManager.RegisterOneTimeEvent("leaveAReview", ()=>{
				panelScript.Panels["ChapterMap"].Show2();
			});
			break;
		case PanelType.facebook:
			print ("Facebook done");
			panelScript.Panels["ChapterMap"].Show2();
			break;
		case PanelType.twitter:
			print ("twitter done");
			panelScript.Panels["ChapterMap"].Show2();
			break;
		}
	}
	/// <summary>
	/// For a review, opens the store page built from the AndroidPackageName setting and waits for
	/// focus to return. The social types register their callback before posting. All buttons stay
	/// hidden until a callback or the focus return shows Done.
	/// </summary>
	void OKHandler(){
		switch(panelType){
		case PanelType.review:
			string url = "market://details?id=" + Settings.GetVal<string>("AndroidPackageName");
			Application.OpenURL(url);
			isWaitingForFocusToReturn = true;
			break;
		case PanelType.facebook:
			FacebookWrapper.SetCallback(FacebookCallback);
			FacebookWrapper.PostSomething(Settings.GetVal<string>("FacebookChapterUnlockMessage"), "game_icon.jpg");
			break;
		case PanelType.twitter:
			TwitterWrapper.SetCallback(TwitterCallback);
			TwitterWrapper.PostSomething(Settings.GetVal<string>("TwitterChapterUnlockMessage"));
			break;
		}
		doneButton.gameObject.SetActive(false);
		okButton.gameObject.SetActive(false);
		laterButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// On success, adds 5000 to savings, shows the earned amount and the thank-you text, and stores
	/// the Facebook flag. On failure, logs the message and shows a try-later text. In both cases
	/// the result text and the Done button appear.
	/// </summary>
	void FacebookCallback(bool success, string message){
		if(!success){
			print(message);
			Util.UpdateText(resultMessage, "Unable to post.\nPlease try later.");
		} else {
			int earn = 5000;
			ScoreManager.AddToSavings(earn);
			Util.UpdateText(resultMessage, string.Format("you've earned {0} W!", earn));
			transform.FindChild("thankyou").gameObject.SetActive(true);
			transform.FindChild("description").gameObject.SetActive(false);
			PlayerSafePrefs.SetInt(Settings.HasFacebookedOnChapterMapKey, 42);
		}
		resultMessage.gameObject.SetActive(true);
		doneButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Mirrors FacebookCallback, but stores the Twitter flag.
	/// </summary>
	void TwitterCallback(bool success, string message){
		if(!success){
			print(message);
			Util.UpdateText(resultMessage, "Unable to post.\nPlease try later.");
		} else {
			int earn = 5000;
			ScoreManager.AddToSavings(earn);
			Util.UpdateText(resultMessage, string.Format("you've earned {0} W!", earn));
			transform.FindChild("thankyou").gameObject.SetActive(true);
			transform.FindChild("description").gameObject.SetActive(false);
			PlayerSafePrefs.SetInt(Settings.HasTwitteredOnChapterMapKey, 42);
		}
		resultMessage.gameObject.SetActive(true);
		doneButton.gameObject.SetActive(true);
	}

	/// <summary>
	/// Coming back from the store counts as done, but only after a review was opened and only while
	/// this panel is current. The flag is cleared so later focus events change nothing.
	/// </summary>
	void OnApplicationFocus(){
		print("OnApplicationFocus");
		if(isWaitingForFocusToReturn && panelScript.CurrentPanelName == transform.name){
			isWaitingForFocusToReturn = false;
			doneButton.gameObject.SetActive(true);
			transform.FindChild("thankyou").gameObject.SetActive(true);
			transform.FindChild("description").gameObject.SetActive(false);
		}
	}
}

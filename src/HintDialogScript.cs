/*
 * Hint dialog: Show refreshes the remaining-hint text and buttons, then checks connectivity
 * asynchronously to enable or dim the purchase button. SeeHint spends a hint at most once per
 * level and reloads the level in hinting mode; the virtual-currency purchase adds three hints,
 * while the IAP button only flashes a message.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HintDialogScript : DialogBase {
	
	private int remainingHintCount;
	ViewScript view;
	bool hasNetwork;
	Transform noMoreHints;
	Transform buyMoreIAPButton;
	
	public override void Start () {
		noMoreHints = transform.FindChild("noMoreHints");
		buyMoreIAPButton = noMoreHints.FindChild("BuyMoreIAPButton");
		base.Start();
	}
	
	public override void Show() {
		view = GameObject.Find("View").GetComponent<ViewScript>();
		// The callback may arrive after the dialog is shown, so the IAP button state can lag
		// behind the text set by UpdateText.
		StartCoroutine(NetUtil.HasInternet((result) => {
			hasNetwork = result;
			SetButtonState(buyMoreIAPButton, hasNetwork);
		}));
		UpdateText();
		base.Show ();
	}
	
	private void UpdateText() {
		
		// Outside a chapter the count is fixed at 10.
		remainingHintCount = listManager.CurrentChapter == null ? 10 : listManager.CurrentChapter.RemainingHints;
		
		tk2dTextMesh descTextMesh = transform.FindChild("description").GetComponent<tk2dTextMesh>();
		string descText;
		Transform seeHintButtonTransform = transform.FindChild("SeeHintButton");
		// A level without a solution labels the button "not now".
		if (String.IsNullOrEmpty(listManager.CurrentLevel.Solution)) {
			Util.UpdateText(seeHintButtonTransform.FindChild("text").GetComponent<tk2dTextMesh>(), "not now");
		} else {
			Util.UpdateText(seeHintButtonTransform.FindChild("text").GetComponent<tk2dTextMesh>(), "view hint");
		}
		if(remainingHintCount > 0) {
			noMoreHints.gameObject.SetActive(false);
			seeHintButtonTransform.gameObject.SetActive(true);
			// Example: 1 gives "you have 1 hint left", 3 gives "you have 3 hints left".
			string s = remainingHintCount == 1 ? "hint" : "hints";
			descText = string.Format("you have {0} {1} left", remainingHintCount, s);
		} else {
			noMoreHints.gameObject.SetActive(true);
			seeHintButtonTransform.gameObject.SetActive(false);
			descText = "you have no more hints\nleft this chapter";
		}
		Util.UpdateText(descTextMesh, descText);
		
	}
	
	void SetButtonState(Transform buttonTrans, bool setToEnabled) {
		buttonTrans.GetComponent<tk2dButton>().enabled = setToEnabled;
		// Disabled buttons are also drawn at half alpha.
		AnimUtil.SetAlpha(buttonTrans, setToEnabled ? 1 : 0.5f);
	}
	
	void HowToPlay() {
		Hide();
		Metrics.CustomEvent("Help viewed");
		GameObject.Find("HelpDialog").GetComponent<HelpDialogScript>().Show();
	}
	
	void IapInit() {
		AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
	}
	
	void BuyVCHandler() {
		Metrics.CustomEvent("Buy hints VC pressed");

		// On a successful purchase the callback adds 3 hints to the current chapter and redraws
		// the text.
		vcBuyPopupScript.Show("Hints (3 pack)", Settings.GetVal<int>("hint3PackPrice"), 
			() => {
				listManager.CurrentChapter.RemainingHints += 3;
				UpdateText();
			}
		);
	}
	
	void BuyIAPHandler() {
		Metrics.CustomEvent("Buy hints IAP pressed");
		
		Transform t = transform.FindChild("message");
		
		AnimUtil.SetAlpha(t, 1);
		Util.UpdateText(t, "coming soon");
		
		// The message stays for 1 second, then fades out.
		ExecuteAfter(1.0f, () => {
			StartCoroutine(AnimUtil.coFade(t, 1, 0, 0.3f));
		});
	}

	#region IAmazon event handlers

    void itemDataRequestFailedEvent()
    {
    }
	
    void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
    {
    }
	
    void purchaseFailedEvent( string reason )
    {
    }
	
    void purchaseSuccessfulEvent( AmazonReceipt receipt )
    {
    }

	#endregion
	
	void SeeHint() {
		if (!String.IsNullOrEmpty(listManager.CurrentLevel.Solution)) {
			if (listManager.CurrentChapter != null) {
				// Only the first view of a level's hint costs a hint, and nothing is charged
				// outside a chapter.
				if (!listManager.CurrentLevel.HintHasBeenViewed) {
					listManager.CurrentChapter.RemainingHints--;
					listManager.CurrentChapter.HintsUsed++;
				}
				listManager.CurrentLevel.HintHasBeenViewed = true;
			}
			
			this.Hide();
			// view is assigned in Show, so this relies on Show having run first.
			view.isHinting = true;
			view.LoadClearThenDrawLevel();

			Metrics.LevelEvent("hint viewed");
			Settings.HaveHintsBeenViewed = true;
		}
	}
	
}

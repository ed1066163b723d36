/*
 * Shows a centered GUI text area for typed feedback while the panel is showing. Sending hides the
 * box and reveals a thank-you text. Non-empty text is uploaded to the web app's user_feedback
 * endpoint, and after 3 s the panel returns to PlainMenu if it is still showing.
 */
using UnityEngine;

public class feedbackMenuScript : MonoBehaviourEx {
	GameObject sendButton;	
	panelScript panelScript;
	bool showTextBox  = false;
	string feedBack = string.Empty;
	Rect textAreaRect;
					
	void OnBeforeShow() {
		Metrics.CustomEvent("Feedback page viewed");
		transform.FindChild("thankyouText").renderer.enabled = false;
		sendButton.SetActive(true);
		showTextBox = true;		
	}
		
	void Start () {		
		this.panelScript = GetComponent<panelScript>();		
		float w = 340, h = 340;		
		// The rectangle is computed once from the screen size at Start and centers a 340 by 340
		// box.
		textAreaRect = new Rect(Screen.width/2 - w/2, Screen.height/2 - h/2, w, h);
		
		sendButton = transform.FindChild("SendButton").gameObject;
	}
	
	void OnGUI() {
		if (this.panelScript.IsShowing ) {
			if (showTextBox) {
				GUI.skin.textArea.fontSize = 40;
				feedBack = GUI.TextArea(textAreaRect, feedBack);
			}
		}
	}
	
	void SendFeedbackHandler() {
		Metrics.CustomEvent("feedback sent");
		showTextBox = false;
		
		transform.FindChild("thankyouText").renderer.enabled = true;
		sendButton.SetActive(false);
		
		string feedBackUrl = string.Format("{0}/user_feedback", Settings.GetVal<string>("WebAppLocation"));		
		// The thank-you text still shows for empty input, but then nothing is uploaded and the
		// panel does not auto-return.
		if (!string.IsNullOrEmpty(feedBack)) {
			StartCoroutine( NetUtil.coUploadFile( feedBackUrl, feedBack, null ) );		
			ExecuteAfter(3, () => {
				if (GetComponent<panelScript>().IsShowing) {
					panelScript.Panels["PlainMenu"].Show2();
				}
			});						
		}															
	}
	
}

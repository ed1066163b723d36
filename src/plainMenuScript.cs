/*
 * Runs the main menu panel. Start caches the child objects and their resting positions once. Each
 * showing then parks the title pieces and buttons past the screen edges and eases them back one
 * after another, plays sounds and starts a rotating message line. OnBeforeShow and OnDismiss
 * bracket the panel's visible time: they switch the shared home button and savings display off and
 * back on, and start or cancel the repeating message update. The public handlers open other panels
 * by name through panelScript.Panels.
 */
using UnityEngine;

public class plainMenuScript : MonoBehaviourEx {

	GameObject playButton;
	GameObject settingsButton;
	GameObject createButton;
	GameObject badgesButton;
	GameObject newsButton;
	GameObject coinsButton;

	/// <summary>
	/// Resting local positions are read in Start, before any animation moves the objects.
	/// OnBeforeShow returns each element to these values after placing it off-screen.
	/// </summary>
	Vector3 settingsButtonPos;
	Vector3 playButtonPos;
	Vector3 badgesButtonPos;
	Vector3 createButtonPos;
	Vector3 newsButtonPos;
	Vector3 coinsButtonPos;

	GameObject gamename_rock;
	GameObject gamename_slide;
	Vector3 gamename_rockPos;
	Vector3 gamename_slidePos;

	GameObject homeButton;
	GameObject savings;
	GameObject fox;

	Transform message;
	int messageIndex;

	/// <summary>
	/// Runs in Awake, before Start, so the references are ready for OnBeforeShow. GameObject.Find
	/// only returns active objects, so HomeButton and earnings must be active at this point.
	/// </summary>
	void Awake(){
		homeButton = GameObject.Find("HomeButton");
		savings = GameObject.Find("earnings");
		fox = transform.FindChild("fox").gameObject;
	}
	// Use this for initialization
	void Start () {

		gamename_rock = transform.FindChild("gamename_rock").gameObject;
		gamename_rockPos = gamename_rock.transform.localPosition;

		gamename_slide = transform.FindChild("gamename_slide").gameObject;
		gamename_slidePos = gamename_slide.transform.localPosition;


		playButton = transform.FindChild("PlayButton").gameObject;
		playButtonPos = playButton.transform.localPosition;

		settingsButton = transform.FindChild("SettingsButton").gameObject;
		settingsButtonPos = settingsButton.transform.localPosition;

		badgesButton = transform.FindChild("BadgesButton").gameObject;
		badgesButtonPos = badgesButton.transform.localPosition;

		createButton = transform.FindChild("CreateButton").gameObject;
		createButtonPos = createButton.transform.localPosition;

		newsButton = transform.FindChild("NewsButton").gameObject;
		newsButtonPos = newsButton.transform.localPosition;

		coinsButton = transform.FindChild("CoinsButton").gameObject;
		coinsButtonPos = coinsButton.transform.localPosition;

		// On the web player the create button is switched off, and OnBeforeShow never touches it,
		// so it stays hidden.
		if(Settings.IsWebPlayer){
			transform.FindChild("CreateButton").gameObject.SetActive(false);
		}


		GameObject.Instantiate(Resources.Load("AudioManager"));

		message = transform.FindChild("message"); 
	}

	/// <summary>
	/// InvokeRepeating calls this every 9 s. It fades the current message out if it is visible.
	/// After 3 s, and only if this panel is still current, it shows the next entry of
	/// Settings.messages and advances the index, wrapping to 0. For example, with 3 messages the
	/// index goes 0, 1, 2, 0.
	/// </summary>
	void UpdateMessage(){
		if(message.GetComponent<tk2dTextMesh>().color.a > 0f){
			StartCoroutine(AnimUtil.coFade(message, 1f, 0f, 0.3f));
		}
		ExecuteAfter(3f, ()=>{
			if(panelScript.CurrentPanelName == transform.name){

				Util.UpdateText(message, Settings.messages[messageIndex]);		
				StartCoroutine(AnimUtil.coFade(message, 0f, 1f, 0.3f));
				messageIndex++;
				if(messageIndex == Settings.messages.Count){
					messageIndex = 0;
				}

			}


		});
	}

	/// <summary>
	/// Runs each time the panel is about to appear. StopAllCoroutines cancels fades that earlier
	/// showings started on this behaviour.
	/// </summary>
	void OnBeforeShow(){
		tk2dCamera.inst.GetComponent<cameraScript>().SetPlainBackground();
		if(Settings.MusicEnabled){
			audioMgr.inst.EnsureMusicIsPlaying();
		}
		StopAllCoroutines();
		UpdateBlockColor();

		// The fox pops from zero scale up to full size.
		fox.transform.localScale = Vector3.zero;
		fox.ScaleTo(Vector3.one, 0.3f, 1f, EaseType.easeOutBack);

		// Each element is placed just beyond a screen edge derived from the scaled resolution,
		// then moved back to its cached position. The second timing argument grows from 0.3 to 0.9
		// across the elements, which staggers their entrances.
		Vector3 startPos = gamename_rockPos;
		startPos.x = tk2dCamera.inst.ScaledResolution.x + 200f;
		gamename_rock.transform.localPosition = startPos;

		gamename_rock.MoveToLocal(gamename_rockPos, 0.3f, 0.3f, EaseType.easeOutBack, (o)=>{
		});

		// The two title pieces sway 70 units in opposite directions, ping-ponging over 1.2 s.
		iTween.MoveBy(gamename_rock, iTween.Hash("amount", new Vector3(70f, 0f, 0f), "time", 1.2f, "delay", 0f, "easetype", "easeInOutQuad", "looptype", "pingPong"));
		iTween.MoveBy(gamename_slide, iTween.Hash("amount", new Vector3(-70f, 0f, 0f), "time", 1.2f, "delay", 0f, "easetype", "easeInOutQuad", "looptype", "pingPong"));

		startPos = gamename_slidePos;
		startPos.x = -1f * tk2dCamera.inst.ScaledResolution.x - 200f;
		gamename_slide.transform.localPosition = startPos;
		gamename_slide.MoveToLocal(gamename_slidePos, 0.3f, 0.4f, EaseType.easeOutBack, (o)=>{
		});
		// The play button starts pulsing 0.4 s after the panel shows.
		ExecuteAfter(0.4f, ()=>{
			iTween.ScaleBy(playButton, iTween.Hash(
				"amount", Vector3.one * 1.15f, 
				"looptype", "pingpong",
				"time", 1.2f
				));
		});

		startPos = playButtonPos;
		startPos.y = -1f * tk2dCamera.inst.ScaledResolution.y - 100f;
		playButton.transform.localPosition = startPos;
		playButton.MoveToLocal(playButtonPos, 0.3f, 0.5f, EaseType.easeOutBack, (o)=>{
		});

		startPos = badgesButtonPos;
		startPos.x = Settings.ScaledRes.x + 100f;
		badgesButton.transform.localPosition = startPos;
		badgesButton.MoveToLocal(badgesButtonPos, 0.3f, 0.7f, EaseType.easeOutBack, (o)=>{
		});

		startPos = newsButtonPos;
		startPos.x = -1f * Settings.ScaledRes.y - 100f;
		newsButton.transform.localPosition = startPos;
		newsButton.MoveToLocal(newsButtonPos, 0.3f, 0.6f, EaseType.easeOutBack, (o)=>{
		});

		startPos = settingsButtonPos;
		startPos.x = -1f * tk2dCamera.inst.ScaledResolution.x - 100f;
		settingsButton.transform.localPosition = startPos;
		settingsButton.MoveToLocal(settingsButtonPos, 0.3f, 0.8f, EaseType.easeOutBack, (o)=>{
		});

		startPos = coinsButtonPos;
		startPos.x = Settings.ScaledRes.y + 100f;
		coinsButton.transform.localPosition = startPos;
		coinsButton.MoveToLocal(coinsButtonPos, 0.3f, 0.9f, EaseType.easeOutBack, (o)=>{
		});

		// Two whoosh sounds play at 0.4 s and 0.7 s during the entrances. The clouds are revealed
		// at 0.7 s and the high score is posted at 1 s.
		ExecuteAfter(0.4f, ()=>{
			audioMgr.inst.PlayAudio("wooshClip");
		});
		ExecuteAfter(0.7f, ()=>{
			audioMgr.inst.PlayAudio("wooshClip");
		});
		ExecuteAfter(0.7f, ()=>{
			GameObject.Find("cloudManager").GetComponent<cloudManager>().Reveal();
		});

		ExecuteAfter(1.0f, ()=>{
			ScoreManager.PostHighScore();
		});



		// These stay hidden while the menu is up; OnDismiss turns them back on.
		homeButton.SetActive(false);
		savings.SetActive(false);



		// Messages restart from the first entry, fully transparent. The first update comes after 2
		// s and then every 9 s. The method is referenced by its string name here and in OnDismiss,
		// so a rename must update both places.
		messageIndex = 0;
		AnimUtil.SetAlpha(message, 0f);
		InvokeRepeating("UpdateMessage", 2f, 9f);
	}

	/// <summary>
	/// Reverses OnBeforeShow's global changes. It restores the home button and savings display,
	/// forces savings fully opaque, hides the message and stops the message cycle.
	/// </summary>
	void OnDismiss(){
		homeButton.SetActive(true);
		savings.SetActive(true);

		AnimUtil.SetAlpha(savings.transform, 1f);
		AnimUtil.SetAlpha(message, 0f);
		CancelInvoke("UpdateMessage");
	}

	/// <summary>
	/// Tints the sprite child of every entry under blocks with the current edge colour.
	/// </summary>
	void UpdateBlockColor(){
		for(int i = 0; i < transform.FindChild("blocks").childCount; i++){
			Transform blockItem = transform.FindChild("blocks").GetChild(i);
			blockItem.FindChild("sprite").GetComponent<tk2dSprite>().color = ColorUtil.GetEdgeColor();
		}
	}
	/// <summary>
	/// Returns to this menu, except while the chapter-done panel is showing, where the action does
	/// nothing.
	/// </summary>
	public void HomeHandler(){
		if(panelScript.CurrentPanelName != "ChapterDonePanel"){
			panelScript.Panels["PlainMenu"].Show2();
		}
	}
	/// <summary>
	/// Clears design mode before moving on to difficulty selection.
	/// </summary>
	public void PlayHandler(){
		Settings.IsDesignMode = false;
		panelScript.Panels["DifficultyChoicePanel"].Show2();
	}
	public void NewsHandler(){
		panelScript.Panels["NewsPanel"].Show2();
	}
	public void BadgesHandler(){
		panelScript.Panels["BadgesPanel"].Show2();
	}
	public void SettingsHandler(){
		Settings.IsDesignMode = false;
		panelScript.Panels["SettingsMenu"].Show2();
	}
	public void CreateHandler(){
		panelScript.Panels["CreateMenu"].Show2();
	}

	public void CoinsHandler(){
		panelScript.Panels["ComingSoonPanel"].Show2();
	}
}

/*
 * Shows a scrolling credits panel. Start joins the lines into one text and derives the top scroll
 * limit from the text mesh. OnBeforeShow resets the panel and sets it drifting upward. Update
 * moves it by yVel each frame and reverses direction once it passes either limit by more than
 * bounce. HandleInput covers touch and mouse dragging and flicks, with decaying velocity.
 */
using UnityEngine;

public class thanksPanelScript : MonoBehaviour {

	Transform panel;
	Transform thanksText;

	bool touchDown;
	Vector3 startLocation;
	Vector3 panelStartLocation;
	Vector3 lastContactPos;
	float inputSpeedMagnitude;

	string[] txt = new string[]{
		"thanks to", 
		"sam,", "lee,", "robin,", "kim,", "alex,", "and casey",
		string.Empty, 
		"music:", 
		"riley/Pond5.com",
		string.Empty, 
		"sound:", 
		"taylor, morgan",
		"@freesounds.org",
		string.Empty, 
		"graphics:", 
		"jordan",
		string.Empty, 
		"development:", 
		"drew"
	};

	// Use this for initialization
	void Start () {
		panel = transform.FindChild("panel");
		thanksText = panel.FindChild("thanksText");
		Util.UpdateText(thanksText, string.Join("\n", txt));

		// The top limit is 1.7 times the text's half-height; for example, an extents.y of 100
		// gives 170.
		topLimit = thanksText.GetComponent<MeshFilter>().mesh.bounds.extents.y*1.7f;
	}

	void OnBeforeShow(){
		panel.localPosition = new Vector3(0f, 0f, panel.localPosition.z);
		yVel =  110f;
		StartCoroutine(AnimUtil.coFade(thanksText, 0f, 1f, 0.5f));
	}
	float drag = 0.8f;
	float bounce = 50f;
	float yVel;

	float startPosition = 10f;
	float topLimit;


	// Update is called once per frame
	void Update () {
		Vector3 pos = panel.localPosition;
		pos.y += yVel * Time.deltaTime;
		panel.localPosition = pos;
		
		// The panel overshoots by bounce (50) before turning. It heads up again below -40 (10
		// minus 50) and down again above topLimit plus 50.
		if(pos.y < startPosition - bounce){
			yVel = Mathf.Abs(yVel);
		}
		if(pos.y > topLimit + bounce){
			yVel = Mathf.Abs(yVel)* -1f;
		}
	}

	/// <summary>
	/// Uses the first touch if there is one, otherwise the left mouse button mapped onto touch
	/// phases. A release after fast movement (more than 10 units since the last call) that covered
	/// more than 20 units vertically sets a 2000 flick velocity. Each call then multiplies velocity
	/// by 0.8 and zeroes it below 5.
	/// </summary>
	void HandleInput(){
		Vector3 cur = Vector3.zero;
		TouchPhase phase = TouchPhase.Canceled;
		
		Vector3 diff = Vector3.zero;
		if(Input.touches.Length > 0){
			cur = Input.touches[0].position;
			phase = Input.touches[0].phase;
		} else {
			cur = Input.mousePosition;
			if(Input.GetMouseButtonDown(0)){
				phase = TouchPhase.Began;
			} else if(Input.GetMouseButtonUp(0)){
				phase = TouchPhase.Ended;
			} else if(Input.GetMouseButton(0)){
				phase = TouchPhase.Moved;
			}
		}
		
		if(phase == TouchPhase.Began) {
			touchDown = true;
			startLocation = cur;
			panelStartLocation = panel.localPosition;
		} else if(phase == TouchPhase.Moved && touchDown){
			diff = cur - startLocation;
			inputSpeedMagnitude = (cur - lastContactPos).magnitude;
			lastContactPos = cur;
		} else if(phase == TouchPhase.Ended) {
			touchDown = false;
			diff = cur - startLocation;
			if(inputSpeedMagnitude > 10f && Mathf.Abs(diff.y) > 20f){
				yVel = 2000f * Mathf.Sign(diff.y);
			}
			inputSpeedMagnitude = 0f;
		}
		
		
		Vector3 pos = panel.localPosition;
		if(Mathf.Abs(yVel) > 0f){
			if(pos.y < startPosition - bounce){
				yVel = Mathf.Abs(yVel*drag);
			}
			if(pos.y > topLimit + bounce){
				yVel = Mathf.Abs(yVel*drag)* -1f;
			}
			pos.y += Time.fixedDeltaTime * yVel;
			yVel *= drag;
			if(Mathf.Abs(yVel) < 5f){
				yVel = 0f;
			}
			panel.localPosition = pos;
		} else {
			// With no velocity, the panel follows the vertical drag from where it was when
			// pressed, clamped between startPosition and topLimit.
			diff.x = 0f;
			diff.z = 0f;
			pos = panelStartLocation + diff;
			
			pos.y = Mathf.Clamp(pos.y, startPosition,  topLimit);
			
			if (diff != Vector3.zero){
				panel.localPosition = pos;
			}
		}
	}
}

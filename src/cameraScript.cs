/*
 * Sets up the tk2d camera's background sprites and shares the screen size and the earnings display
 * with the rest of the game. Start tints the three background layers black, records the scaled
 * resolution in Settings.ScaledRes and shows the current savings. Later calls swap the background
 * sprites by difficulty and tint them white again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class cameraScript : MonoBehaviour {
	private Transform bg;
	private Transform bgTop;
	private Transform bgBottom;
	
	void Awake()
	{
	}
	
	void Start () {
		bg = transform.FindChild("CenterAnchor/background");
		bgTop = transform.FindChild("CenterAnchor/backgroundTopOverlay");
		bgBottom = transform.FindChild("CenterAnchor/backgroundBottomOverlay");
		SetTransColor(bg, Color.black);
		SetTransColor(bgTop, Color.black);
		SetTransColor(bgBottom, Color.black);
		tk2dCamera.inst.UpdateCameraMatrix();
		// Read after the camera matrix update. Code that reads Settings.ScaledRes before this
		// Start runs gets a zero vector.
		Settings.ScaledRes = tk2dCamera.inst.ScaledResolution;
		UpdateEarningsText();
	}

	public void UpdateEarningsText()
	{
		// Does nothing in scenes without the earnings text; otherwise shows Savings and pulses the
		// text to 1.2 times its size and back.
		if (transform.FindChild("LowerLeftAnchor/earnings/earningsText") != null) {
			Transform t = transform.FindChild("LowerLeftAnchor/earnings/earningsText");
			if (t != null) {
				Util.UpdateText(t.GetComponent<tk2dTextMesh>(), ScoreManager.Savings.ToString());
				iTween.ScaleBy(t.gameObject,iTween.Hash("amount",Vector3.one*1.2f,"time",0.3f,"looptype", "pingPongOnce"));
			}
		}
	}
	
	public void UnstoppableCoRoutine(IEnumerator coroutine)
	{
		// The coroutine belongs to this camera component, so destroying or disabling the caller's
		// object does not stop it, as long as the camera lives.
		StartCoroutine(coroutine);
	}
	
	public void SetBackgroundForDifficulty()
	{
		// Picks the sprite named "background" plus the last chosen difficulty number, e.g. 2 gives
		// "background2"; setting white removes the black tint from Start.
		string bgString = PlayerSafePrefs.GetInt(Settings.LastChosenDifficultyKey).ToString();
		SetBackgroundForTransform(bgString, bg);
		SetBackgroundForTransform(bgString, bgTop);
		SetBackgroundForTransform(bgString, bgBottom);
	}
	
	public void SetPlainBackground()
	{
		// An empty postfix selects the plain "background" sprite.
		SetBackgroundForTransform(string.Empty, bg);
		SetBackgroundForTransform(string.Empty, bgTop);
		SetBackgroundForTransform(string.Empty, bgBottom);
	}

	private void SetBackgroundForTransform(string postfix, Transform trans)
	{
		if (trans != null) {
			tk2dBaseSprite sprite = trans.GetComponent<tk2dBaseSprite>();
			sprite.spriteId = sprite.GetSpriteIdByName("background"+postfix);
			sprite.color = Color.white;
		}
	}
	
	private void SetTransColor(Transform t, Color c)
	{
		if (t != null) {
			t.GetComponent<tk2dBaseSprite>().color = c;
		}
	}
}

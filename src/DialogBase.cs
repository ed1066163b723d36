/*
 * Base for pop-up dialogs: registers with DialogManager, hides by moving far off-screen and shows
 * by moving back to the origin, toggles the View's dialog background, and dismisses itself when a
 * click both starts and ends outside its collider.
 */
using UnityEngine;

public class DialogBase : MonoBehaviourEx {
	
	bool weveMouseDownedSinceDialogWasUp = false;
	public bool isShowing = true;
	
	public virtual void Start() {
		DialogManager.Instance.RegisterDialog(this);
		// Forced true so Hide's guard passes and really moves the dialog away at startup.
		isShowing = true;
		Hide();
		
		this.gameObject.AddComponent<BoxCollider>();
		this.GetComponent<tk2dSlicedSprite>().color = ColorUtil.Dic["dialogBackground"];
	}
	
	public virtual void Update() {
		
		if (!isShowing) { return; }
		
		// Set by a press off the dialog and cleared only by Show, so the press that opened it
		// cannot close it; once set, any later release off the dialog hides it.
		if (!weveMouseDownedSinceDialogWasUp && Input.GetMouseButtonDown(0) 
		    && OffDialog(Input.mousePosition)) {
			weveMouseDownedSinceDialogWasUp = true;
		}
		
		if (weveMouseDownedSinceDialogWasUp && Input.GetMouseButtonUp(0)
		    && OffDialog(Input.mousePosition)) {
			Hide();
		}
		
	}
	
	bool OffDialog(Vector2 loc) {
		Ray ray = tk2dCamera.inst.camera.ScreenPointToRay(loc);
		RaycastHit hit;
		return !this.collider.Raycast(ray, out hit, 100000000f);
	}
	
	public virtual void Show() {
		if (!isShowing) {
			// put it in view
			Vector3 pos = new Vector3(0f,0f,-2f);
			transform.localPosition = pos;
			Util.SetChildButtonEnablement(this.gameObject, true);
			isShowing = true;
		}
		
		GameObject.Find("View").GetComponent<ViewScript>().ToggleDialogBackground(true);
		weveMouseDownedSinceDialogWasUp = false;
	}
	
	public virtual void Hide() {
		if(isShowing) {
			// punt it from view
			Vector3 pos = new Vector3(0f,10000f,0f);
			transform.localPosition = pos;
			Util.SetChildButtonEnablement(this.gameObject, false);
			isShowing = false;
		}
		GameObject.Find("View").GetComponent<ViewScript>().ToggleDialogBackground(false);
	}
	
}

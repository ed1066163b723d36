/*
 * Tracks each DialogBase that registers in its Start so callers can ask whether any dialog is
 * showing; the instance is fetched lazily from the tk2dCamera object and cached.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogManager : MonoBehaviour {
	private List<DialogBase> dialogs;
	List<DialogBase> Dialogs {
		get {
			if (dialogs == null ) { dialogs = new List<DialogBase>(); }
			return dialogs;
		}
	}
	
	static private DialogManager instance;
	static public DialogManager Instance {
		get {
			if (instance == null) {
				instance = tk2dCamera.inst.GetComponent<DialogManager>();
			}
			return instance;
		}
	}
	
	void Start () {
		
	}
	
	public void RegisterDialog(DialogBase dialog) {
		Dialogs.Add(dialog);
	}
	
	/// <summary>
	/// Returns false when nothing has registered.
	/// </summary>
	public bool IsAnyDialogVisible() {
		foreach (DialogBase dialog in Dialogs) {
			if (dialog.isShowing) {
				return true;
			}
		}
		return false;		
	}
	
}

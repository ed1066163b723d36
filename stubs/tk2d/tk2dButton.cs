// Stand-in for 2D Toolkit's tk2dButton (tk2d 1.x): its events fire when the host presses it.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public event ButtonHandlerDelegate ButtonPressedEvent;
	public event ButtonHandlerDelegate ButtonDownEvent;
	public event ButtonHandlerDelegate ButtonUpEvent;

	// Host-facing: a tap on the button, as tk2d reports one: down, up, then pressed.
	public void Press()
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;
		if (ButtonDownEvent != null)
			ButtonDownEvent(this);
		if (ButtonUpEvent != null)
			ButtonUpEvent(this);
		if (ButtonPressedEvent != null)
			ButtonPressedEvent(this);
	}
}

/*
 * Colors a button from the shared palette: the background sprite gets a fixed color, and the child
 * "overlay" sprite switches between its up and down colors as the tk2dButton is pressed and
 * released.
 */
using UnityEngine;

public class pictureButtonScript : MonoBehaviour 
{
    private tk2dSprite overlaySprite;
    /// <summary>
    /// Looked up once when the component is created, so the palette must already hold these keys.
    /// </summary>
    private Color startColor = ColorUtil.Dic["buttonForegroundUp"];
    private Color pushedColor = ColorUtil.Dic["buttonForegroundDown"];
    private Color buttonBackground = ColorUtil.Dic["buttonBackground"];

    // Use this for initialization
    void Start() 
    {
        overlaySprite = transform.FindChild("overlay").GetComponent<tk2dSprite>();
        overlaySprite.color = startColor;
        tk2dButton button = transform.GetComponent<tk2dButton>();

        // HACK: this isn't part of the standard theme, but we need the button UI differently
        transform.GetComponent<tk2dSprite>().color = buttonBackground;

        button.ButtonDownEvent += HandleButtonButtonDownEvent;
        button.ButtonUpEvent += HandleButtonButtonUpEvent;
	}

    void HandleButtonButtonUpEvent (tk2dButton source)
    {
        overlaySprite.color = startColor;
    }

    void HandleButtonButtonDownEvent (tk2dButton source)
    {
        overlaySprite.color = pushedColor;
    }
}

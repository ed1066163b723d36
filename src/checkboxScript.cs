/*
 * Toggle button that shows a checked or unchecked sprite and raises ValueChanged on each
 * assignment to CheckboxValue, including presses of the attached button while enabled.
 */
using System;
using UnityEngine;

public class checkboxScript : MonoBehaviour
{
    public event Action ValueChanged;
    private bool checkboxEnabled;
    private bool checkboxValue;

    void Start()
    {
        CheckboxEnabled = true;
        GetComponent<tk2dButton>().ButtonPressedEvent += (tk2dButton source) =>
        {
            if (checkboxEnabled)
                CheckboxValue = !CheckboxValue;
        };
    }

    public bool CheckboxValue
    {
        get { return checkboxValue; }
        set
        {
            checkboxValue = value;
            // Raises ValueChanged even when the value is unchanged.
            SetCheckBoxState(value);
            if (ValueChanged != null)
                ValueChanged();
        }
    }

    public bool CheckboxEnabled
    {
        get { return checkboxEnabled; }
        set 
        { 
            checkboxEnabled = value;
            // The disabled state dims the sprite to 70% and turns off the button, so presses stop
            // toggling.
            GetComponent<tk2dSprite>().color = Color.white * (checkboxEnabled ? 1.0f : 0.7f); 
            GetComponent<tk2dButton>().enabled = value;
        }
    }

    private void SetCheckBoxState(bool newState)
    {
        checkboxValue = newState;
        // Picks the sprite named checkbox_true or checkbox_false.
        string newSprite = "checkbox_" + (checkboxValue ? "true" : "false");
        GetComponent<tk2dSprite>().spriteId = GetComponent<tk2dSprite>().GetSpriteIdByName(newSprite);
    }
}

/*
 * Manages full-screen panels as one shared navigation system. Each panel registers under its
 * GameObject name in the static Panels, while the static currentPanel and panelStack track the
 * visible panel and the back history. Show pushes the outgoing panel unless told not to, then
 * switches either at once or halfway through a wash fade. doTransition sends OnDismiss to the old
 * panel and OnBeforeShow to the new one, then centres the new panel and makes it current. GoBack
 * pops the stack and shows that panel without pushing again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class panelScript : MonoBehaviourEx {
    private Vector3 leftPos;
    private Vector3 centerPos;
    public static Stack<panelScript> panelStack;
    public static Dictionary<string, panelScript> Panels;
    public static panelScript currentPanel = null;
    
    public bool IsShowing {
        get {
            return (currentPanel == this);
        }
    }
    
    private void Awake() {
        // Every panel's Awake recreates these collections, but registration happens in Start,
        // which Unity runs after the scene's Awake calls, so entries are not wiped.
        panelStack = new Stack<panelScript>();
        Panels = new Dictionary<string, panelScript>();
    }
    
    private void Start() {
        leftPos = new Vector3(-tk2dCamera.inst.ScaledResolution.x * 2, 0f, -0f);
        centerPos = new Vector3(0f, 0, transform.localPosition.z);
        // Panels wait off-screen to the left until they are shown.
        transform.localPosition = leftPos;

        Panels[gameObject.name] = this;
    }
    
    public static string CurrentPanelName {
        get {
            if (currentPanel == null) {
                return null;
            }
            else {
                return currentPanel.transform.name;
            }
        }
    }

    public void GoBack() {
        if (panelStack.Count > 0) {
            panelScript panel = panelStack.Pop();
            // skipStackSave is true so that going back does not push the panel being left, which
            // keeps the history from growing.
            panel.Show(true, true);
        }
    }
    
    public static void DeactivateOtherPanels(string caller) {
        foreach (string key in Panels.Keys) {
            if (key != caller) {
                Panels[key].gameObject.SetActive(false);
            }
        }
    }

    public void Show2() {
        Show(false, true);
    }
    
	public void Show2(bool doFade) {
        Show(false, doFade);
    }

    public void Show(bool skipStackSave, bool doFade) {
        // Leaving the main menu starts a fresh history.
        if (CurrentPanelName == "PlainMenu") {
            panelStack.Clear();
        }
        
        if (currentPanel != null && currentPanel != this) {
            currentPanel.transform.localPosition = leftPos;
            if (!skipStackSave)
                panelStack.Push(currentPanel);
        }

        gameObject.SetActive(true);
            
        if (doFade) {
            StartCoroutine(coWashTransition());
        }
        else {
            doTransition();
        }

    }
    
    private IEnumerator coWashTransition() {
        Transform wash = GameObject.Find("tk2dCamera/CenterAnchor/transitionWash").transform;

        // The wash fades in over 0.2 s, the panel switches, and the wash then fades out over 0.2
        // s.
        float delay = .2f;
        
        //make wash visible
        wash.renderer.enabled = true;

        //wash to white
        StartCoroutine(AnimUtil.coFade(wash, 0, 1, delay));

        yield return new WaitForSeconds(delay);
        doTransition();

        //un-wash to see panel
        StartCoroutine(AnimUtil.coFade(wash, 1, 0, delay));

        yield return new WaitForSeconds(delay);

        wash.renderer.enabled = false;
    }
    
    private void doTransition() {
        //dismiss the currently visible panel
        if (currentPanel != null && currentPanel != this) {
            currentPanel.SendMessage("OnDismiss", SendMessageOptions.DontRequireReceiver);
            // The main menu stays active and is only moved aside, while other outgoing panels are
            // deactivated.
            if (CurrentPanelName != "PlainMenu") {
                currentPanel.gameObject.SetActive(false);
            }
        }
        
        gameObject.SetActive(true);
        
        // OnBeforeShow is sent before currentPanel changes, so during it CurrentPanelName still
        // names the outgoing panel.
        SendMessage("OnBeforeShow", SendMessageOptions.DontRequireReceiver);
        transform.localPosition = centerPos;
        currentPanel = this;
        Metrics.CustomEvent("panel shown: " + CurrentPanelName);
    }

    public void ShowViaFade_depr() {
        if (currentPanel != null && currentPanel != this) {
            Transform t = currentPanel.transform;
            StartCoroutine(AnimUtil.coFade(t, 1, 0, 0.3f));

            ExecuteAfter(0.3f, () => {
                t.localPosition = leftPos;
            });

            if (CurrentPanelName != "PlainMenu") {
                currentPanel.gameObject.SetActive(false);
            }
        }

        gameObject.SetActive(true);
        SendMessage("OnBeforeShow", SendMessageOptions.DontRequireReceiver);
        transform.localPosition = centerPos;
        currentPanel = this;
    }
}

using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class teacherScript : MonoBehaviourEx {
    private ViewScript view;

    // hand
    private Transform handTrans;

    /* on : Show me! button
     * injectMove : should the game continue
     *      or stop
     * isShowingSteps : locked until UpdateHintCountText
     *      is called
     */
    private bool injectMove;
    private bool isShowingSteps;

    // references to the hint buttons
    private GameObject hintButtons;

    // level solution solution array
    private string[] steps;
    // position in array
    private int hintPos;

    /* INITIALIZATION
     *-----------------------------
     */
    void Start() {
        // update references
        view = GetComponent<ViewScript>();
        handTrans = transform.FindChild("hand");
        handTrans.FindChild("sprite").renderer.enabled = false;

        // initialize buttons
        hintButtons = GameObject.Find("hintButtons");
        hintButtons.SetActive(false);
        AnimUtil.SetAlpha(hintButtons.transform, 0f);

        // Disabled until ShowHint, so Update does not poll input outside hint mode.
        enabled = false;
    }


    /* PUBLIC INTERFACE
     *-----------------------------
     */
    public void ShowHint() {
        enabled = true;
        UpdateHintButtonVisibility(true);

        // enable it
        StartCoroutine(coShowHint());

        iTweenExtensions.ScaleBy(GameObject.Find("showingHintsText"), Vector3.one * 1.2f, 0.6f, 0f, EaseType.easeOutBack, LoopType.pingPong);
    }

    private IEnumerator coShowHint() {
        // Hints only replay from the starting layout. Once the player has moved, the solution
        // steps would no longer apply, so nothing is set up and taps are not polled.
        if (view.MoveCount > 0) { enabled = false; yield break; }

        // show the game controls
        SendMessage("UpdateHudButtonState");

        // true lets us manipulate level
        injectMove = true;

        // display the solution
        steps = listManager.CurrentLevel.Solution.Split('|');

        // hint position starts at 0.
        hintPos = 0;
        // Cleared here so that input handlers are accepted again after the previous sequence
        // locked them.
        isShowingSteps = false;
        UpdateHintCountText();
    }

    void ExitHintModeHandler() {
        // can't hide hints while they are being taught
        if (isShowingSteps)
            return;

        // hide the hints
        UpdateHintButtonVisibility(false);

        // state
        view.isHinting = false;

        // stop checking for input
        enabled = false;

        // stop the text blink
        iTween.Stop(GameObject.Find("showingHintsText"));

        // set the game play control
        view.SetGameState(GameState.playing);

        // this should make the player count come back
        StartCoroutine(AnimUtil.coFade(GameObject.Find("TopCenterAnchor").transform, 0f, 1f, 0.5f));
    }

    // respond to input message
    void ShowNextHintHandler() {
        // nothing to do at the end of hints
        if (isShowingSteps)
            return;

        // Guards the step index. Once the index reaches the end, UpdateHintCountText has set the
        // lock and scheduled a reload.
        if (hintPos >= steps.Length)
            return;

        iTweenExtensions.ScaleTo(hintButtons.transform.FindChild("tapPromptText").gameObject, Vector3.one * 1.2f,
            0.3f, 0);
        iTweenExtensions.ScaleTo(hintButtons.transform.FindChild("tapPromptText").gameObject, Vector3.one, 0.3f,
            0.3f);

        // kick off the coroutine
        StartCoroutine(coShowHintMove(steps[hintPos]));

        // update hint count
        hintPos++;
    }

    void UpdateHintCountText() {
        if (hintPos < steps.Length) {
            // Shown as 1-based. For example, hintPos 0 of 3 steps displays "1 of 3".
            var text = string.Format("{0} of {1}", hintPos + 1, steps.Length);
            Util.UpdateText(hintButtons.transform.FindChild("tapPromptText").GetComponent<tk2dTextMesh>(), text);
        }
            // done
        else {
            // Left locked on purpose, so taps and exit are ignored until the level reloads.
            isShowingSteps = true;
            // reload the level after 1 second
            ExecuteAfter(1f, () => {
                view.LoadClearThenDrawLevel();
            });
        }
    }

    // show hint buttons
    void UpdateHintButtonVisibility(bool show) {
        if (show) {
            hintButtons.SetActive(true);
            StartCoroutine(AnimUtil.coFade(hintButtons.transform, 0f, 1f, 0.3f));
        } else {
            StartCoroutine(AnimUtil.coFade(hintButtons.transform, 1f, 0f, 0.3f));
            // Deactivation waits for the 0.3s fade, otherwise the buttons would vanish before
            // fading.
            ExecuteAfter(0.3f, () => { hintButtons.SetActive(false); });
        }
    }

    public IEnumerator coShowHintMove(string step) {
        
        // Locks input for the whole replay so taps cannot start overlapping steps.
        isShowingSteps = true;

        // visual stuff
        view.SetGameState(GameState.teaching);

        handTrans.localPosition = Vector3.zero;
        var spriteTrans = handTrans.FindChild("sprite");
        spriteTrans.renderer.enabled = true;

        // parse next move
        var tokens = step.Split(':');
        // Only logs a missing entity. The lookup below still runs and will throw for an unknown
        // key.
        if (!view.gm.entities.ContainsKey(tokens[0])) {
            Metrics.CustomEvent(string.Format("DEBUG: Level: {0}, step: {1}", listManager.CurrentLevel.Id, step));
        }

        var ent = view.gm.entities[tokens[0]] as SnakeEntity;
        var snakeTrans = transform.FindChild(ent.Name);

        // start hand at snake position
        handTrans.localPosition = snakeTrans.localPosition;

        // fade in
        yield return StartCoroutine(AnimUtil.coFade(spriteTrans, 0f, 1f, 0.1f));

        var dir = GridManager.GetDirFromString(tokens[1]);
        yield return StartCoroutine(doFlick(ent, dir));

        spriteTrans.renderer.enabled = false;

        // update UI
        isShowingSteps = false;

        // only update this when it's hint mode
        // it will be 'false' when it's not hint mode
        if (injectMove) {
            UpdateHintCountText();
        }
    }

    public IEnumerator doFlick(SnakeEntity ent, Dir dir) {
        // One grid offset becomes 100 local units of hand travel.
        var offset = GridManager.GetOffsetFromDir(dir) * 100;
        Vector3 movement = new Vector3(offset.x, offset.y, 0f);
        var localPos = handTrans.localPosition;

        // move to location
        yield return StartCoroutine(AnimUtil.coMove(handTrans, localPos + movement, 0.2f));

        // move the snake
        if (injectMove)
        view.TryMoveSnake(ent, dir);

        // fade hand out
        StartCoroutine(AnimUtil.coFade(handTrans, 1f, 0f, 0.3f));

        // finish move and remove indicator
        yield return StartCoroutine(AnimUtil.coMove(handTrans, localPos + 0.3f * movement, 0.3f));
    }

    void Update() {
        if (Input.touches.Length != 0 || Input.GetMouseButtonUp(0))
            HandleInput();
    }

    void HandleInput() {
        // hackfix from InputUtil
        var phase = TouchPhase.Canceled;
        if (Input.touches.Length > 0) {
            phase = Input.touches[0].phase;
        } else if (Input.GetMouseButtonUp(0)) {
            phase = TouchPhase.Ended;
        }

        if (phase == TouchPhase.Ended) {
            var ray = tk2dCamera.inst.camera.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            var endButton = GameObject.Find("endButton");
            // Taps on the end button are excluded so exiting does not also advance a hint.
            var hitEndButton = endButton.collider.Raycast(ray, out hit, 1e+08f);
            // hit end button does not hit whole screen area
            if (!hitEndButton) {
                ShowNextHintHandler();
            }
        }
    }
}

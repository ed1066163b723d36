/*
 * Plays the scripted first-level tutorial as one coroutine. A fox slides in and says two localized
 * lines while a rock pile crosses the screen, then slides off as the level is brought in. After
 * the avatar enters, a text box and a goal label appear, and a hand sprite acts out the first
 * solution step. Then all six created objects are destroyed and the playing state returns. Start
 * must run first, since it caches the view, hand and avatar that the coroutines use; coTeachSteps
 * and doFlick share the hand transform.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class tutorialScript : MonoBehaviour {
    private ViewScript view;
    private Transform handTrans;

    private avatarController avatar;


    void Start() {
        view = GetComponent<ViewScript>();
        handTrans = transform.FindChild("hand");
        handTrans.FindChild("sprite").renderer.enabled = false;

        avatar = GameObject.Find("adude").GetComponent<avatarController>();
    }

    /// <summary>
    /// Enables the component before starting coTutorial, which disables it again when it finishes.
    /// </summary>
    public void ShowTutorial() {
        enabled = true;
        StartCoroutine(coTutorial());
    }

    private IEnumerator coTutorial() {

        var foxGO = Instantiate(Resources.Load("fox")) as GameObject;
        var foxTrans = foxGO.transform;
        // Parenting to CenterAnchor makes local x 0 the screen center, and the slide targets below
        // depend on that.
        foxTrans.parent = GameObject.Find("CenterAnchor").transform;
        var foxSprite = foxGO.GetComponent<tk2dAnimatedSprite>();

        var rockpileGO = Instantiate(Resources.Load("rockpile")) as GameObject;
        var rockpileTrans = rockpileGO.transform;
        rockpileTrans.parent = GameObject.Find("CenterAnchor").transform;
        rockpileTrans.localPosition = new Vector3(tk2dCamera.inst.ScaledResolution.x + 100, -100f, 0f);

        float duration = 0.9f;
        // With a scaled width of 640, the fox starts at x 704, just past the right edge; sliding
        // by -704 lands it at x 0.
        var offscreenX = tk2dCamera.inst.ScaledResolution.x + 64;
        foxTrans.localPosition = new Vector3(offscreenX, -311f, -1f);

        // go
        foxSprite.FlipX();
        foxSprite.Play("side");
        audioMgr.inst.PlayAudio("avatarSlideClip");

        var accessoryPos = foxTrans.FindChild("Sprite").transform.localPosition;
        // The accessory sprite is shifted 46 units during the slide, and the tween's completion
        // callback puts it back.
        foxTrans.FindChild("Sprite").transform.localPosition = accessoryPos + new Vector3(46,0,0);

        iTweenExtensions.MoveByLocal(
            foxGO,
            new Vector3(-offscreenX, 0f, 0f),
            duration,
            0f,
            EaseType.easeOutCubic,
            o => { foxTrans.FindChild("Sprite").transform.localPosition = accessoryPos; });
        yield return new WaitForSeconds(duration);

        // talk
        foxSprite.Play("talk");
        // Undoes the flip made before the slide-in.
        foxSprite.FlipX();

        // text
        var messageGO = Instantiate(Resources.Load("Text")) as GameObject;
        var messageTrans = messageGO.transform;
        messageTrans.parent = foxTrans.parent;
        messageTrans.localPosition = new Vector3(0f, -460f, -1f);
        var messageText = messageTrans.GetComponent<tk2dTextMesh>();
        messageText.color = ColorUtil.Dic["tutorialText"];
        messageText.LineSpacing = 2;
        messageText.Commit();

        // Alpha is set to zero first so the new text fades in rather than popping.
        AnimUtil.SetAlpha(messageTrans, 0f);
        Util.UpdateText(messageText, Loc.T("$tutorial.message1|Hi, I am franz!"), 0.9f);
        StartCoroutine(AnimUtil.coFade(messageTrans, 0f, 1f, 0.3f));


        yield return new WaitForSeconds(1.5f);

        // rockpile enters
        var rockEnterTarget = new Vector3(0f, rockpileTrans.localPosition.y, 0f);
        // Keeps the pile's height and brings it to the center of the screen.
        iTweenExtensions.MoveToLocal(
            rockpileGO,
            rockEnterTarget,
            duration,
            0f,
            EaseType.easeOutQuint,
            o => {});
        audioMgr.inst.PlayAudio("piecePlaceClip");
        // The old line fades out before its text is swapped, and the new line then fades in.
        yield return StartCoroutine(AnimUtil.coFade(messageTrans, 1f, 0f, 0.3f));

        Util.UpdateText(messageText, Loc.T("$tutorial.message2|Help me get my rock home!"), 0.7f);
        foxSprite.Play("talk");
        yield return StartCoroutine(AnimUtil.coFade(messageTrans, 0f, 1f, 0.3f));

        yield return new WaitForSeconds(1.4f);

        // exit rockpile
        foxSprite.Play("idle");
        // Mirrors the entry side: the pile leaves past the left edge by the same 100 units it
        // started beyond the right edge.
        var rockExitTarget = new Vector3(-tk2dCamera.inst.ScaledResolution.x - 100, rockpileTrans.localPosition.y, 0f);
        iTweenExtensions.MoveToLocal(
            rockpileGO,
            rockExitTarget,
            0.4f,
            0f,
            EaseType.easeOutBack,
            o => {});
        audioMgr.inst.PlayAudio("piecePlaceClip");
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForSeconds(0.2f);

        // clear the text
        StartCoroutine(AnimUtil.coFade(messageTrans, 1f, 0f, 0.3f));
        // go. showing the level behind.
        foxSprite.Play("side");
        audioMgr.inst.PlayAudio("avatarSlideClip");
        // Flipped for the exit slide, which moves the fox by another -offscreenX, past the left
        // edge; the completion callback flips it back.
        foxSprite.FlipX();
        iTweenExtensions.MoveByLocal(
            foxGO,
            new Vector3(-offscreenX, 0f, 0f),
            duration, 
            0f,
            EaseType.easeOutCubic,
            o => {
                foxSprite.FlipX();
            });


        // this reduces the animations running at the same time.
        // and prevents the fade in level conflicting with 
        // the hint flip that happens once the move happens.
        view.BringLevelIn();

        yield return new WaitForSeconds(0.8f); // make this shorter if the fade happens quickly
        avatar.DoAction(avatarController.FoxAction.enter_slide);
        yield return new WaitForSeconds(0.5f);
        avatar.TimerEnabled = false;
        yield return new WaitForSeconds(0.3f);

        // turn off timer display
        AnimUtil.SetAlpha(GameObject.Find("TopCenterAnchor/ProgressIndicator").transform, 0f);

        // first message box
        GameObject textBoxGO = (GameObject) GameObject.Instantiate(Resources.Load("graybox"));
        var textBoxTrans = textBoxGO.transform;
        textBoxTrans.parent = foxTrans.parent;

        textBoxTrans.localPosition = new Vector3(50f, -430f, 0f);
        // The sliced sprite is stretched to 40 by 6 to form the message box.
        textBoxTrans.GetComponent<tk2dSlicedSprite>().scale = new Vector3(40f, 6f, 0f);
        var textGO = textBoxTrans.FindChild("text").gameObject;
        textGO.transform.parent = textBoxTrans;
        // A slightly negative z keeps the text in front of the box.
        textGO.transform.localPosition = new Vector3(0, 0, -0.1f);
        var text = textGO.GetComponent<tk2dTextMesh>();

        float messageDelay = 1f;
        var messages = new string[] {
            "$tutorial.message5|Swipe the rock to the goal,\nlike this..."
        };

        // Each message replaces the box text and fades it in while the avatar talks; the first
        // waits messageDelay and later ones wait one second.
        for (int i = 0; i < messages.Length; i++) {
            if (messageText.color.a == 1) {
                yield return StartCoroutine(AnimUtil.coFade(textGO.transform, 1f, 0f, 0.3f));
            }
            Util.UpdateText(text, Loc.T(messages[i]), 0.45f);
            StartCoroutine(AnimUtil.coFade(textGO.transform, 0f, 1f, 0.3f));
            avatar.DoAction(avatarController.FoxAction.talk);
            if (i == 0)
                yield return new WaitForSeconds(messageDelay);
            else
                yield return new WaitForSeconds(1f);
        }

        var goalLabel = Instantiate(Resources.Load("ArrowLabel")) as GameObject;
        var goalText = goalLabel.transform.FindChild("text").GetComponent<tk2dTextMesh>();
        Util.UpdateText(goalText, Loc.T("$tutorial.goal|goal!"), 0.7f);
        // Parented to this transform so that goal_1's local position can be copied; z -2 draws the
        // label over the board.
        goalLabel.transform.parent = transform;

        var pos = transform.FindChild("goal_1").localPosition;
        pos.z = -2;
        goalLabel.transform.localPosition = pos;
        yield return StartCoroutine(AnimUtil.coFade(goalLabel.transform, 0f, 1f, 0.3f));


        yield return new WaitForSeconds(0.3f);


        // Solution steps are separated by '|', each in entity:direction form, and only the first
        // step is acted out here.
        var steps = listManager.CurrentLevel.Solution.Split('|');
        yield return StartCoroutine(coTeachSteps(steps[0]));


        // fade out stuff
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(AnimUtil.coFade(goalLabel.transform, 1f, 0f, 0.3f));
        yield return StartCoroutine(AnimUtil.coFade(textBoxTrans, 1f, 0f, 0.3f));

        yield return new WaitForSeconds(0.2f);

        // Returns control to the player after coTeachSteps set the teaching state.
        view.SetGameState(GameState.playing);

        // destroy message things.
        Destroy(textGO);
        // Removes all six objects the tutorial created.
        Destroy(textBoxGO);
        Destroy(foxGO);
        Destroy(messageGO);
        Destroy(goalLabel);
        Destroy(rockpileGO);

        // release control
        enabled = false;
    }

    /// <summary>
    /// Places the hand on the entity named in the step and fades it in over 0.5 seconds. It then
    /// runs doFlick, waits 0.2 seconds and hides the hand sprite. The view stays in the teaching
    /// state for the caller to change.
    /// </summary>
    public IEnumerator coTeachSteps(string step) {
        view.SetGameState(GameState.teaching);
        var spriteTrans = handTrans.FindChild("sprite");
        spriteTrans.renderer.enabled = true;

        var tokens = step.Split(':');
        var ent = view.gm.entities[tokens[0]] as SnakeEntity;
        var snakeTrans = transform.FindChild(ent.Name);
        var snakePos = snakeTrans.localPosition;
        handTrans.localPosition = snakePos;

        // fade in
        yield return StartCoroutine(AnimUtil.coFade(spriteTrans, 0f, 1f, 0.5f));

        var dir = GridManager.GetDirFromString(tokens[1]);

        yield return StartCoroutine(doFlick(ent, dir));

        // wait a moment
        yield return new WaitForSeconds(0.2f);

        spriteTrans.renderer.enabled = false;
    }

    /// <summary>
    /// Acts out a swipe: the hand moves by the grid offset scaled by 100 in 0.2 seconds, then fades
    /// out while easing back to 30 percent of that movement. For an offset of (1, 0) it goes from x
    /// to x+100 and then to x+30. No move is applied to the level, so only the hand moves.
    /// </summary>
    public IEnumerator doFlick(SnakeEntity ent, Dir dir) {
        var offset = GridManager.GetOffsetFromDir(dir) * 100;
        Vector3 movement = new Vector3(offset.x, offset.y, 0f);
        var localPos = handTrans.localPosition;

        // move to location
        yield return StartCoroutine(AnimUtil.coMove(handTrans, localPos + movement, 0.2f));

        // fade hand out
        StartCoroutine(AnimUtil.coFade(handTrans, 1f, 0f, 0.3f));
        // The fade started above is not awaited, so it runs during this 0.3 second pull-back.
        yield return StartCoroutine(AnimUtil.coMove(handTrans, localPos + 0.3f * movement, 0.3f));
    }
}

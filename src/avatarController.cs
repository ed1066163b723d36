/*
 * Animates a character sprite through entrances and exits, short praise animations picked at
 * random by weight, and sleep when the user is idle. DoAction is the entry point. currentAction
 * gates it, so only enter, exit and idle requests can interrupt a running action. Each timed
 * action ends in FinishAction, which resets the transform, plays idle and picks the next idle
 * wait. Update, while TimerEnabled, starts a praise action or sleep once that wait runs out. Start
 * shrinks the avatar to zero scale, so an enter action is what makes it appear.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class avatarController : MonoBehaviourEx
{
    private float baseScale;
    private tk2dAnimatedSprite animSprite;

    private tk2dAnimatedSprite zzzsAnimSprite;

    /// <summary>
    /// Rest position that FinishAction restores and the slide-in entrance ends at.
    /// </summary>
    private Vector3 startPos;

    private FoxAction currentAction;

    /// <summary>
    /// Relative chance of each praise action; sumOfWeights holds their total.
    /// </summary>
    private Dictionary<FoxAction, int> praiseActionWeights;
    private int sumOfWeights;

    private double timeWentIdle;
    /// <summary>
    /// Seconds to stay idle before the next action; 0 until the first FinishAction.
    /// </summary>
    private float idleTimeout;

    public enum FoxAction
    {
        // DO NOT CHANGE THESE VALUES! they correspond to animation names
        idle = 0,
        smile= 1,
        clap = 2,
        sleep = 3,
        enter_scale = 4,
        enter_slide = 5,
        enter_teacher = 6,
        exit = 7,
        exit_instant = 8,
        wave = 9,
        handstand = 10,
        eyebrows = 11,
        wink = 12,
        thumbsup = 13,
        talk = 14
    }

    /// <summary>
    /// Last three praise actions, which are excluded from the next random pick.
    /// </summary>
    Queue<FoxAction> recentlyPerformedActions;

    double timeOfLastUserInput;
    /// <summary>
    /// Read once when the component is created; compared in seconds against the time since the last
    /// click.
    /// </summary>
    private int sleepTimeout = Settings.GetVal<int>("AvatarSleepTimeout");

    bool timerEnabled; 
    /// <summary>
    /// Setting it in either direction restarts the idle wait from now.
    /// </summary>
    public bool TimerEnabled
    {
        get { 
            return timerEnabled;
        }
        set 
        {
            timeWentIdle = Time.time;
            timerEnabled = value;
        }
}

    void Start()
    {
        baseScale = transform.localScale.x;
        transform.localScale = Vector3.zero;
        animSprite = transform.GetComponent<tk2dAnimatedSprite>();
        zzzsAnimSprite = transform.FindChild("zzzs").GetComponent<tk2dAnimatedSprite>();
        StopZZZs();

        // Weights total 21, so e.g. eyebrows is picked with chance 5/21 and handstand with 1/21.
        praiseActionWeights = new Dictionary<FoxAction, int>();
        praiseActionWeights.Add(FoxAction.handstand, 1);
        praiseActionWeights.Add(FoxAction.wave, 2);
        praiseActionWeights.Add(FoxAction.eyebrows, 5);
        praiseActionWeights.Add(FoxAction.wink, 3);
        praiseActionWeights.Add(FoxAction.thumbsup, 5);
        praiseActionWeights.Add(FoxAction.smile, 5);

        sumOfWeights = 0;
        foreach (var weight in praiseActionWeights.Values)
            sumOfWeights += weight;

        startPos = transform.localPosition;
        recentlyPerformedActions = new Queue<FoxAction>();
    }

    public void DoRandomPraiseAction()
    {
        // Stays null until Start has run, so a call before then is logged and ignored.
        if (praiseActionWeights == null)
        {
            Debug.LogError("it happened again :-(");
            return;
        }

        // Cumulative pick: randomValue in [0, 21) lands on the first key whose running total
        // exceeds it, so each action's chance is its weight over the sum, whatever order the keys
        // come in.
        int randomValue = UnityEngine.Random.Range(0, sumOfWeights);
        int runningTotal = 0;
        FoxAction chosenAction = FoxAction.idle;
        foreach (FoxAction action in praiseActionWeights.Keys)
        {
            runningTotal += praiseActionWeights[action];
            if(randomValue < runningTotal)
            {
                chosenAction = action;
                break;
            }
        }

        // An action among the last three is rerolled by recursion; with six actions and at most
        // three excluded, a free one always exists.
        if (recentlyPerformedActions.Contains(chosenAction))
        {
            DoRandomPraiseAction();
        }
        else
        {
            DoAction(chosenAction);
            // Queued even if DoAction drops it because another action is running.
            recentlyPerformedActions.Enqueue(chosenAction);

            while(recentlyPerformedActions.Count > 3)
                recentlyPerformedActions.Dequeue();
        }
    }

    public void DoAction(FoxAction action)
    {
        // While an action runs, only idle, enter_* and exit_* requests get through, matched by
        // enum name prefix; every other request is dropped.
        if (currentAction != FoxAction.idle &&
            !action.ToString().StartsWith("exit") &&
            !action.ToString().StartsWith("enter") &&
            action != FoxAction.idle)
            return;

        currentAction = action;

        switch(action)
        {
            case FoxAction.idle:
                FinishAction();
                break;
            case FoxAction.enter_scale:
                DoEnterScale();
                break;
            case FoxAction.enter_slide:
                DoEnterSlide();
                break;
            case FoxAction.enter_teacher:
                DoEnterTeacher();
                break;
            case FoxAction.exit:
                DoExit();
                break;
            case FoxAction.exit_instant:
                DoExitInstant();
                break;
            case FoxAction.clap:
                DoClap();
                break;
            case FoxAction.wave:
                DoWave();
                break;
            case FoxAction.handstand:
                DoHandstand();
                break;
            case FoxAction.eyebrows:
                DoEyebrows();
                break;
            case FoxAction.wink:
                DoWink();
                break;
            case FoxAction.talk:
                DoTalk();
                break;
            case FoxAction.sleep:
                DoSleep();
                break;
            case FoxAction.smile:
            case FoxAction.thumbsup:
                DoGeneric(action);
                break;
            // Reached only by values outside the named members.
            default:
                Debug.LogWarning("unrecognized action: " + action);
                FinishAction();
                break;
        }
    }

    void DoEnterScale()
    {
        StopZZZs();
        float totalTime = .4f;
        // Grows from the current scale, zero after Start, to baseScale with an overshooting ease
        // over 0.4 s, then returns to idle.
        gameObject.ScaleTo(Vector3.one * baseScale, totalTime, 0, EaseType.easeOutBack, (o) => FinishAction());
    }

    void DoEnterSlide()
    {
        StopZZZs();
        float totalTime = .5f;
        // Unlike the scale entrance, this sets unit scale, then places the avatar 200 units left
        // of startPos and slides it back over 0.5 s.
        transform.localScale = Vector3.one;
        transform.localPosition = startPos - new Vector3(200, 0, 0);

        animSprite.Play("side");
        audioMgr.inst.PlayAudio("avatarSlideClip");

        // The accessory's position is saved and put back when the slide ends.
        Vector3 accessoryPos = animSprite.transform.FindChild("accessory").transform.localPosition;
        animSprite.transform.FindChild("accessory").transform.localPosition = accessoryPos;
        gameObject.MoveByLocal(new Vector3(200, 0, 0), totalTime, 0, EaseType.easeOutQuad,
            (o) => {
                animSprite.transform.FindChild("accessory").transform.localPosition = accessoryPos;
                FinishAction(); }
            );
    }

    void DoEnterTeacher()
    {
        animSprite.Play("teacher");
        StopZZZs();
        float totalTime = .4f;
        // No completion callback: currentAction stays enter_teacher, so the idle timer and praise
        // actions stay blocked until an enter, exit or idle action arrives.
        gameObject.ScaleTo(Vector3.one * baseScale, totalTime, 0, EaseType.easeOutBack);
    }

    void DoExit()
    {
        // Shrinks to zero over 0.3 s; like the teacher entrance it never calls FinishAction, so
        // the state stays exit.
        StartCoroutine(AnimUtil.coScale(transform, baseScale, 0, .3f));
        StopZZZs();
    }

    void DoExitInstant()
    {
        transform.localScale = Vector3.zero;
        StopZZZs();
        // Returns the state to idle while the scale stays at zero; FinishAction does not touch
        // scale.
        FinishAction();
    }

    void DoGeneric(FoxAction action)
    {
        float totalTime = 1;
        // Plays the animation named after the enum member, which is why those names must match,
        // and ends after 1 s.
        animSprite.Play(action.ToString());
        ExecuteAfter(totalTime, () => FinishAction());
    } 

    void DoWink()
    {
        float totalTime = .2f;
        animSprite.Play("wink");
        ExecuteAfter(totalTime, () => FinishAction());
    }

    void DoTalk()
    {
        float totalTime = 1;
        animSprite.Play("talk");
        ExecuteAfter(totalTime, () => FinishAction());
    }

    void DoClap()
    {
        Vector3 accessoryPos = animSprite.transform.FindChild("accessory").transform.localPosition;
        // Lowers the accessory 2 units for the clap and restores it when the action ends.
        animSprite.transform.FindChild("accessory").transform.localPosition = accessoryPos + new Vector3(0, -2, 0);
        float totalTime = 1;
        animSprite.Play("clap");
        ExecuteAfter(totalTime, 
            () => {
                animSprite.transform.FindChild("accessory").transform.localPosition = accessoryPos;
                FinishAction();
            }
        );
    }

    void DoEyebrows()
    {
        float totalTime = .5f;
        animSprite.Play("eyebrows");
        ExecuteAfter(totalTime, () => FinishAction());
    }

    void DoHandstand()
    {
        float totalTime = 2;
        float rotateVal = .5f;
        // Tilts and shifts left over 0.3 s, starts the wobble at 0.1 s, tips back between 1.7 and
        // 2.0 s, shows idle at 1.8 s and finishes at 2 s; FinishAction then snaps position and
        // rotation to rest.
        gameObject.RotateBy(new Vector3(0, 0, -rotateVal), .3f, .0f);
        gameObject.MoveBy(new Vector3(-20, 0, 0), .3f, .0f);
        ExecuteAfter(.1f, () =>
            {
                animSprite.Play("handstand_wobble");
            }
        );
        gameObject.RotateBy(new Vector3(0, 0, rotateVal), .3f, 1.7f);
        gameObject.MoveBy(new Vector3(20, 0, 0), .3f, 1.7f);
        ExecuteAfter(1.8f, () => 
            {
                animSprite.Play("idle");
            }
        );
        ExecuteAfter(totalTime, () => FinishAction());
    }

    void DoWave()
    {
        float totalTime = .5f;
        animSprite.Play("wave");
        
        // Ping-pong bob of 10 units with each leg taking half the total time; the loop only ends
        // when FinishAction stops all tweens on this object.
        iTween.MoveBy(gameObject, iTween.Hash("y",10, "time", totalTime / 2, "looptype", "pingpong", "easetype", 
                                              "easeinoutexpo"));
        ExecuteAfter(totalTime, () => FinishAction());
    }

    void FinishAction()
    {
        // Stopping tweens first keeps a looping or unfinished tween from moving the avatar after
        // the reset.
        iTween.Stop(gameObject);
        transform.localPosition = startPos;
        transform.localEulerAngles = Vector3.zero;
        StopZZZs();
        animSprite.Play("idle");
        currentAction = FoxAction.idle;
        // The next wait is the configured interval plus or minus up to 1 s, e.g. 10 gives 9 to 11
        // s.
        idleTimeout = Settings.GetVal<int>("AvatarActionInterval") + 
            UnityEngine.Random.Range(-1.0f, 1.0f);
        timeWentIdle = Time.time;
    }

    void DoSleep()
    {
        // No timed end: sleep lasts until a click in Update or an enter, exit or idle action.
        animSprite.Play("sleep");
        zzzsAnimSprite.transform.renderer.enabled = true;
        zzzsAnimSprite.Play();
    }

    void StopZZZs()
    {
        zzzsAnimSprite.transform.renderer.enabled = false;
        zzzsAnimSprite.Stop();
    }

    void Update()
    {
        if (!TimerEnabled)
            return;
        
        // A click records user activity and wakes a sleeping avatar.
        if (Input.GetMouseButtonDown(0))
        {
            timeOfLastUserInput = Time.time;
            if (currentAction == FoxAction.sleep)
                FinishAction();
        }
        
        if (currentAction == FoxAction.idle)
        {            
            // Once idle longer than idleTimeout, the avatar sleeps if there has been no click for
            // sleepTimeout seconds and otherwise does a praise action. Since timeOfLastUserInput
            // starts at 0, sleep wins whenever no click has happened and Time.time exceeds
            // sleepTimeout.
            if (Time.time - timeWentIdle > idleTimeout)
            {
                if (Time.time - timeOfLastUserInput > sleepTimeout)
                    DoAction(FoxAction.sleep);
                else 
                    DoRandomPraiseAction();
            }
        }
    }

    void OnApplicationFocus()
    {
        // Takes no focus flag, so each call enables the timer and restarts the idle wait.
        TimerEnabled = true;
    }
}

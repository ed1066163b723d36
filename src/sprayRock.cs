using System;
using UnityEngine;

// this component is on the rock objects that animate
// on the title screen.
public class sprayRock : MonoBehaviour {

    // control points
    private double startTime;
    private Vector3 vel;
    /// <summary>
    /// Gravity in local units per second squared, pointing downward.
    /// </summary>
    private readonly Vector3 acc = new Vector3(0f,-1000f,0f);
    private Vector3 ang = Vector3.zero;
    private float angularVel;
    
    // how long it stays alive.
    private float lifeTime = 1f;

    /// <summary>
    /// Can be called on a rock that is already flying. Stopping coroutines cancels the old fade, so
    /// the new one starts from full alpha.
    /// </summary>
    public void Begin(Color color, Dir dir) {
        // this stops the fade coroutine.
        StopAllCoroutines();
        // sets this on.
        gameObject.SetActive(true);

        startTime = Time.time;
        transform.localPosition = Vector3.zero;
        GetComponent<tk2dSprite>().color = color;
        // The integer overload is used, so the spin is a whole number of degrees per second in
        // [-950, 950).
        angularVel = UnityEngine.Random.Range(-950, 950);

        // pick speed / acc for Vector.up
        var upVel = UnityEngine.Random.Range(200f, 500f);
        // pick speed for horizontal
        switch (dir) {
            case Dir.w:
                vel = new Vector3(UnityEngine.Random.Range(-300f, 0f), upVel, 0f);
                break;
            case Dir.n:
                vel = new Vector3(UnityEngine.Random.Range(-200f, 200f), upVel, 0f);
                break;
            case Dir.e:
                vel = new Vector3(UnityEngine.Random.Range(0f, 300f), upVel, 0f);
                // North and south share the same symmetric spread. Only west and east bias the
                // horizontal drift.
                break;
            case Dir.s:
                vel = new Vector3(UnityEngine.Random.Range(-200f, 200f), upVel, 0f);
                break;
        }

        // The fade length equals lifeTime, so the rock reaches zero alpha just as FixedUpdate
        // deactivates it.
        StartCoroutine(AnimUtil.coFade(transform, 1f, 0f, lifeTime));
    }

    void FixedUpdate() {
        // t is time since it started. 
        var t = (float)(Time.time - startTime);
        if (t > lifeTime) {
            // time is up, turn off.
            gameObject.SetActive(false);
        } else {
            // something interesting with the physics.
            transform.localPosition = (t * vel + 0.5f*acc*t*t);
            ang.Set(0f, 0f, t*angularVel);
            transform.localEulerAngles = ang;
        }
    }

}

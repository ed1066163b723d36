/*
 * Vertical scroll area that flings a "slidingPanel" child with touch or mouse, with no items or
 * selection. Initialize sizes the hit collider and sets the scroll range. Update turns each
 * release of a press that began on the collider into a velocity, and FixedUpdate moves the panel
 * with drag and a bounce past either end. Both run only while this object sits exactly at its
 * parent's local origin.
 */
using UnityEngine;

public class ScrollPanel : MonoBehaviour
{
    private Vector3 startLocation = Vector3.zero;
    private double touchStartTime;

    private float yVel;
    private float drag = 0.9f;
    private float topLimit;

    private float velocityAdjustor = 1.0f;

    private float bounce = 50;
    private float maxBounceVel = 500;
    
    private Transform panelTrans;
    private float panelHalfHeight;
    private float startPosition;

    private BoxCollider boxCollider;

    private bool isLegitTouch; // for when we click on a panel and drag out of that panel. ugly, but works.

    /// <summary>
    /// topLimit comes from the caller; the top resting position is panelHalfHeight, 80% of the y
    /// extent.
    /// </summary>
    public void Initialize(Vector3 extents, float topLimit)
    {
        panelTrans = transform.FindChild("slidingPanel");
        Util.DestroyChildren(panelTrans);

        panelHalfHeight = extents.y * 0.8f;
        if (boxCollider == null)
            boxCollider = gameObject.AddComponent<BoxCollider>();

        boxCollider.extents = new Vector3(extents.x, extents.y, 0.1f);

        this.topLimit = topLimit;
        startPosition = panelHalfHeight;
        ReturnToTop();
    }

    public void ReturnToTop()
    {
        panelTrans.localPosition = new Vector3(0, startPosition, 0);
    }

    void Update()
    {
        // Input and scrolling pause whenever this object is moved off its local origin.
        if (transform.localPosition == Vector3.zero)
            HandleInput();     
    }

    void FixedUpdate()
    {
        if (transform.localPosition == Vector3.zero)
            UpdateScrollPosition();

    }

    void UpdateScrollPosition()
    {
        Vector3 screenPos = tk2dCamera.inst.camera.WorldToViewportPoint(transform.position);
        if (yVel != 0)
        {

            // Beyond either limit by more than bounce, yVel is turned back toward the range and
            // capped at maxBounceVel, but only while the panel is still moving.
            if (panelTrans.localPosition.y < startPosition - bounce)
            {
                yVel = Mathf.Min(maxBounceVel, Mathf.Abs(yVel));
            }

            if (panelTrans.localPosition.y > topLimit + bounce)
            {
                yVel = Mathf.Min(maxBounceVel, Mathf.Abs(yVel)) * -1;
            }

            var curPos = panelTrans.localPosition;
            curPos.y += yVel * Time.fixedDeltaTime;

            panelTrans.localPosition = curPos;

            yVel = yVel * drag;
            // Velocity decays 10% per physics step and stops below 5 units per second, e.g. 6
            // drops to 5.4, then to 4.86, and is zeroed.
            if (Mathf.Abs(yVel) < 5)
                yVel = 0;
        }
    }

    public void BobDown()
    {
        // Downward kick of 500 * 0.2 = 100 units per second.
        yVel = -maxBounceVel * 0.2f;
    }

    void HandleInput()
    {
        if (Input.touches.Length == 0 && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
            return;

        Vector3 location = Vector3.zero;
        TouchPhase phase = TouchPhase.Canceled;

        if (Input.touches.Length > 0)
        {
            location = Input.touches[0].position;
            phase = Input.touches[0].phase;
        }
        else // on the computer
        { 
            location = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
                phase = TouchPhase.Began;
            if (Input.GetMouseButtonUp(0))
                phase = TouchPhase.Ended;
        }

        if (phase == TouchPhase.Began)
        {
            var ray = tk2dCamera.inst.camera.ScreenPointToRay(location);

            RaycastHit hit;
            if (boxCollider.Raycast(ray, out hit, 100000000.0f))
            {
                startLocation = location;
                touchStartTime = Time.time;
                isLegitTouch = true;
            }
            else
            {
                phase = TouchPhase.Canceled;
                isLegitTouch = false;
            }

        }
        else if (phase == TouchPhase.Ended)
        {
            if (!isLegitTouch)
                return;

            isLegitTouch = false;

            // Every qualifying release sets a fling, with no tap threshold: the pixels travelled
            // divided by the press duration, e.g. 50 pixels in 0.5 s gives 100.
            Vector3 distance = location - startLocation;
            float touchTime = (float)(Time.time - touchStartTime);
            yVel = distance.y / touchTime;
            yVel *= velocityAdjustor;

        }
    }
}

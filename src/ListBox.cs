/*
 * Scrollable vertical list of generated item slots that flings with touch or mouse and reports
 * taps. Initialize builds one empty child per item under the "slidingPanel" child and asks
 * TargetObject, via SendMessage with [item, index], to fill it in. Update turns each release into
 * either a selection message or a fling velocity, and FixedUpdate moves the panel by that velocity
 * with drag and a bounce past either end. Item spacing, the visible band and the scroll limits all
 * come from Initialize, so it must run before input or scrolling has any effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListBox : MonoBehaviour
{
    // private fields
    private Transform panelTrans;
    /// <summary>
    /// Half-height of the visible band, 80% of the collider's y extent; used both for clipping and
    /// for the scroll limits.
    /// </summary>
    private float panelHalfHeight;

    private List<GameObject> items;

    private float itemHeight;
    private BoxCollider boxCollider;

    // inspector fields

    public GameObject TargetObject;
    public string SelectedMessageName;
    public string SetItemMessageName;

    private int numberOfItems;

    private bool canScroll;
    private Vector3 startLocation = Vector3.zero;
    private double touchStartTime;

    private float yVel;
    private float drag = 0.9f;
    private float topLimit;

    private float velocityAdjustor = 1.0f;

    private float bounce = 50;
    private float maxBounceVel = 500;
    private float startPosition;

    private bool clipItems;

    private bool isLegitTouch; // for when we click on a panel and drag out of that panel. ugly, but works.

    void Start()
    {

    }

    /// <summary>
    /// Zero extents make the other overload take them from the background sprite's bounds.
    /// </summary>
    public void Initialize(int numItems, float itemHeight, bool clipItems)
    {
        Initialize(numItems, itemHeight, Vector3.zero, clipItems);
    }

    public void Initialize(int numItems, float itemHeight, Vector3 extents, bool clipItems)
    {
        this.clipItems = clipItems;

        panelTrans = transform.FindChild("slidingPanel");
        Util.DestroyChildren(panelTrans);

        // The background sprite sits on this object's parent, the panel's grandparent; its extents
        // are only read when none were passed.
        var bgSprite = panelTrans.parent.parent.GetComponent<tk2dSlicedSprite>();
        if (extents == Vector3.zero)
            extents = bgSprite.GetBounds().extents;

        panelHalfHeight = extents.y * 0.8f;

        // The collider is added once and reused on later calls, with only its extents changed; its
        // thin z depth is enough for the ray test in HandleInput.
        if (boxCollider == null)
            boxCollider = gameObject.AddComponent<BoxCollider>();

        boxCollider.extents = new Vector3(extents.x, extents.y, 0.1f);

        numberOfItems = numItems;
        this.itemHeight = itemHeight;
        items = new List<GameObject>();
        for (int i = 0; i < numberOfItems; i++)
        {
            GameObject curItem = new GameObject();
            curItem.transform.parent = panelTrans;
            // Slot i sits i item heights below slot 0 in panel space, e.g. itemHeight 20 puts slot
            // 3 at y = -60; DetermineSelectedItem relies on this spacing.
            curItem.transform.localPosition = new Vector3(0, i * -itemHeight, -0.1f);
            items.Add(curItem);

            object[] messageArgs = new object[2];
            messageArgs[0] = curItem;
            messageArgs[1] = i;

            TargetObject.SendMessage(SetItemMessageName, messageArgs); // these messages force itself to initialize the children.
        }

        // Scroll range in panel local y runs from startPosition at the top to topLimit at the
        // bottom. E.g. half-height 80, itemHeight 20 and 10 items give startPosition 70, which
        // puts slot 0's top edge at the band's top, and topLimit 200 - 80 = 120.
        topLimit = numberOfItems * itemHeight - panelHalfHeight;
        startPosition = panelHalfHeight - itemHeight / 2;

        panelTrans.localPosition = new Vector3(0, panelHalfHeight - itemHeight, 0);

        canScroll = true;

        ReturnToTop();
    }

    public void ReturnToTop()
    {
        panelTrans.localPosition = new Vector3(0, startPosition, 0);
        UpdateItemVisibility();
    }  

    void UpdateItemVisibility()
    {
        if (!clipItems)
            return;
        foreach (GameObject item in items)
        {
            bool visible = true;

            // A slot is shown only if it lies wholly inside the band: its centre's vertical
            // distance from the list's parent, plus half an item height, must stay under
            // panelHalfHeight.
            visible = Mathf.Abs(panelTrans.parent.position.y - item.transform.position.y) + itemHeight * 0.5f < panelHalfHeight; 
            Util.ToggleVisibility(item, visible);
        }
    }

    void Update()
    {
        // items is null until Initialize, so input is ignored before then.
        if (items != null)
        {
            HandleInput();
        }
    }

    void FixedUpdate()
    {
        if (canScroll)
            UpdateScrollPosition(); 
    }

    void UpdateScrollPosition()
    {
        if (yVel != 0)
        {
            // Past either end by more than bounce, the velocity is turned back toward the range
            // and capped at maxBounceVel; this only acts while yVel is nonzero. E.g. with
            // startPosition 70, a panel below y 20 moving at -800 gets +500.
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

            // Drag removes 10% per physics step; once Mathf.Approximately treats yVel as zero it
            // is set to exactly 0, which stops both movement and the visibility pass.
            yVel = yVel * drag;
            if (Mathf.Approximately(yVel, 0))
                yVel = 0;

            UpdateItemVisibility();
        }
    }

    public void BobDown()
    {
        // Downward kick at maxBounceVel, carried out by the following FixedUpdate steps like a
        // fling.
        yVel = -maxBounceVel;
    }

    void HandleInput()
    {
        // Runs only while a touch exists or the mouse button is held or was just released.
        if (Input.touches.Length == 0 && !Input.GetMouseButton(0) && !Input.GetMouseButtonUp(0))
            return;

        Vector3 location = Vector3.zero;
        TouchPhase phase = TouchPhase.Canceled;

        // The first touch takes priority over the mouse. With no press or release this frame, the
        // mouse phase stays Canceled, so dragging alone never moves the panel; only the release
        // sets a velocity.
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
            // A press counts only if it hits this list's collider; isLegitTouch then gates the
            // matching release.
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

            Vector3 distance = location - startLocation;
            // Less than 10 pixels of vertical travel counts as a tap and selects a slot; anything
            // more is a fling.
            if (Mathf.Abs(distance.y) < 10)
            {
                int index = DetermineSelectedItem(location);

                if (index >= 0)
                {
                    object[] messageArgs = new object[2];

                    messageArgs[0] = items[index];
                    messageArgs[1] = index;

                    // Selection is reported only when SelectedMessageName is set, with the same
                    // [item, index] arguments as the set-item message.
                    if (!string.IsNullOrEmpty(SelectedMessageName))
                        TargetObject.SendMessage(SelectedMessageName, messageArgs);
                }
            }
            else
            {
                float touchTime = (float)(Time.time - touchStartTime);
                // Fling speed is in screen pixels per second: e.g. 200 pixels upward in 0.25 s
                // gives yVel 800, which moves the panel up.
                yVel = distance.y / touchTime;
                yVel *= velocityAdjustor;
            }
        }
    }

    private int DetermineSelectedItem(Vector3 loc)
    {
        var worldLoc = tk2dCamera.inst.camera.ScreenToWorldPoint(loc);
        // Converting into panel-local space makes the result follow the current scroll offset.
        worldLoc = panelTrans.InverseTransformPoint(worldLoc);

        // Slot i spans from -i*itemHeight + itemHeight/2 down one item height. E.g. itemHeight 20
        // and local y -25 give (10 + 25) / 20 = 1.75, truncated to slot 1. The cast truncates
        // toward zero, so points up to one item height above slot 0 also give 0.
        int ret = (int)((itemHeight / 2 - worldLoc.y) / itemHeight);

        // Out-of-range indices become -1, which the caller ignores.
        if (ret >= 0 && ret < numberOfItems)
            return ret;
        else
            return -1;
    }
}

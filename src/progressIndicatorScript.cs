/*
 * Drives a move-count bar: an indicator tab slides from the bar's left edge (-leftX) toward its
 * right edge (leftX) as moves accumulate, and star markers sit at the move counts for three, two
 * and one stars. Start places the markers through SetHudStarPositions. SetHudStarNumbers must come
 * after it, since it needs those marker transforms and computes the thresholds and per-move
 * spacing from the current level. SetMoveIndicatorPosition then updates the tab and the
 * highlighted star on each move.
 */
using UnityEngine;

public class progressIndicatorScript : MonoBehaviour
{
    public int threeStarCount;
    public int twoStarCount;
    public int oneStarCount;

    private float xPerMove;
    private float leftX;
    private Transform oneStar, twoStar, threeStar;
    private Transform moveIndicatorTrans;

    private int previousMoveCount;

    void Start()
    {
        var indicatorTab = transform.FindChild("moveIndicator");
        indicatorTab.GetComponent<tk2dSprite>().color = ColorUtil.Dic["progressIndicatorTab"];

        SetHudStarPositions();
	}

    /// <summary>
    /// Only the three- and two-star thresholds are checked, so any count above twoStarCount gives 1
    /// and the result is never below 1.
    /// </summary>
    public int GetCurrentStarLevel(int moveCount)
    {
        if (moveCount <= threeStarCount)
            return 3;
        if (moveCount <= twoStarCount)
            return 2;

        return 1;
    }

    public void SetMoveIndicatorPosition(int moveCount)
    {
        // Repeated counts are skipped; SetHudStarNumbers resets previousMoveCount to -1, so the
        // next call with a non-negative count updates.
        if (moveCount == previousMoveCount)
            return;

        previousMoveCount = moveCount;
        
        // Maps moves onto the bar and clamps at the right edge. E.g. leftX 100 and bestMoves 10
        // give xPerMove = 200 / 20 = 10, so 10 moves gives 0, the three-star marker, and 25 moves
        // would give 150, clamped to 100.
        float endPos = moveCount * xPerMove - leftX;
        
        endPos = Mathf.Min(leftX, endPos);
        AnimateIndicatorToX(endPos);

        Transform starChild;
        if (moveCount <= threeStarCount)
            starChild = threeStar;
        else if (moveCount <= twoStarCount)
            starChild = twoStar;
        else
            starChild = oneStar;

        // Only the group for the current level shows full stars.
        SetChildStarTexture(threeStar, false);
        SetChildStarTexture(twoStar, false);
        SetChildStarTexture(oneStar, false);
        SetChildStarTexture(starChild, true);

        // update move count in indicator tab
        Util.UpdateText(moveIndicatorTrans.FindChild("text").GetComponent<tk2dTextMesh>(), moveCount.ToString());
    }

    void SetStarMoveCount(Transform parent, string count)
    {
        Util.UpdateText(parent.FindChild("num").GetComponent<tk2dTextMesh>(), count);
    }

    void SetChildStarTexture(Transform parent, bool isSelected)
    {
        // Children without a tk2dSprite are skipped.
        for (int i = 0; i < parent.childCount; i++)
        {
            var childSprite = parent.GetChild(i).GetComponent<tk2dSprite>();
            if (childSprite != null)
            {
                childSprite.spriteId = childSprite.GetSpriteIdByName(isSelected ? "star_full" : "star_empty");
            }
        }
    }

    void SetChildStarScale(Transform parent, float scale)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).localScale = Vector3.one * scale;
        }
    }

    public void SetHudStarNumbers()
    {
        int bestMoves = listManager.CurrentLevel.BestMoves;

        threeStarCount = bestMoves;
        // E.g. bestMoves 10 gives thresholds 10, 15 and 20; bestMoves 3 gives 3, ceil(4.5) = 5 and
        // 6.
        twoStarCount = Mathf.CeilToInt(bestMoves * 1.5f);
        
        oneStarCount = bestMoves * 2;
        listManager.CurrentLevel.MovesNeededForTwoStars = twoStarCount;
        listManager.CurrentLevel.MovesNeededForThreeStars = threeStarCount;

        var progressIndicatorTrans = tk2dCamera.inst.transform.Find("TopCenterAnchor/ProgressIndicator");

        leftX = progressIndicatorTrans.FindChild("bar").GetComponent<tk2dSprite>().GetBounds().extents.x;

        var indicatorTrans = progressIndicatorTrans.FindChild("moveIndicator");
        Vector3 indLocPos = indicatorTrans.localPosition;
        indLocPos.x = -leftX;
        indicatorTrans.localPosition = indLocPos;

        // Since oneStarCount is twice bestMoves, xPerMove = leftX / bestMoves, which puts
        // bestMoves at x = 0 and oneStarCount at leftX.
        xPerMove = leftX * 2 / oneStarCount;
        moveIndicatorTrans = tk2dCamera.inst.transform.Find("TopCenterAnchor/ProgressIndicator/moveIndicator");
        previousMoveCount = -1;
        
        SetStarMoveCount(threeStar, threeStarCount.ToString());
        SetStarMoveCount(twoStar, twoStarCount.ToString());
        SetStarMoveCount(oneStar, oneStarCount.ToString());
        AdjustTwoStarPosition();
    }

    public void AdjustTwoStarPosition()
    {
        // Places the two-star marker where the tab will be at twoStarCount moves: (twoStarCount -
        // threeStarCount) * leftX / threeStarCount. The two differences match only when
        // twoStarCount is exactly 1.5 times threeStarCount, and there that formula also gives half
        // of leftX. E.g. leftX 100 and bestMoves 3 give 2 versus 1, so x = 100 / 3 * 2 ≈ 66.7.
        int halfInterval = twoStarCount - threeStarCount;
        int quarterInterval = threeStarCount*2 - twoStarCount;

        Vector3 twoLocalPos = twoStar.localPosition;

        if (halfInterval == quarterInterval)
            twoLocalPos.x = leftX * 0.5f;
        else
            twoLocalPos.x = leftX / threeStarCount * (twoStarCount - threeStarCount);

        twoStar.localPosition = twoLocalPos;
    }

    public void SetHudStarPositions()
    {
        var progressIndicatorTrans = tk2dCamera.inst.transform.Find("TopCenterAnchor/ProgressIndicator");
        leftX = progressIndicatorTrans.FindChild("bar").GetComponent<tk2dSprite>().GetBounds().extents.x;

        var indicatorTrans = progressIndicatorTrans.FindChild("moveIndicator");
        Vector3 indLocPos = indicatorTrans.localPosition;
        indLocPos.x = -leftX;
        indicatorTrans.localPosition = indLocPos;

        // Default layout puts one star at the right edge, two stars at the middle and three stars
        // at the centre x = 0; SetHudStarNumbers later moves the two-star marker.
        oneStar = progressIndicatorTrans.FindChild("1star");
        indLocPos = oneStar.localPosition;
        indLocPos.x = leftX;
        oneStar.localPosition = indLocPos;

        twoStar = progressIndicatorTrans.FindChild("2stars");
        indLocPos = twoStar.localPosition;
        indLocPos.x = leftX * 0.5f;
        twoStar.localPosition = indLocPos;

        threeStar = progressIndicatorTrans.FindChild("3stars");
        indLocPos = threeStar.localPosition;
        indLocPos.x = 0;
        threeStar.localPosition = indLocPos;
    }

    private void AnimateIndicatorToX (float targetX)
    {  
        Vector3 finalPosition = moveIndicatorTrans.localPosition;
        finalPosition.x = targetX;

        // Slides to the target over 0.3 s, keeping the current y and z.
        StartCoroutine(AnimUtil.coMove(moveIndicatorTrans, finalPosition, 0.3f));
    }

    private void AnimateIndicatorToX2(float targetX)
    {
        float animTime = 0.3f;

        // Rebuilds the indicatorMove clip as a 0.3 s linear move from the current x to targetX
        // with y held, then replaces any playing run with it.
        var indicatorClip = moveIndicatorTrans.animation["indicatorMove"].clip;
        indicatorClip.ClearCurves();

        AnimationCurve curveX = AnimationCurve.Linear(0, moveIndicatorTrans.localPosition.x, animTime, targetX);
        indicatorClip.SetCurve("", typeof(Transform), "localPosition.x", curveX);

        AnimationCurve curveY = AnimationCurve.Linear(0, moveIndicatorTrans.localPosition.y, animTime, moveIndicatorTrans.localPosition.y);
        indicatorClip.SetCurve("", typeof(Transform), "localPosition.y", curveY);

        if (moveIndicatorTrans.animation.isPlaying)
            moveIndicatorTrans.animation.Stop();

        moveIndicatorTrans.animation.PlayQueued("indicatorMove");
    }
}

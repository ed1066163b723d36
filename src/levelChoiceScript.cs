/*
 * Builds the level-selection grid for the current chapter and lets the player page through it by
 * dragging vertically. OnBeforeShow, sent when this panel is shown, normalizes StarsPR, lays out
 * one LevelBox per level in 3x4 pages stacked downward, and scrolls to the page holding the last
 * unlocked level. Update passes touch or mouse input to HandleInput, which drags the container and
 * on release calls GotoPage. latestMovement, written there, is read by levelButtonPressed so that
 * a drag does not also open a level. Layout depends on the grid sizes set in Start, so Start must
 * run first.
 */
using UnityEngine;

public class levelChoiceScript : MonoBehaviourEx {
    /// <summary>
    /// Grid dimensions of one page, assigned in Start.
    /// </summary>
    private int colCount;
    private int rowCount;
    private int levelsPerPage;

    private Transform levelBoxesTrans;
    /// <summary>
    /// currPage is the page last reached; it is copied from targetedPage when a page tween
    /// completes, so a swipe made during a tween steps from the old page.
    /// </summary>
    private int currPage;
    private int targetedPage;
    private int indexOfLastPage;

    /// <summary>
    /// Index of the last level before the first locked (-1) one, or Count-1 when none is locked; -1
    /// when the first level is locked.
    /// </summary>
    private int indexOfLastUnlockedLevel;

    private Vector3 startLocation;
    private float yVel;

    private bool touchDown;
    private Vector3 levelBoxesStartLocation;
    /// <summary>
    /// Length of the latest drag in screen pixels; levelButtonPressed ignores presses once it
    /// reaches 30.
    /// </summary>
    private float latestMovement;

    private void Start() {
        colCount = 3;
        rowCount = 4;
        levelsPerPage = rowCount * colCount;
    }

    private void OnBeforeShow() {
        tk2dCamera.inst.GetComponent<cameraScript>().SetBackgroundForDifficulty();
		Util.UpdateText(GameObject.Find("chapterName").transform, listManager.CurrentChapter.Name);

        // Raises both locked (-1) and unstarred (0) levels to one star, which makes every level
        // playable and shows at least one star.
        if (Settings.GetVal<bool>("unlockAllLevels")) {
            for (int i = 0; i < listManager.Levels.Count; ++i) {
                listManager.Levels[i].StarsPR = Mathf.Max(listManager.Levels[i].StarsPR, 1);
            }
        }

        // compute indexOfLastUnlockedLevel
        indexOfLastUnlockedLevel = listManager.Levels.Count - 1;
        // Stops at the first locked level; e.g. StarsPR = [3,1,-1,-1] stops at i=2 and gives 1,
        // while a list with no -1 keeps Count-1.
        for (int i = 0; i < listManager.Levels.Count; ++i) {
            LevelInfo curLevel = listManager.Levels[i];
            if (curLevel.StarsPR == -1) {
                indexOfLastUnlockedLevel = i - 1;
                break;
            }
        }

        // Unlocks the level after the last starred one by moving it from -1 (locked) to 0
        // (playable, no stars).
        if (indexOfLastUnlockedLevel >= 0 && indexOfLastUnlockedLevel < listManager.Levels.Count - 1 && listManager.Levels[indexOfLastUnlockedLevel].StarsPR > 0 && listManager.Levels[indexOfLastUnlockedLevel + 1].StarsPR == -1) {
            print("in that state");
            // In that example, level 2 goes from -1 to 0, but indexOfLastUnlockedLevel stays 1, so
            // the start page below is chosen from the last starred level.
            listManager.Levels[indexOfLastUnlockedLevel + 1].StarsPR = 0;
        }

        levelBoxesTrans = transform.FindChild("LevelBoxes");
        // Boxes are rebuilt on every show, so the ones from an earlier show are removed first.
        Util.DestroyChildren(levelBoxesTrans);

        // A quarter of the resolution is margin on each side; with 640 wide, totalHorPad = 160 and
        // horSpacing = (640 - 320) / 2 = 160, so the columns sit at 160, 320 and 480.
        float sidePadPercent = 0.25f;
        float hres = tk2dCamera.inst.ScaledResolution.x;
        float totalHorPad = hres * sidePadPercent;
        float horSpacing = (hres - totalHorPad * 2) / (colCount - 1);

        float vres = tk2dCamera.inst.ScaledResolution.y;
        float totalVertPad = vres * sidePadPercent;
        float vertSpacing = (vres - totalVertPad * 2) / (rowCount - 1);

        // Moves the origin to the top-left corner, so box x grows rightward and y grows downward
        // from zero.
        levelBoxesTrans.localPosition = new Vector3(-hres / 2, vres / 2, 0);

        for (int i = 0; i < listManager.Levels.Count; ++i) {
            // With 12 per page, i=13 gives page 1 and subidx 1, which is row 0, col 1.
            int page = Mathf.FloorToInt((float)i / (float)levelsPerPage);
            int subidx = i % levelsPerPage;

            int row = Mathf.FloorToInt((float)subidx / (float)colCount);
            int col = subidx % colCount;

            GameObject go = Instantiate(Resources.Load("menus/LevelBox")) as GameObject;
            go.transform.parent = levelBoxesTrans;
            float x = totalHorPad + col * horSpacing;
            // Each page lies a full screen height below the previous one, so later pages are
            // revealed by moving the container up.
            float y = -1 * (vres * page + totalVertPad + row * vertSpacing);
            go.transform.localPosition = new Vector3(x, y, 0);

            tk2dButton button = go.GetComponent<tk2dButton>();
            button.ButtonPressedEvent += levelButtonPressed;

            tk2dTextMesh text = go.transform.FindChild("name").GetComponent<tk2dTextMesh>();
            Util.UpdateText(text, (i + 1).ToString());

            LevelInfo li = listManager.Levels[i];
            levelBoxScript levelBox = go.GetComponent<levelBoxScript>();
            // The id, not the box order, is what the press handler uses to look up the level.
            levelBox.LevelId = li.Id;

            SetVisuals(go.transform, li.StarsPR);
            // Locked boxes (-1) stay visible but cannot be pressed.
            button.enabled = li.StarsPR >= 0;
        }

        // Integer division: 25 levels give pages 0..2, so the last index is 2;
        // indexOfLastUnlockedLevel = -1 also yields page 0 here, since C# truncates toward zero.
        indexOfLastPage = (listManager.Levels.Count - 1) / levelsPerPage;
        int goToPage = indexOfLastUnlockedLevel / levelsPerPage;

        GotoPage(goToPage);

        TryUploadMoveCounts();
    }

    /// <summary>
    /// The woosh plays only when leaving currPage; targetedPage is set right after the tween starts
    /// and is copied into currPage by its completion callback.
    /// </summary>
    private void GotoPage(int page) {
        if (currPage != page) {
            audioMgr.inst.PlayAudio("wooshClip");
        }
        
        float vres = tk2dCamera.inst.ScaledResolution.y;
        
        // The container starts at y = vres/2 and page p lies vres*p lower, so y = vres*(p + 0.5)
        // centres page p.
        Vector3 target = new Vector3(levelBoxesTrans.localPosition.x, vres * (page + 0.5f), 0);
        iTweenExtensions.MoveToLocal(levelBoxesTrans.gameObject, target, 0.5f, 0f, EaseType.easeOutExpo, o => {
            currPage = targetedPage;
        });
        targetedPage = page;
    }

    /// <summary>
    /// Stars and number show for playable levels (score &gt;= 0) and the lock for -1. Stars fill
    /// left to right, so score 2 with three star children gives full, full, empty.
    /// </summary>
    private void SetVisuals(Transform levelBoxTrans, int score) {
        Transform starsTrans = levelBoxTrans.FindChild("stars");

        Util.ToggleVisibility(starsTrans, score >= 0);
        Util.ToggleVisibility(levelBoxTrans.FindChild("lock"), score == -1);

        levelBoxTrans.GetComponent<tk2dSprite>().color = ColorUtil.Dic["levelBox"];

        tk2dTextMesh txt = levelBoxTrans.FindChild("name").GetComponent<tk2dTextMesh>();
        txt.renderer.enabled = score > -1;

        int childCount = starsTrans.childCount;
        for (int i = 0; i < childCount; ++i) {
            tk2dSprite starSprite = starsTrans.GetChild(i).GetComponent<tk2dSprite>();

            if (score > i)
                starSprite.spriteId = starSprite.GetSpriteIdByName("star_full");
            else
                starSprite.spriteId = starSprite.GetSpriteIdByName("star_empty");
        }
    }

    private void Update() {
        if (panelScript.CurrentPanelName == "LevelChoice") {
            HandleInput();
        }
    }

    /// <summary>
    /// Reduces input to one finger and phase: the first touch wins, and otherwise the left mouse
    /// button maps to Began on press, Ended on release and Moved while held. Began records the
    /// start points, Moved drags only vertically from them, and Ended turns a drag longer than 50
    /// pixels into a page change.
    /// </summary>
    private void HandleInput() {
        // Returns on frames with no touch and no mouse button held or just released, so idle
        // frames leave the drag state alone.
        if (Input.touches.Length == 0 && Input.GetMouseButton(0)==false && Input.GetMouseButton(0)==false && !Input.GetMouseButtonUp(0))
            return;

        Vector3 fingerLoc = Vector3.zero;
        TouchPhase fingerPhase = TouchPhase.Canceled;

        if (Input.touches.Length > 0) {
            fingerLoc = Input.touches[0].position;
            fingerPhase = Input.touches[0].phase;
        } else {
            
            fingerLoc = Input.mousePosition;
            if (Input.GetMouseButtonDown(0)) {
                fingerPhase = TouchPhase.Began;
            }
            else if (Input.GetMouseButtonUp(0)) {
                fingerPhase = TouchPhase.Ended;
            }
            else {
                fingerPhase = TouchPhase.Moved;
            }
        }

        if (fingerPhase==TouchPhase.Began) {
            startLocation = fingerLoc;
            touchDown = true;
            levelBoxesStartLocation = levelBoxesTrans.localPosition;
        }
        else if (fingerPhase==TouchPhase.Moved && touchDown) {
            Vector3 movement = fingerLoc - startLocation;
            movement.x = 0;
            movement.z = 0;

            levelBoxesTrans.localPosition = levelBoxesStartLocation + movement;
            latestMovement = movement.magnitude;
        }
        else if (fingerPhase==TouchPhase.Ended) {
            touchDown = false;
            
            Vector3 movement = fingerLoc - startLocation;
            latestMovement = movement.magnitude;
            // A downward drag (y decreasing) goes back a page and an upward one goes forward,
            // clamped to 0..indexOfLastPage and counted from currPage, which changes only when a
            // tween ends.
            if (movement.magnitude > 50) {
                if (movement.y < 0)
                    GotoPage(Mathf.Max(0, currPage - 1));
                else
                    GotoPage(Mathf.Min(indexOfLastPage, currPage + 1));
            }
        }
    }

    private void levelButtonPressed(tk2dButton source) {
        // Ignored while latestMovement, set by HandleInput, is 30 or more, so a drag ending on a
        // box does not start that level.
        if (latestMovement < 30.0f) {
            levelBoxScript levelBox = source.GetComponent<levelBoxScript>();
            // FindIndex gives -1 if no level has a matching id.
            listManager.LevelIndex = listManager.Levels.FindIndex(li => li.Id == levelBox.LevelId);
            Settings.TurnOnAdvertising(false);
            LevelLoadFade.FadeAndLoadLevel("play", Settings.ScreenTransitionColor, 0.5f);
        }
    }

    /// <summary>
    /// Skipped on Windows or when nothing is queued; the queued string is cleared only in the
    /// callback passed to the upload coroutine, so it stays queued until that callback runs.
    /// </summary>
    private void TryUploadMoveCounts() {
        if (!string.IsNullOrEmpty(Settings.MoveCountToUpload) && !Settings.IsWindows) {
            
            print ("uploading move counts: " + Settings.MoveCountToUpload);
            string uploadUrl = string.Format("{0}/save_move_counts", Settings.GetVal<string>("WebAppLocation"));
            StartCoroutine(NetUtil.coUploadFile(uploadUrl, Settings.MoveCountToUpload, ()=>{
                Settings.MoveCountToUpload = string.Empty;
            }));
        }
    }
}

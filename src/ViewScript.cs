/*
 * Builds and animates the on-screen board for a grid puzzle in which snake pieces slide, rotate
 * and reach goal pieces. Each model entity in gm.entities gets a GameObject under this transform
 * with the entity's name, and every later lookup goes through transform.FindChild(entity.Name), so
 * that name is the only link between model and view. Loading runs in three stages: Start schedules
 * LoadClearThenDrawLevel, whose async file read calls LoadClearThenDrawLevel2, which builds the
 * model and schedules DrawLevel. A move fills gm.MoveResultChunkList, and ProcessMovesVisually
 * plays one chunk per animation callback while IsAnySnakeMoving holds off new moves. SetGameState
 * switches between playing and designing and snapshots or restores snake positions across that
 * switch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ViewScript : MonoBehaviourEx
{
    public GridManager gm;
    public GameState GameState;
    /// <summary>
    /// Set when the first chunk of a move is dequeued and cleared once the queue is empty;
    /// TryMoveSnake re-queues itself and UndoStep returns early while it is true.
    /// </summary>
    public bool IsAnySnakeMoving;

    private LevelInfo currentLevel;
    private progressIndicatorScript progressIndicator;

    /// <summary>
    /// Read once per DrawLevel: fromPlayScreen sets the board's alpha to 0 before it is brought in,
    /// and the value is then reset to none so later loads draw normally.
    /// </summary>
    public TryAgainType TryAgainType;
    /// <summary>
    /// Clones of every SnakeEntity, keyed by entity name, taken when play starts from design mode
    /// and read back when design mode resumes.
    /// </summary>
    Dictionary<string,SnakeEntity> savedSnakes = new Dictionary<string, SnakeEntity>();
    private tk2dTextMesh levelNameText;
    /// <summary>
    /// When true, DrawLevel shows a hint after one second instead of entering the playing state,
    /// and BringLevelIn uses the teacher entrance for the avatar.
    /// </summary>
    public bool isHinting;
    public avatarController avatar;

    private TrailRenderer snakeTrail;
    /// <summary>
    /// Move count kept across sessions: loaded in Start, raised by one for each turn in which a
    /// chunk reported moved, and written back in OnDestroy.
    /// </summary>
    private int historicalMoveCount;

    public bool launchedForFirstTime; // we can use this to flag showing hints -- knows the history of the level

    /// <summary>
    /// Sets the size of the trail pool and the loop bounds in HideSnakeTrails and
    /// DisplaySnakeTrails, so all three stay in step when it changes.
    /// </summary>
    private int numSnakeTrails = 10;

    public Transform enclosedBlocksContainer;
    /// <summary>
    /// Pool sized once in CreateEnclosedBlockSprites; DrawLevel indexes it by gm.EnclosedCells, so
    /// a level can use at most as many enclosed cells as the pool holds.
    /// </summary>
    public List<Transform> enclosedBlocks;

    /// <summary>
    /// Startup for the play screen: fetches scene objects and creates the object pools, then loads
    /// the level a moment later.
    /// </summary>
    void Start()
    {
        Metrics.CustomEvent("Play started");

        tk2dCamera.inst.GetComponent<cameraScript>().SetBackgroundForDifficulty();

        // create audio manager
        GameObject.Instantiate(Resources.Load("AudioManager"));

        ExecuteAfter(1.0f, () =>
        {
            GameObject.Find("cloudManager").GetComponent<cloudManager>().Reveal();
        });

        // The HUD bar only takes clicks in design mode.
        GameObject.Find("HudBar").GetComponent<BoxCollider>().enabled = Settings.IsDesignMode;

        if (Settings.IsDesignMode)
        {
            audioMgr.inst.StopMusic();
        }


        // Must run before CreateEnclosedBlockSprites, which parents each pooled sprite under this
        // container.
        enclosedBlocksContainer = this.transform.FindChild("enclosedBlocks");

        ScreenHelper.EnsureInitialized();
        gm = GridManager.Instance;

        // The load starts half a second later, after Start has finished, so the snake trail and
        // enclosed block pools created further down already exist when LoadClearThenDrawLevel
        // hides them.
        Invoke("LoadClearThenDrawLevel", 0.5f);

        tk2dCamera.inst.camera.backgroundColor = ColorUtil.Dic["background"];
        levelNameText = GameObject.Find("LevelNameText").GetComponent<tk2dTextMesh>();

        // find progress indicator
        progressIndicator = tk2dCamera.inst.transform.Find("TopCenterAnchor/ProgressIndicator").GetComponent<progressIndicatorScript>();

        avatar = GameObject.Find("adude").GetComponent<avatarController>();
        
        // The top HUD starts invisible; DrawLevel fades it in only when normal play begins.
        AnimUtil.SetAlpha(GameObject.Find("TopCenterAnchor").transform, 0);

        // setup particle engine
        SetupParticleEngine();

        // make snake trails
        InitializeSnakeTrails();

        // start timer
        StartChapterTimer();

        historicalMoveCount = PlayerSafePrefs.GetInt(Settings.HistoricalMoveCountKey);

        CreateEnclosedBlockSprites();
    }

    /// <summary>
    /// First load stage. Setting notPlaying first disables play and design input through
    /// SetGameState while the level is replaced.
    /// </summary>
    public void LoadClearThenDrawLevel()
    {
        SetGameState(GameState.notPlaying);

        // Outside design mode and the web player, a level without a local file ends the load with
        // an error and a return to the main menu two seconds later.
        if (!Settings.IsDesignMode && !Settings.IsWebPlayer && ! listManager.CurrentLevel.ExistsLocally)
        {
            Util.ShowFatalErrorDialog("Level file missing", false);
            ExecuteAfter(2.0f, () => { this.SendMessage("GotoMainMenu"); });
            return;
        }

        AnimUtil.SetAlpha(GameObject.Find("TopCenterAnchor").transform, 0f);


        avatar.DoAction(avatarController.FoxAction.exit_instant);
        
        // The level text arrives later through LoadClearThenDrawLevel2; the hiding steps below do
        // not wait for it.
        GetComponent<FileHelper>().LoadCurrentFileAsync(LoadClearThenDrawLevel2);

        // Every pooled enclosed block is switched off; DrawLevel turns on only as many as the new
        // level needs.
        foreach (Transform enclosedBlock in enclosedBlocks)
        {
            enclosedBlock.gameObject.SetActive(false);
        }

        HideSnakeTrails(); 
        
    }


    /// <summary>
    /// Second load stage, called with the file's text. Null or empty text stops here with an error,
    /// and the state stays notPlaying.
    /// </summary>
    public void LoadClearThenDrawLevel2(string levelContent)
    {
        if (string.IsNullOrEmpty(levelContent))
        {
            Util.ShowFatalErrorDialog(string.Format("Fatal error: Invalid level information ({0})",listManager.CurrentLevel.Id), true);
            return;
        }


        if (!Settings.IsDesignMode)
        {
            Metrics.LevelEvent("load");
        }

        // The model is parsed and built before the old visuals are removed, so DrawLevel finds the
        // new entities in gm.entities.
        gm.levelLoader.LoadLevel(levelContent);

        currentLevel = listManager.CurrentLevel;
  

        gm.CreateLevel();
        ScreenHelper.EnsureInitialized();
        // Only clears the board's children; the persistent containers that hold the pools are
        // kept.
        DestroyViewChildren();

        // Unity's Destroy only takes effect at the end of the frame, so drawing a little later
        // keeps FindChild from returning a destroyed child that has the same name as a new one.
        Invoke("DrawLevel", 0.05f);
        IsAnySnakeMoving = false;

        if (!Settings.IsDesignMode)
        {
            progressIndicator.SetHudStarNumbers();
        }
      
        UpdateHud();

    
    }

  


    /// <summary>
    /// Third load stage: sizes and centres the board, creates a GameObject for each entity, then
    /// chooses between the tutorial, hint, design and play entrances.
    /// </summary>
    public void DrawLevel()
    {
        // Design mode always lays out the full boundary so pieces can be placed anywhere; play
        // uses the level's own size.
        Pair boardSize = Settings.IsDesignMode ? new Pair(Settings.BoundaryWidth, Settings.BoundaryHeight) :
                         gm.GetLevelSize();
        ScreenHelper.SetLevelScale(boardSize);

        transform.localScale = Vector3.one * ScreenHelper.GlobalScaleFactor;

        Vector2 distToCenter = gm.GetCenterOffset();

        // The board is shifted so that its centre falls on DrawingOffset; distToCenter is counted
        // in cells scaled by GlobalScaleFactor and is turned into screen units with CellSize.
        ScreenHelper.LevelOffset = new Vector3(ScreenHelper.DrawingOffset.x - distToCenter.x * ScreenHelper.CellSize.x,
                                               ScreenHelper.DrawingOffset.y - distToCenter.y * ScreenHelper.CellSize.y,
                                               0);
       

        if (Settings.IsWindows && Settings.IsDesignMode)
        {
            GameObject go = GameObject.Find("CenterSprite");
            go.transform.position = new Vector3(ScreenHelper.DrawingOffset.x, ScreenHelper.DrawingOffset.y, -0.5f);
            go.renderer.enabled = true;
        }

        // All visuals are created in one pass and coloured in a second, because SetColors on a
        // snake also colours its goal through FindChild, and the goal's object has to exist by
        // then.
        foreach (Entity ent in gm.entities.Values)
        {
            CreateVisuals(ent);
        }

        foreach (Entity ent in gm.entities.Values)
        {
            SetColors(ent);
        }

        // Each enclosed cell takes the pool entry at the same index; the entries are left
        // invisible until BringLevelIn.
        for (int i=0;i<gm.EnclosedCells.Count;i++)
        {
            TurnOnEnclosedBlockSprite(enclosedBlocks[i], gm.EnclosedCells[i]);
        }

        // Rotator animations run only while playing; SetGameState(playing) below starts them again
        // when play begins.
        ToggleRotatorMovement(GameState == GameState.playing);
        DrawBoardLines();

        if ( TryAgainType == TryAgainType.fromPlayScreen)
        {
            AnimUtil.SetAlpha(transform, 0);
        }

        TryAgainType = TryAgainType.none;

            // show tutorial for first-time play ever or after forcing
        if ( !Settings.IsDesignMode && listManager.ChapterIndex == 0 && listManager.LevelIndex == 0 && listManager.Levels.Count > 1 && !Settings.HasTutorialBeenViewed)
        {
            // Runs only on the first level of the first chapter, when the chapter has more than
            // one level and the tutorial has not yet been viewed. The board is moved far off
            // screen while the tutorial shows, and launchedForFirstTime records that this
            // happened.
            Settings.HasTutorialBeenViewed = true;
            AnimUtil.SetAlpha(GameObject.Find("GameOverUI").transform, 0);
            transform.position = new Vector3(10000, 0,0);
            GetComponent<tutorialScript>().ShowTutorial();
            launchedForFirstTime = true;
        }
        else
        {
            BringLevelIn();

            // In hint mode the state is left as notPlaying, so play input stays off while the
            // teacher hint runs.
            if (Settings.IsDesignMode)
            {
                SetGameState(GameState.designing);
            }
            else if (isHinting)
            {
                ExecuteAfter(1.0f,()=>
                                      {
                                          GetComponent<teacherScript>().ShowHint();
                });
            }
            else
            {
                AnimUtil.coFade(GameObject.Find("TopCenterAnchor").transform, 0f, 1f, 0.5f);
                // Fades the top HUD in over half a second before play input is enabled.
                StartCoroutine(AnimUtil.coFade(GameObject.Find("TopCenterAnchor").transform, 0f, 1f, 0.5f));
                SetGameState(GameState.playing);


                UpdateLevelNameText();

                // The button labels are flashed on each level until the play buttons have been
                // used once.
                if (!Settings.HavePlayButtonsBeenUsed)
                {
                    FlashButtonLabelHint();
                }
               
            }
        }

    }



    

    /// <summary>
    /// Only tints a tk2dSprite on the object's root; an object without one there, such as a block
    /// whose sprite sits on a child, is left unchanged. The alpha argument replaces the colour's
    /// own alpha.
    /// </summary>
    void SetColor(Entity ent, Color color, float alpha)
    {
        GameObject go = transform.FindChild(ent.Name).gameObject;
        color.a = alpha;
        tk2dSprite sprite = go.GetComponent<tk2dSprite>();
        if ( sprite != null )
        {
            sprite.color = color;
        }
    }

    /// <summary>
    /// Chooses a builder by cell type: blocks get the edge colour, bounce cells white, and snakes,
    /// goals and duds share the snake builder. Other cell types get no visual.
    /// </summary>
    void CreateVisuals(Entity entity)
    {
        switch (entity.CellType)
        {
            case CellType.block:
                CreateBlockVisual(entity, ColorUtil.GetEdgeColor());
                break;
            case CellType.bounce:
                CreateBlockVisual(entity, Color.white);
                break;
            case CellType.rotator:
                CreateRotatorVisual(entity);
                break;        
            case CellType.snake:
            case CellType.goal: 
            case CellType.dud:
                CreateSnakeVisual(entity);
                break;
        }
    }

    void SetColors(Entity entity)
    {
        switch (entity.CellType)
        {
            case CellType.snake:
                SnakeEntity snakeEnt = (SnakeEntity)entity;
                // The multiplier scales all four components, alpha included, but SetColor then
                // sets alpha to 1, so only the brightness changes. The goal is given the same
                // colour as its snake, which is how the player matches them.
                Color color = ColorUtil.GetSnakeColor(snakeEnt.Color) * Settings.GetVal<float>("ColorLevel");
                SetColor(snakeEnt, color, 1);
                SetColor(snakeEnt.Goal, color, 1);
                break;
            case CellType.dud:
                SetColor(entity, Color.gray, 1);
                break;
        }
    }

    /// <summary>
    /// Iterates from the last child down so that the indices still to be visited do not shift. The
    /// named children are kept because they hold the boundary sprite and the enclosed block, dust
    /// ball and spray rock pools, which other fields still reference.
    /// </summary>
    void DestroyViewChildren()
    {
        int numChildren = transform.GetChildCount();

        for (int i = numChildren - 1; i >= 0; i--)
        {
            GameObject child = transform.GetChild(i).gameObject;

            if (child.name != "Boundary" && child.name != "hand" && child.name != "enclosedBlocks" && child.name != "dustBall" && child.name != "sprayRocks")
            {
                Destroy(child);
            }
        }
    }

    void CreateBlockVisual(Entity entity, Color color)
    {
        GameObject go = Instantiate(Resources.Load("block")) as GameObject;
        go.transform.parent = transform;
        go.transform.localScale = Vector3.one;

        go.name = entity.Name;

        tk2dSprite sprite = go.transform.FindChild("sprite").GetComponent<tk2dSprite>();

        // The sprite is picked by cell type name, so the sprite collection needs one entry per
        // block-like cell type.
        string texName = entity.CellType.ToString();
        sprite.spriteId = sprite.GetSpriteIdByName(texName);

        sprite.color = color;

        // Range(0, 3) on integers excludes 3, so the base angle is 0, 90 or 180; the second term
        // adds -3 to 2 degrees. For example, 1 and -2 give 88 degrees.
        sprite.transform.localEulerAngles =  new Vector3(0, 0, 90 * UnityEngine.Random.Range(0, 3) + UnityEngine.Random.Range(-3, 3));
        // Half of the blocks are also mirrored horizontally, which adds to the variety.
        if (Rand.Bool)
        {
            Vector3 scale = sprite.scale;
            scale.Set(sprite.scale.x * -1, sprite.scale.y, sprite.scale.z);
            sprite.scale = scale;
        }
        
        go.transform.localPosition = ScreenHelper.GridToScreenPosition(entity.AbsoluteAnchorPosition);

        // Only plain blocks keep a shadow.
        if (entity.CellType != CellType.block)
        {
            go.transform.FindChild("shadow").renderer.enabled = false;
        }
    }

    /// <summary>
    /// Allocates one sprite per interior cell of the boundary. For an 8 by 10 boundary that is 6 *
    /// 8 = 48 entries, all inactive and named "fill".
    /// </summary>
    void CreateEnclosedBlockSprites()
    {
        int count = (Settings.BoundaryWidth - 2) * (Settings.BoundaryHeight - 2);

        for (int i = 0; i < count; i++)
        {
            GameObject go = Instantiate(Resources.Load("enclosedBlock")) as GameObject;
            go.transform.parent = enclosedBlocksContainer;
            go.transform.localScale = Vector3.one;
            go.name = "fill";
            go.SetActive(false);
            enclosedBlocks.Add(go.transform);
        }
    }

    /// <summary>
    /// Activates and places the sprite behind the pieces at z 0.5, but leaves it transparent with
    /// its renderer off; BringLevelIn turns the renderer on and fades the container in.
    /// </summary>
    void TurnOnEnclosedBlockSprite(Transform t, Pair pair)
    {
        t.gameObject.SetActive(true);
        Vector3 vec = ScreenHelper.GridToScreenPosition(pair);
        vec.z = 0.5f;
        t.localPosition = vec;
        AnimUtil.SetAlpha(t, 0);
        t.renderer.enabled = false;
    }

    /// <summary>
    /// Rotator sprites use the same scale formula as snake sprites and sit slightly in front at z
    /// 0.05.
    /// </summary>
    void CreateRotatorVisual(Entity entity)
    {
        GameObject go = Instantiate(Resources.Load("rotator")) as GameObject;

        go.transform.parent = transform;

        go.name = entity.Name;

        tk2dSprite sprite = go.GetComponent<tk2dSprite>();

        sprite.scale = Vector3.one * ScreenHelper.GlobalScaleFactor * ScreenHelper.SpriteScaler;

        Vector3 vec = ScreenHelper.GridToScreenPosition(entity.AbsoluteAnchorPosition);
        vec.z = 0.05f;
        go.transform.localPosition = vec;



    }

    

    void CreateSnakeVisual(Entity entity)
    {
        GameObject go = Instantiate(Resources.Load("snake")) as GameObject;

        // The name is set before positioning because PositionAndRotateSnakeSprite looks the entity
        // up in gm.entities by the GameObject's name.
        go.name = entity.Name;

        go.transform.parent = transform;

        PositionAndRotateSnakeSprite(go);

        tk2dSprite sprite = go.GetComponent<tk2dSprite>();

        // The sprite name is "block_" plus the snake type, with "_goal" appended for goals and
        // "_shadow" for the shadow. For example, type 3 as a goal uses "block_3_goal" and
        // "block_3_goal_shadow".
        string texName = GetTextureNameForSnake(entity);


        if (entity.CellType == CellType.goal)
        {
            texName += "_goal";
        }

        sprite.spriteId = sprite.GetSpriteIdByName(texName);

        // scale up the block according to the number of blocks that we're using
        sprite.scale = Vector3.one * ScreenHelper.GlobalScaleFactor * ScreenHelper.SpriteScaler;

        Transform shadow = go.transform.FindChild("shadow");
        Transform winface = go.transform.FindChild("winface");

        // Goals are drawn at z 0.3 without a shadow or a win face.
        if (entity.CellType == CellType.goal)
        {
            shadow.renderer.enabled = false;
            Vector3 vec = go.transform.localPosition;
            vec.z = 0.3f;
            go.transform.localPosition = vec;
            winface.renderer.enabled = false;
        }

        tk2dSprite spriteShadow = shadow.GetComponent<tk2dSprite>();

        spriteShadow.spriteId = spriteShadow.GetSpriteIdByName(texName + "_shadow");
        spriteShadow.scale = sprite.scale;

        CorrectSnakeShadowPosition(go.transform);

        // These casts need every snake, goal or dud entity to be a SnakeEntity. The indicator is
        // placed before the win face because UpdateWinface copies its position.
        UpdateDirectionConstraintIndicator((SnakeEntity)entity);
        UpdateWinface((SnakeEntity)entity);
    }

    /// <summary>
    /// Clears the shadow's local x and y and then moves it 5 right and 5 down in world space, so
    /// the shadow keeps the same screen offset whatever the snake's rotation is.
    /// </summary>
    void CorrectSnakeShadowPosition(Transform snakeTrans)
    {
        Transform shadow = snakeTrans.FindChild("shadow");
        shadow.localPosition = new Vector3(0, 0, shadow.localPosition.z);
        Vector3 pos = shadow.position;
        pos.x += 5;
        pos.y += -5;
        shadow.position = pos;
    }

    /// <summary>
    /// Puts the win face where the direction indicator sits, so it has to run after
    /// UpdateDirectionConstraintIndicator.
    /// </summary>
    void UpdateWinface(SnakeEntity ent)
    {
        Transform trans = transform.FindChild(ent.Name + "/winface");
        trans.localPosition = trans.parent.FindChild("direction").localPosition;
    }


    /// <summary>
    /// Shows an arrow for a horizontal or vertical constraint, or hides it when there is none.
    /// Types 3 to 5 and type 8 have their indicator moved by half a cell.
    /// </summary>
    void UpdateDirectionConstraintIndicator(SnakeEntity ent)
    {
        Transform trans = transform.FindChild(ent.Name + "/direction");

        // Odd rotations turn the parent by 90 degrees, so -90 is added to keep the arrow on the
        // screen axes. For example, a vertical constraint with Rotation 1 gets 90 - 90 = 0
        // locally, which the parent's 90 turns back to vertical.
        int rot = -90 * (ent.Rotation % 2);

        if (ent.Type == 3 || ent.Type == 4 || ent.Type == 5)
        {
            Vector3 vec = trans.localPosition;
            vec.y = -0.5f * ScreenHelper.CellSize.y; // for some dumb reason, the length of this snake is 4 not 3

            trans.localPosition = vec;
        }

        if (ent.Type == 8)
        {
            Vector3 vec = trans.localPosition;
            vec.x = -0.5f * ScreenHelper.CellSize.x;
            vec.y = -0.5f * ScreenHelper.CellSize.y; 

            trans.localPosition = vec;
        }


        switch (ent.directionConstraint)
        {
            case SnakeEntity.DirectionConstraint.vertical:
                trans.renderer.enabled = true;
                trans.localEulerAngles = new Vector3(0, 0, 90 + rot);
                break;
            case SnakeEntity.DirectionConstraint.horizontal:
                trans.renderer.enabled = true;
                trans.localEulerAngles = new Vector3(0, 0, 0 + rot);
                break;
            case SnakeEntity.DirectionConstraint.none:
            default:
                trans.renderer.enabled = false;
                break;
        }
    }

    /// <summary>
    /// Places the sprite at the anchor's screen position plus the offset to the centre of the
    /// piece's bounding box, stores that offset on the Snake component for later moves and drags,
    /// and turns the sprite by 90 degrees per Rotation step.
    /// </summary>
    void PositionAndRotateSnakeSprite(GameObject go)
    {
        // The dictionary indexer throws if no entity has this GameObject's name.
        Entity entity = gm.entities[go.name];
        // figure out position (adjust position to accomodate multiple block entities)
        Vector3 vec = ScreenHelper.GridToScreenPosition(entity.AbsoluteAnchorPosition);

        if (entity.CellType == CellType.goal)
        {
            vec.z = 0.1f;
        }

        go.transform.localPosition = vec;

        Snake snake = go.GetComponent<Snake>();
        snake.SpriteOffsetFromAbsoluteGridPosition = GetSpriteOffsetForMultiblockEntity(entity);
        go.transform.localPosition += snake.SpriteOffsetFromAbsoluteGridPosition;

 
        SnakeEntity snakeEntity = entity as SnakeEntity;

        if (snakeEntity != null)
        {
            go.transform.localRotation = Quaternion.AngleAxis(90 * snakeEntity.Rotation, Vector3.forward);
        }
    }

    /// <summary>
    /// Expects a SnakeEntity; any other entity gives null from the cast, and reading its Type then
    /// throws.
    /// </summary>
    string GetTextureNameForSnake(Entity ent)
    {
        SnakeEntity snakeEnt = ent as SnakeEntity;

        return "block_" + snakeEnt.Type.ToString();
    }

    /// <summary>
    /// Takes the bounding box of the anchor and all its relative blocks, converts the box centre to
    /// screen units with CellSize, and subtracts the anchor's screen position. For example, with
    /// the anchor at (2,3) and relative blocks (0,0), (1,0) and (2,0), x spans 2 to 4 and y stays
    /// at 3, so the centre is (3.0, 3.0) cells before scaling.
    /// </summary>
    Vector2 GetSpriteOffsetForMultiblockEntity(Entity ent)
    {
        int minX = ent.AbsoluteAnchorPosition.x;
        int maxX = minX;

        int maxY = ent.AbsoluteAnchorPosition.y;
        int minY = maxY;

        // figure out position
        foreach (Pair offset in ent.RelativeBlockPositions)
        {
            Pair pos = offset + ent.AbsoluteAnchorPosition;
            minX = Mathf.Min(minX, pos.x);
            maxX = Mathf.Max(maxX, pos.x);
            maxY = Mathf.Max(maxY, pos.y);
            minY = Mathf.Min(minY, pos.y);
        }

        float centerX = (minX + maxX) * 0.5f;
        float centerY = (minY + maxY) * 0.5f;

        centerX *= ScreenHelper.CellSize.x;
        centerY *= ScreenHelper.CellSize.y;

        Vector2 vec = new Vector2(centerX, centerY);

        return vec - ScreenHelper.GridToScreenPosition(ent.AbsoluteAnchorPosition);

    }


    /// <summary>
    /// Does nothing while a move is animating. The model is always rolled back, but the result is
    /// animated only in the playing state; isUndoing makes DoFallout skip the rock spray.
    /// </summary>
    public void UndoStep()
    {
        if (IsAnySnakeMoving)
            return;
  

        SnakeEntity movingEntity = gm.RestoreFromUndoStack();

        if (movingEntity != null && GameState == GameState.playing)
        {
            movingSnake = transform.FindChild(movingEntity.Name).GetComponent<Snake>();

            if (movingSnake == null)
            {
                throw new ApplicationException("moving snake is null: " + movingEntity.Name);
            }

            movingSnakeEntity = movingEntity;
            isUndoing = true;

            ProcessMovesVisually();
        }
    }

    /// <summary>
    /// Shared between a move's start and its chunk callbacks: the moving snake's component and
    /// entity, its direction, whether this turn actually moved, and the lazily created effect
    /// pools.
    /// </summary>
    Dir currentDir;
    bool isUndoing;
    Snake movingSnake;
    SnakeEntity movingSnakeEntity;
    bool movedThisTurn;
    List<sprayRock> sprayRocks;
    List<Transform> snakeTrails;

    /// <summary>
    /// Entry point for a player move. The model runs the whole move at once and queues its results,
    /// then ProcessMovesVisually plays them back.
    /// </summary>
    public void TryMoveSnake(SnakeEntity snakeEnt, Dir dir)
    {
        // queue up the command if there's something moving
        if (IsAnySnakeMoving)
        {
            // While another move is animating, this call retries every 0.1 seconds until the board
            // is free, so requests are delayed rather than lost.
            ExecuteAfter(0.1f, () => TryMoveSnake(snakeEnt, dir));
            return;
        }

        if (snakeEnt == null)
            return;

        Transform snakeTransform = transform.FindChild(snakeEnt.Name);

        if (snakeTransform != null)
        {
            GameObject go = snakeTransform.gameObject;

            if (go)
            {
                movingSnake = go.GetComponent<Snake>();
                movingSnakeEntity = snakeEnt;
                gm.LoopBasedTryMove(snakeEnt.Name, dir);
                ProcessMovesVisually();
                currentDir = dir;
                isUndoing = false; 
                UpdateHud();
            }
        }
    }

    /// <summary>
    /// Recomputes the stored sprite offset for the snake currently moving; callers need movingSnake
    /// and movingSnakeEntity to be set, which is the case only during a move.
    /// </summary>
    public void UpdateSpriteOffsetForCurrentSnake()
    {
        movingSnake.SpriteOffsetFromAbsoluteGridPosition = GetSpriteOffsetForMultiblockEntity(movingSnakeEntity);
    }

    /// <summary>
    /// Windows-only check that the stored offset matches a fresh calculation. It compares
    /// magnitudes per axis with a tolerance of 1, so offsets that differ only in sign pass.
    /// </summary>
    void TestSpritePosition()
    {
        if ( Settings.IsWindows )
        {
            Vector2 expectedOffset = GetSpriteOffsetForMultiblockEntity(movingSnakeEntity);
            Vector2 actualOffset = movingSnake.SpriteOffsetFromAbsoluteGridPosition;

            if (Mathf.Abs(Mathf.Abs(expectedOffset.x) - Mathf.Abs(actualOffset.x)) > 1 || Mathf.Abs(Mathf.Abs(expectedOffset.y) - Mathf.Abs(actualOffset.y)) > 1)
            {
                throw new ApplicationException("position is wrong");
            }
        }

    }

    /// <summary>
    /// Plays the queued move results one at a time. Each animation gets this method as its
    /// completion callback, so the next chunk is dequeued only after the previous one finishes;
    /// not_moved moves straight on without animating.
    /// </summary>
    void ProcessMovesVisually()
    {
        if (gm.MoveResultChunkList.Count > 0)
        {
            IsAnySnakeMoving = true;

            MoveResultChunk mrc = gm.MoveResultChunkList.Dequeue();

            switch (mrc.MoveResult)
            {
                case MoveResult.moved:
                    movedThisTurn = true;
                    // Only moved plays the hit sound and counts the turn as a real move; the other
                    // movement results animate silently.
                    audioMgr.inst.PlayHitSound(movingSnakeEntity.Type);
                    movingSnake.AnimateToNewLocation(mrc.Pair, ProcessMovesVisually);
                    break;
                case MoveResult.moved_no_collision:
                case MoveResult.bounce_back:
                case MoveResult.rotator:
                    // don't hit the sound 
                    movingSnake.AnimateToNewLocation(mrc.Pair, ProcessMovesVisually);
                    break;
                case MoveResult.rotated:
                    // The direction arrow is hidden during the turn and shown again at the end of
                    // the queue by UpdateDirectionConstraintIndicator.
                    movingSnake.transform.FindChild("direction").renderer.enabled = false;

                    movingSnake.RotateQuarterTurn(mrc.IsClockwise, mrc.Pair, ProcessMovesVisually);
                    break;
                case MoveResult.not_rotated:
                    movingSnake.Wriggle(ProcessMovesVisually);
                    break;
                case MoveResult.not_moved:
                    ProcessMovesVisually();
                    break;
                default:
                    // A result value with no case here throws instead of being skipped.
                    throw new ApplicationException("missing: " + mrc.MoveResult);
            }
        }
        else // we're finished
        {
            // Once the queue is empty, the view is finalised for this move and input is unlocked.
            // movingSnake is cleared, but movingSnakeEntity stays set.
            string entityName = movingSnake.name;
            UpdateDirectionConstraintIndicator((SnakeEntity)gm.entities[entityName]);
            TestSpritePosition();
            movingSnake = null;
            
            IsAnySnakeMoving = false;

            if (movedThisTurn)
            {
                // The puzzle is checked for a win only after a turn in which something moved, and
                // that check is passed as BadgeManager's callback.
                int lc = ++historicalMoveCount;
                BadgeManager.RegisterRockMove(CheckIfPuzzleSolved, lc);
            }
            movedThisTurn = false;

            
        }

        UpdateHud();
    }



    /// <summary>
    /// The level counts as won when every entity of cell type snake reports its goal fulfilled;
    /// with no such entities, win stays true. Each snake's win face is turned on or off to match.
    /// </summary>
    public void CheckIfPuzzleSolved()
    {
        bool lastWin = true;
        bool win = true;
        bool ranOutOfSnakes = false;

        foreach (Entity ent in gm.entities.Values)
        {
            if (ent.CellType == CellType.snake)
            {
                SnakeEntity snakeEnt = ent as SnakeEntity;

                bool snakeWin = snakeEnt.IsGoalFulfilled();
                win &= snakeWin;

                GameObject go = transform.FindChild(ent.Name).gameObject;

                if ( snakeWin)
                {
                    
                    ranOutOfSnakes |= lastWin;
                    go.GetComponent<Snake>().TurnOnWinFace();

                }
                else
                {
                    go.GetComponent<Snake>().TurnOffWinFace();
                }

            }

           
            
        }

        // A win counts only outside design mode while playing. It saves stars and moves, unlocks
        // the next level if it is still locked at -1, and leaves the playing state so that no
        // further moves are taken.
        if (win && !Settings.IsDesignMode && GameState == GameState.playing)
        {
            audioMgr.inst.PlayAudio("levelCompleteClip");
            avatar.DoAction(avatarController.FoxAction.clap);
            Metrics.LevelEvent("solved");
            Settings.AppendMoveCountToUpload(gm.MoveCount);
            currentLevel.CurrentStars = progressIndicator.GetCurrentStarLevel(gm.MoveCount);
            currentLevel.CurrentMoves = gm.MoveCount;

            if ( listManager.LevelIndex+1 < listManager.Levels.Count )
            {
                LevelInfo nextInfo = listManager.Levels[listManager.LevelIndex + 1];

                if ( nextInfo.StarsPR == -1)
                {
                    nextInfo.StarsPR = 0;
                }
            }

            SetGameState(GameState.notPlaying);
            ExecuteAfter(0.3f, () => BadgeManager.RegisterLevelCompletion(() =>
                                         {
                                             GetComponent<winnerShowScript>().enabled = true;
                                             StartCoroutine(GetComponent<winnerShowScript>().coTransitionToGameOver());
                                             HideSnakeTrails();
                                         }));
        }
        else if ( !Settings.HaveHintsBeenViewed && gm.MoveCount >= progressIndicator.oneStarCount)
        {
            GetComponent<HudScript>().HighlightHintButton();
        }
    }

    /// <summary>
    /// Shakes the board by 2 degrees for 0.3 seconds and sprays rocks from the moving snake, except
    /// during an undo. The rock pool is created on first use.
    /// </summary>
    public void DoFallout()
    {
        iTweenExtensions.ShakeRotation(gameObject, new Vector3(0, 0, 2), 0.3f, 0.0f);

        if (sprayRocks == null)
            SetupRockSpray();
        
        if (!isUndoing)
            DoRockSpray();
    }


    /// <summary>
    /// Creates five inactive spray rocks under the persistent "sprayRocks" child, which is why
    /// DestroyViewChildren keeps that child.
    /// </summary>
    void SetupRockSpray()
    {
        sprayRocks = new List<sprayRock>();

        for (int i = 0; i < 5; i++)
        {
            GameObject go = Instantiate(Resources.Load("sprayRock")) as GameObject;
            sprayRock sr = go.GetComponent<sprayRock>();
            sprayRocks.Add(sr);
            sr.transform.parent = transform.FindChild("sprayRocks");
            sr.transform.localPosition = Vector3.zero;
            go.SetActive(false);
        }

      
    }


    /// <summary>
    /// Places the spray container on the moving snake's leading edge in currentDir and starts all
    /// five rocks with the snake's colour. It needs movingSnake, so it only works during a move.
    /// </summary>
    void DoRockSpray()
    {
        Vector3 sprayPos = movingSnake.transform.localPosition;
     
        tk2dSprite sprite = movingSnake.GetComponent<tk2dSprite>();

        Vector3 extents = sprite.GetBounds().extents; // sprite can already be rotated, so this is proper even if the box is rotate

        // For odd rotations the extents are swapped, so x and y follow the board axes.
        if ( movingSnakeEntity.Rotation % 2 == 1 )
        {
            extents = new Vector3(extents.y, extents.x, 0);
        }
        

        Vector3 edgeOffset = Vector3.zero;

        if (currentDir == Dir.w)
        {
            edgeOffset = new Vector3(-extents.x, 0, 0);

        }
        else if (currentDir == Dir.n)
        {
            edgeOffset = new Vector3(0, extents.y, 0);
        }
        else if (currentDir == Dir.e)
        {
            edgeOffset = new Vector3(extents.x, 0, 0);
        }
        else // (currentDir == Dir.s)
        {
            edgeOffset = new Vector3(0, -extents.y, 0);
        }

        sprayPos += edgeOffset;

        // Pulls the spray slightly toward the camera so it draws over the snake.
        sprayPos += new Vector3(0, 0, -0.1f);

        transform.FindChild("sprayRocks").localPosition = sprayPos;

        for (int i = 0; i < 5; i++)
        {
            sprayRocks[i].Begin(sprite.color, currentDir);
        }
    }




    /// <summary>
    /// Snakes without a GameObject are skipped.
    /// </summary>
    void TurnOffAllWinFaces()
    {
        foreach (Entity ent in gm.entities.Values.Where(e => e.CellType == CellType.snake))
        { 
            Transform trans = transform.FindChild(ent.Name);
            if (trans != null)
            {
                trans.GetComponent<Snake>().TurnOffWinFace();
            }
        }

    }

    /// <summary>
    /// Snaps the dragged entity's GameObject to the model's anchor, keeps its z so the layering is
    /// unchanged, and for snakes adds the stored centre offset.
    /// </summary>
    public void MoveVisualsForDrag(string entityName)
    {
        Settings.IsDirty = true;

        Entity ent = gm.entities[entityName];
        Transform trans = transform.FindChild(entityName);

        Vector3 vec = ScreenHelper.GridToScreenPosition(ent.AbsoluteAnchorPosition);

        vec.z = trans.localPosition.z;
        trans.localPosition = vec;

        Snake snakeComp = trans.GetComponent<Snake>();

        if (snakeComp != null)
        {
            trans.localPosition += snakeComp.SpriteOffsetFromAbsoluteGridPosition;
        }
    }

    /// <summary>
    /// Design-mode toggle: a plain block at the anchor is removed from the cell, the dictionary and
    /// the view. Any other entity there is left alone, and an empty anchor gets a new one-cell
    /// block. The level is marked dirty in every case.
    /// </summary>
    public void ToggleBlockAt(Pair loc)
    {
        Entity ent = gm.FindEntityByAnchorPosition(loc);

        if ( ent != null )
        {
            if (ent.CellType == CellType.block)
            {
                GameObject go = transform.FindChild(ent.Name).gameObject;
                gm.ClearCell(loc);
                gm.entities.Remove(ent.Name);
                Destroy(go);
            }
        }
        else
        {
            Entity newBlock = new Entity
                              {
                                  CellType = CellType.block,
                                  AbsoluteAnchorPosition = loc.Clone(),
                                  RelativeBlockPositions = new List<Pair>()
                              };
            newBlock.AbsoluteAnchorPosition = loc;
            gm.entities.Add(newBlock.Name, newBlock);
            newBlock.RelativeBlockPositions.Add(Pair.Zero);
            gm.WriteEntityToCell(loc, newBlock);
            // Blocks added here are drawn white, while blocks loaded in DrawLevel use the edge
            // colour.
            CreateBlockVisual(newBlock, Color.white);
        }

        Settings.IsDirty = true;
    }


    public int MoveCount { get { return gm.MoveCount; } }

    /// <summary>
    /// Moves the progress marker to the current move count; design mode has no progress indicator
    /// to update.
    /// </summary>
    void UpdateHud()
    {
        if (!Settings.IsDesignMode)
        {
            progressIndicator.SetMoveIndicatorPosition(gm.MoveCount);
        }
    }


    /// <summary>
    /// Design mode shows the level's file name. Play shows a one-based position, for example index
    /// 2 of 20 levels gives "level 3 of 20", with the level id added on Windows. The text fades in
    /// and fades out again after two seconds.
    /// </summary>
    public void UpdateLevelNameText()
    {
        tk2dTextMesh levelNameMesh = GameObject.Find("LevelNameText").GetComponent<tk2dTextMesh>();

        if (Settings.IsDesignMode)
        {
            levelNameMesh.text = currentLevel.Filename;
        }
        else
        {
            levelNameMesh.text = String.Format("level {0} of {1}", (listManager.LevelIndex + 1).ToString(), listManager.Levels.Count);

            if(Settings.IsWindows)
            {
                levelNameMesh.text += " - " + listManager.CurrentLevel.Id;
            }
        }

        levelNameMesh.Commit();

        StartCoroutine(AnimUtil.coFade(levelNameText.transform, 0f, 1f, 0.3f));

        ExecuteAfter(2f, () =>
        {
            StartCoroutine(AnimUtil.coFade(levelNameText.transform, 1f, 0f, 0.3f));
        });

  
    }


    /// <summary>
    /// Always ends by refreshing input enablement and HUD buttons, whatever the new state is. An
    /// unknown state throws after the field has already been changed.
    /// </summary>
    public void SetGameState(GameState newGameState)
    {
        GameState oldState = GameState;
        this.GameState = newGameState;

        switch(newGameState)
        {
            case GameState.playing:
                ToggleRotatorMovement(true);
                avatar.TimerEnabled = true;

                // Entering play from design snapshots every snake so that returning to design can
                // undo the test play.
                if(oldState == GameState.designing)
                {
                    SaveStateOfMovableItems();
                }

                break;
            case GameState.notPlaying:

                break;
            case GameState.designing:

                // Going back to design mode restores the snapshot, stops rotators and clears win
                // faces.
                if (oldState == GameState.playing)
                {
                    RestoreStateOfMovableItems();
                }

                ToggleRotatorMovement(false);
                TurnOffAllWinFaces();
                
                break;
            case GameState.teaching:

                break;
            default:
                throw new ApplicationException("unkonwn games state");
        }

        UpdateInputEnablementForGameState();
        GetComponent<HudScript>().UpdateHudButtonState();
    }

    /// <summary>
    /// The wash covers the board and its collider takes the clicks. Input is recomputed 0.1 seconds
    /// later by name, since UpdateInputEnablementForGameState reads whether the wash renderer is
    /// on.
    /// </summary>
    public void ToggleDialogBackground(bool showIt)
    {
        GameObject.Find("BackgroundWash").renderer.enabled = showIt;
        GameObject.Find("BackgroundWash").collider.enabled = showIt;
        Invoke("UpdateInputEnablementForGameState", 0.1f);
    }

    /// <summary>
    /// The wash renderer acts as a modal flag that turns off all three input handlers. Design input
    /// needs design mode and the designing state, file input also needs design input and the
    /// Windows editor, and play input needs the playing state.
    /// </summary>
    public void UpdateInputEnablementForGameState()
    {
        bool backgroundIsUp = GameObject.Find("BackgroundWash").renderer.enabled; //BackgroundWash

        InputManagerDesign im = GetComponent<InputManagerDesign>();
        InputManagerFileIO imIO = GetComponent<InputManagerFileIO>();
        InputManagerPlay imP = GetComponent<InputManagerPlay>();
     
        im.enabled = ( backgroundIsUp == false && Settings.IsDesignMode && GameState == GameState.designing);
        imIO.enabled = (backgroundIsUp == false && im.enabled && Application.platform == RuntimePlatform.WindowsEditor);
        imP.enabled = (backgroundIsUp == false && GameState == GameState.playing);

    }

   
    /// <summary>
    /// Only animations whose clip is named "rotateAnimation" are affected; playing is queued rather
    /// than restarted, and stopping halts them at once.
    /// </summary>
    void ToggleRotatorMovement(bool isPlaying)
    {
        Animation[] anims = gameObject.GetComponentsInChildren<Animation>();

        foreach (Animation anim in anims)
        {
            if (anim.clip != null && anim.clip.name == "rotateAnimation")
            {
                if (isPlaying)
                {
                    anim.PlayQueued(anim.clip.name);
                }
                else
                {
                    anim.Stop();
                }
            }
        }
        
    }


    /// <summary>
    /// Sizes the boundary sprite to the full boundary in cells times CellSize; it is visible only
    /// in design mode.
    /// </summary>
    void DrawBoardLines()
    {
        Transform boundaryTrans = transform.FindChild("Boundary");

        tk2dSlicedSprite boundary = boundaryTrans.GetComponent<tk2dSlicedSprite>();

        float width = Settings.BoundaryWidth * ScreenHelper.CellSize.x;
        float height = Settings.BoundaryHeight * ScreenHelper.CellSize.y;

        boundary.dimensions = new Vector2(width, height);

        boundaryTrans.renderer.enabled = Settings.IsDesignMode;
    }


    /// <summary>
    /// The visual is destroyed before the entity is deleted, since the lookup uses the entity's
    /// name. Deleting a snake also removes its goal, and deleting a goal removes the snake with the
    /// same Id.
    /// </summary>
    public void DeleteSelectedItem(Entity ent)
    {
        Settings.IsDirty = true;
        // destroy visual representation
        Destroy(transform.FindChild(ent.Name).gameObject);

        // delete the entity
        gm.DeleteEntity(ent);

        if (ent is SnakeEntity)
        {
            SnakeEntity snakeEnt = (ent as SnakeEntity);
            
            if (snakeEnt.Goal != null)
            {
                SnakeEntity goal = snakeEnt.Goal;
                Destroy(transform.FindChild(goal.Name).gameObject);
                gm.DeleteEntity(goal);
            }

            if (ent.CellType == CellType.goal) // deleting the goal with the snake
            {
                SnakeEntity wholeSnake = gm.entities.Values.FirstOrDefault(e => (e.CellType == CellType.snake) && ((SnakeEntity)e).Id == snakeEnt.Id) as SnakeEntity;

                if (wholeSnake != null)
                {
                    Destroy(transform.FindChild(wholeSnake.Name).gameObject);
                    gm.DeleteEntity(wholeSnake);
                }
            }
        }

    }


    /// <summary>
    /// Refuses once the count of snake-type entities reaches MaxSnakeCount. On success both the
    /// snake's and its goal's visuals are built, and the same colouring covers both.
    /// </summary>
    public bool AddSnakeToBoard(CellType cellType, int tParam)
    {
        int snakeCount = gm.entities.Values.Where(e => e.CellType == CellType.snake).Count();

        if (snakeCount >= Settings.GetVal<int>("MaxSnakeCount"))
        {
            return false;
        }

        SnakeEntity snakeEnt = gm.levelLoader.AddSnakeToBoard(tParam);

        if (snakeEnt != null)
        {
            CreateVisuals(snakeEnt);
            CreateVisuals(snakeEnt.Goal);
            SetColors(snakeEnt);
        }

        // The dirty flag is only ever set here, never cleared, and the return value reports
        // whether the snake was added.
        Settings.IsDirty |= snakeEnt != null;
        
        return snakeEnt != null;
            
    }

    /// <summary>
    /// The constraint is set before CreateVisuals because CreateSnakeVisual draws the direction
    /// indicator from it.
    /// </summary>
    public bool AddDudToBoard(CellType cellType, int tParam, SnakeEntity.DirectionConstraint constraint)
    {
        SnakeEntity snakeEnt = gm.levelLoader.AddDudToBoard(tParam);


        if (snakeEnt != null)
        {
            snakeEnt.directionConstraint = constraint;
            CreateVisuals(snakeEnt);
            SetColors(snakeEnt);
        }

        Settings.IsDirty |= snakeEnt != null;

        return snakeEnt != null;

    }


    /// <summary>
    /// Adds a non-snake entity of the given cell type and builds its visual; a null result leaves
    /// the board and the dirty flag unchanged.
    /// </summary>
    public bool AddNonSnakeToBoard(CellType cellType)
    {
        Entity entity = gm.levelLoader.AddEntityToBoard(cellType);

        if (entity != null)
        {
            CreateVisuals(entity);
            SetColors(entity);
        }

        Settings.IsDirty |= entity != null;
        
        return entity != null;
    }

   

    /// <summary>
    /// Clears the dictionary first so each name is added only once; goals and duds are included
    /// because they are SnakeEntity too.
    /// </summary>
    void SaveStateOfMovableItems()
    {
        savedSnakes.Clear();

        foreach (SnakeEntity ent in gm.entities.Values.Where(e => e is SnakeEntity))
        {
            savedSnakes.Add(ent.Name, ent.Clone());
        }
    }

    /// <summary>
    /// An empty snapshot means play never started from design, so nothing is restored. Each snake
    /// is erased from the grid, given its saved anchor, relative blocks and rotation, written back,
    /// and has its sprite and shadow re-placed. The dictionary indexer throws for a snake that has
    /// no saved entry.
    /// </summary>
    void RestoreStateOfMovableItems()
    {
        if (savedSnakes.Count == 0)
            return;

        foreach (SnakeEntity ent in gm.entities.Values.Where(e => e is SnakeEntity))
        {
            gm.EraseEntity(ent);

            SnakeEntity savedEnt = savedSnakes[ent.Name];
            ent.AbsoluteAnchorPosition = savedEnt.AbsoluteAnchorPosition;

            // Values are copied into the existing Pair objects index by index, so the saved entity
            // must have at least as many relative blocks as the current one.
            for (int i = 0; i < ent.RelativeBlockPositions.Count; i++)
            {
                ent.RelativeBlockPositions[i].x = savedEnt.RelativeBlockPositions[i].x;
                ent.RelativeBlockPositions[i].y = savedEnt.RelativeBlockPositions[i].y;
            }

            ent.Rotation = savedEnt.Rotation;

            gm.WriteEntityToCells(ent);

            PositionAndRotateSnakeSprite(transform.FindChild(ent.Name).gameObject);

            CorrectSnakeShadowPosition(transform.FindChild(ent.Name));
        }

        // a rotator or a snake may have overwritten the rotator
        // need to put it back
        gm.RestoreOverwrittenRotators();
    }

    /// <summary>
    /// Design-mode rotation of a selected snake; other entities are ignored. A successful rotation
    /// hides the arrow and turns a quarter with false as the clockwise flag, then redraws the
    /// arrow; a failed one only wriggles.
    /// </summary>
    public void TryRotateSelectedItem(Entity ent)
    {
        if (!(ent is SnakeEntity))
        {
            return;
        }
        GameObject go = transform.FindChild(ent.Name).gameObject;

        MoveResult mr = gm.TryRotate(false, ent.Name, ent.AbsoluteAnchorPosition);

        movingSnake = go.GetComponent<Snake>();
        movingSnakeEntity = ent as SnakeEntity;

        if (mr == MoveResult.rotated)
        {
            movingSnake.transform.FindChild("direction").renderer.enabled = false;

            movingSnake.RotateQuarterTurn(false, ent.AbsoluteAnchorPosition, () => UpdateDirectionConstraintIndicator(movingSnakeEntity) );
        }
        else
        {
            movingSnake.Wriggle(null);
        }
    }


    void SetKeyboardSelection()
    {
    }


    /// <summary>
    /// Shows the board and hands off to winnerShowScript. After 0.7 seconds the active enclosed
    /// blocks are made visible and faded in, and after 0.75 seconds outside design mode the avatar
    /// enters in the style that matches the state.
    /// </summary>
    public void BringLevelIn()
    {
        AnimUtil.SetAlpha(transform, 1);

        GetComponent<winnerShowScript>().enabled = true;

        GetComponent<winnerShowScript>().CoalesceBlocks();

        SwapOutGameOverUIBringInView();

        ExecuteAfter(0.7f, () =>
                               {
                                   foreach (Transform enclosedBlock in enclosedBlocks)
                                   {
                                       if (enclosedBlock.gameObject.activeInHierarchy)
                                       {
                                           enclosedBlock.renderer.enabled = true;
                                       }
                                   }

                                   StartCoroutine(AnimUtil.coFade(enclosedBlocksContainer, 0f, 1f, 0.2f));
                               });

        if (!Settings.IsDesignMode)
        {
            ExecuteAfter(0.75f, () =>
                                    {
                                        if (GameState == GameState.playing)
                                        {
                                            avatar.DoAction(avatarController.FoxAction.enter_slide);
                                        }
                                        else if (isHinting)
                                        {
                                            avatar.DoAction(avatarController.FoxAction.enter_teacher);
                                        }
                                    });
        }
    }

    /// <summary>
    /// Moves the board to its computed offset. If the game-over UI is within 10 units of the
    /// drawing centre on x, it is faded out over 0.3 seconds and then moved to the mirrored
    /// position on the left.
    /// </summary>
    void SwapOutGameOverUIBringInView()
    {
        // move out game over ui
        transform.position = ScreenHelper.LevelOffset;

        Transform gameOverTrans = GameObject.Find("GameOverUI").transform;

        if (Mathf.Abs(gameOverTrans.localPosition.x - ScreenHelper.DrawingOffset.x) < 10)
        {
            StartCoroutine(AnimUtil.coFade(gameOverTrans, 1f, 0f, 0.3f));

            gameOverTrans.position = new Vector3(ScreenHelper.DrawingOffset.x, ScreenHelper.DrawingOffset.y, 0);

            ExecuteAfter(0.3f, () =>
                                   {
                                       gameOverTrans.position = new Vector3(-ScreenHelper.DrawingOffset.x,
                                                                            ScreenHelper.DrawingOffset.y, 0);
                                   });
        }
    }

    /// <summary>
    /// Starts one continuous particle effect from just past the right edge of the screen, drifting
    /// left.
    /// </summary>
    void SetupParticleEngine()
    {
        GameObject go = Instantiate(Resources.Load("controls/ParticleEngine")) as GameObject;
        ParticleEngine pe = go.GetComponent<ParticleEngine>();
        go.transform.parent = GameObject.Find("CenterAnchor").transform;
        go.transform.localPosition = new Vector3(tk2dCamera.inst.ScaledResolution.x*0.5f + 10, 0, 1.9f);

        ParticleEngine.ParticleEffect pef = new ParticleEngine.ParticleEffect();

        // bring particles in from left
        pef.Acceleration = new Vector3(-60, 0, 0); 
        pef.isEnabled = true;
        pef.EmitStop = -1; // let it run for ever ...
        pef.Rate = 2;
        pef.LifeSpan = 4;  // at this speed if lifespan is longer than ~4 seconds, the screen will completely fill
        pef.SpinVariation = new Vector3(0, 0, 90);
        pef.Scale = 1.7f;
        pef.ScaleVariation = 1.5f;
        pef.FinalScale = 1.7f;
        pef.FinalScaleVariation = 0.5f;
        pef.Alpha = 0.5f;
        pef.FinalAlpha = 0.1f; // fade
        pef.Direction = new Vector3(-1, -0.1f, 0);  // bring in from the left
        pef.DirectionVariation = new Vector3(0, 0.1f, 0); // some variation in motion
        pef.Speed = 200;
        pef.SpeedVariation = 50;

        // Difficulties 0 and 1 share one tint pair and 2 uses another; other values or a null
        // chapter keep the default tint.
        if (listManager.CurrentChapter != null)
        {
            switch (listManager.CurrentChapter.Difficulty )
            {
                case 0:
                case 1:
                    pef.Tint = ColorUtil.ColorFromHex("f2bb2d");
                    pef.FinalTint = ColorUtil.ColorFromHex("ab6f29");
                    break;
                case 2:
                    pef.Tint = ColorUtil.ColorFromHex("ffffff");
                    pef.FinalTint = ColorUtil.ColorFromHex("dddddd");
                    break;
            }
        }


        tk2dSprite sprite = GameObject.Find("zParticle").GetComponent<tk2dSprite>();

        pef.Shape = sprite;

      

      

        pe.Effects = new ParticleEngine.ParticleEffect[1];
        pe.Effects[0] = pef;

       


       
        pe.StartEngine();
    }

    /// <summary>
    /// Creates the dust ball pool under the persistent "dustBall" child, parked off screen at x
    /// 10000 with random spins, and hides it.
    /// </summary>
    void InitializeSnakeTrails()
    {
        snakeTrails = new List<Transform>();

        for (int i = 0; i < numSnakeTrails; i++)
        {
            GameObject go = Instantiate(Resources.Load("dustBall")) as GameObject;

            Transform trans = go.transform;
            go.name = "snakeTrail";
            trans.parent = transform.FindChild("dustBall");
            trans.localPosition = new Vector3(10000, 0, 0);
            trans.localEulerAngles = new Vector3(0, 0, 360.0f * UnityEngine.Random.value);
            snakeTrails.Add(trans);
        }

        HideSnakeTrails();
        
    }

    /// <summary>
    /// Only switches renderers off; positions are left as they are until the next
    /// DisplaySnakeTrails.
    /// </summary>
    void HideSnakeTrails()
    {
        for (int i = 0; i < numSnakeTrails; i++)
        {
            snakeTrails[i].renderer.enabled = false;
        }

    }

    /// <summary>
    /// Spreads the pool along the move at fractions i/n, which for 10 balls is 0 to 0.9, so none
    /// lands exactly on finish. Each ball gets 0 to 10 units of jitter and appears 0.015 seconds
    /// after the one before it, fading from 1 to 0 over 0.2 seconds, in the moving snake's colour.
    /// </summary>
    public void DisplaySnakeTrails(Vector3 start, Vector3 finish)
    {
        float step = 0.15f / numSnakeTrails;

        for (int i = 0; i < numSnakeTrails; i++)
        {
            Transform dustBall = snakeTrails[i];

            float param = (float)i / numSnakeTrails;

            Vector3 pos = Vector3.Lerp(start, finish, param);
            pos.x += 10 * UnityEngine.Random.value;
            pos.y += 10 * UnityEngine.Random.value;
            pos.z = 0.05f;

            dustBall.localPosition = pos;

            Color color = ColorUtil.Dic[movingSnakeEntity.Color];
            color.a = 0;

            dustBall.GetComponent<tk2dSprite>().color = color;

            ExecuteAfter(i * step, () =>
            {
                dustBall.renderer.enabled = true;
                StartCoroutine(AnimUtil.coFade(dustBall, 1f, 0f, 0.2f));
            });

        }
    }

    /// <summary>
    /// Chapter play time tracking; the flag stops a second start from moving the start time.
    /// </summary>
    bool isTimerRunning;
    float chapterTimerStart;

    void StartChapterTimer()
    {
        if ( !isTimerRunning && !Settings.IsDesignMode )
        {
            isTimerRunning = true;
            chapterTimerStart = Time.time;
            print("StartChapterTimer");
        }
    }

    /// <summary>
    /// Adds elapsed time rounded to whole minutes, so 89 seconds adds 1 and 29 seconds adds 0.
    /// Design mode and a null chapter add nothing.
    /// </summary>
    void StopChapterTimer()
    {
        if ( isTimerRunning && !Settings.IsDesignMode && listManager.CurrentChapter != null)
        {
            isTimerRunning = false;
            float elapsedSeconds = Time.time - chapterTimerStart;
            int minutes = Mathf.RoundToInt(elapsedSeconds / 60.0f);
            listManager.CurrentChapter.PlayTimeInMinutes += minutes;
            print("StopChapterTimer: added " + minutes);
        }
    }


    

    /// <summary>
    /// Activates the first hint label, fades it in over 0.3 seconds and fades it out after two
    /// seconds.
    /// </summary>
    void FlashButtonLabelHint()
    {
        Transform transHints = tk2dCamera.inst.transform.FindChild("LowerCenterAnchor/buttonHints");
        transHints.GetChild(0).gameObject.SetActive(true);
        AnimUtil.SetAlpha(transHints, 0);

        StartCoroutine(AnimUtil.coFade(transHints, 0f, 1f, 0.3f));
        ExecuteAfter(2f, () =>
                         {

                             StartCoroutine(AnimUtil.coFade(transHints, 1f, 0f, 0.3f));
                         });
    }

    /// <summary>
    /// Stops the timer and saves the move count when the play screen goes away.
    /// </summary>
    void OnDestroy()
    {
        StopChapterTimer();

        // update the move count
        PlayerSafePrefs.SetInt(Settings.HistoricalMoveCountKey, historicalMoveCount);

    }

    /// <summary>
    /// Focus events start the timer and pause events stop it; the running flag makes repeated calls
    /// have no effect.
    /// </summary>
    void OnApplicationFocus()
    {
        StartChapterTimer();
    }

    void OnApplicationPause()
    {
        StopChapterTimer();
    }
}

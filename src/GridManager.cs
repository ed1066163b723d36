using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The board: the pieces by name, the cells they fill, the flicks with their undo and move record,
/// and the designer's placement. The cells run 0..BoundaryWidth-1 by 0..BoundaryHeight-1. Goals
/// fill no cell, so pieces pass over them; rotators fill theirs but let pieces onto them.
/// </summary>
public class GridManager
{
    static GridManager instance;

    public static GridManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GridManager();
            }
            return instance;
        }
    }

    public Dictionary<string, Entity> entities = new Dictionary<string, Entity>();
    public Dictionary<int, Entity> CurrentCells = new Dictionary<int, Entity>();
    public List<Entity> Rotators = new List<Entity>();
    public List<Pair> EnclosedCells = new List<Pair>();
    public Queue<MoveResultChunk> MoveResultChunkList = new Queue<MoveResultChunk>();
    public LevelLoader levelLoader;

    public int MoveCount { get; private set; }

    Stack<MoveUndoUnit> undoStack = new Stack<MoveUndoUnit>();
    List<string> moveRecord = new List<string>();

    GridManager()
    {
        levelLoader = new LevelLoader(this);
    }

    public void InitializeCellList()
    {
        CurrentCells.Clear();
        Rotators.Clear();

        // Rotators go first, so a piece standing on one overwrites its cell.
        foreach (Entity entity in entities.Values.Where(e => e.CellType == CellType.rotator))
        {
            Rotators.Add(entity);
            WriteEntityToCells(entity);
        }
        foreach (Entity entity in entities.Values.Where(e => e.CellType != CellType.rotator))
        {
            WriteEntityToCells(entity);
        }
    }

    public void CreateLevel()
    {
        MoveCount = 0;
        undoStack.Clear();
        moveRecord.Clear();
        MoveResultChunkList.Clear();
        FindEnclosedCells();
    }

    /// <summary>
    /// Floods from a ring one cell outside the pieces' bounding box; the cells inside the box that
    /// the flood cannot reach past the blocks and bounces are walled in.
    /// </summary>
    void FindEnclosedCells()
    {
        EnclosedCells.Clear();
        Pair min, max;
        if (!GetBounds(out min, out max))
        {
            return;
        }

        var walls = new HashSet<Pair>(entities.Values.Where(e => e.CellType == CellType.block || e.CellType == CellType.bounce).SelectMany(e => GetCells(e)));
        var reached = new HashSet<Pair>();
        var open = new Queue<Pair>();
        reached.Add(min - new Pair(1, 1));
        open.Enqueue(min - new Pair(1, 1));
        while (open.Count > 0)
        {
            Pair cell = open.Dequeue();
            foreach (Dir dir in Enum.GetValues(typeof(Dir)))
            {
                Pair next = cell + GetOffsetFromDir(dir);
                if (next.x >= min.x - 1 && next.x <= max.x + 1 && next.y >= min.y - 1 && next.y <= max.y + 1 && !walls.Contains(next) && reached.Add(next))
                {
                    open.Enqueue(next);
                }
            }
        }

        for (int y = min.y; y <= max.y; y++)
        {
            for (int x = min.x; x <= max.x; x++)
            {
                Pair cell = new Pair(x, y);
                if (!walls.Contains(cell) && !reached.Contains(cell))
                {
                    EnclosedCells.Add(cell);
                }
            }
        }
    }

    public Pair GetLevelSize()
    {
        Pair min, max;
        if (!GetBounds(out min, out max))
        {
            return Pair.Zero;
        }
        return max - min + new Pair(1, 1);
    }

    public Vector2 GetCenterOffset()
    {
        Pair min = Pair.Zero, max = new Pair(Settings.BoundaryWidth - 1, Settings.BoundaryHeight - 1);
        if (!Settings.IsDesignMode && !GetBounds(out min, out max))
        {
            return Vector2.zero;
        }
        return new Vector2(min.x + max.x, min.y + max.y) * (0.5f * ScreenHelper.GlobalScaleFactor);
    }

    bool GetBounds(out Pair min, out Pair max)
    {
        List<Pair> cells = entities.Values.SelectMany(e => GetCells(e)).ToList();
        min = null;
        max = null;
        if (cells.Count == 0)
        {
            return false;
        }
        min = new Pair(cells.Min(c => c.x), cells.Min(c => c.y));
        max = new Pair(cells.Max(c => c.x), cells.Max(c => c.y));
        return true;
    }

    IEnumerable<Pair> GetCells(Entity entity)
    {
        return entity.RelativeBlockPositions.Select(p => entity.AbsoluteAnchorPosition + p);
    }

    /// <summary>
    /// Resolves a whole flick into MoveResultChunkList: the piece slides until a block, snake, dud
    /// or the board's edge stops it (moved); a bounce sends it back once;
    /// on reaching a rotator it takes a clockwise quarter turn there, if there is room, and stops.
    /// </summary>
    public void LoopBasedTryMove(string entityName, Dir dir)
    {
        MoveResultChunkList.Clear();
        SnakeEntity snake = (SnakeEntity)entities[entityName];
        Pair start = snake.AbsoluteAnchorPosition;

        bool allowed = snake.directionConstraint == SnakeEntity.DirectionConstraint.horizontal ? dir == Dir.e || dir == Dir.w :
                       snake.directionConstraint == SnakeEntity.DirectionConstraint.vertical ? dir == Dir.n || dir == Dir.s : true;
        if (!allowed)
        {
            AddChunk(MoveResult.not_moved, start, false);
            return;
        }

        List<Pair> startBlocks = snake.RelativeBlockPositions;
        Pair offset = GetOffsetFromDir(dir);
        Pair pos = start;
        bool bounced = false;
        bool reachedRotator = false;
        while (!reachedRotator)
        {
            MoveResult collision = GetCollision(snake, pos + offset, startBlocks);
            if (collision == MoveResult.none)
            {
                pos = pos + offset;
                reachedRotator = Rotators.Any(r => r.AbsoluteAnchorPosition == pos);
                if (reachedRotator)
                {
                    AddChunk(MoveResult.rotator, pos, false);
                }
            }
            else if (collision == MoveResult.bounce_back && !bounced)
            {
                bounced = true;
                offset = offset * -1;
                AddChunk(MoveResult.bounce_back, pos, false);
            }
            else
            {
                AddChunk(MoveResult.moved, pos, false);
                break;
            }
        }

        PlaceEntity(snake, pos, startBlocks);
        bool turned = false;
        if (reachedRotator)
        {
            turned = Turn(snake, true, pos);
            AddChunk(turned ? MoveResult.rotated : MoveResult.not_rotated, pos, true);
        }

        if (pos == start && !turned)
        {
            MoveResultChunkList.Clear();
            AddChunk(MoveResult.not_moved, start, false);
            return;
        }

        MoveCount++;
        undoStack.Push(new MoveUndoUnit { Snake = snake, OldPosition = start, RelativeBlockPositions = startBlocks });
        moveRecord.Add(entityName + ":" + dir);
    }

    /// <summary>
    /// What stops the entity from standing at anchor with these blocks: none when every cell is on
    /// the board and free or a rotator; moved for a block, snake or dud; else bounce_back for a
    /// bounce; else moved_no_collision for the board's edge.
    /// </summary>
    MoveResult GetCollision(Entity entity, Pair anchor, List<Pair> blocks)
    {
        MoveResult result = MoveResult.none;
        foreach (Pair block in blocks)
        {
            Pair cell = anchor + block;
            Entity occupant;
            if (!IsOnBoard(cell))
            {
                if (result == MoveResult.none)
                {
                    result = MoveResult.moved_no_collision;
                }
            }
            else if (CurrentCells.TryGetValue(GetIndexFromPair(cell), out occupant) && occupant != entity && occupant.CellType != CellType.rotator)
            {
                if (occupant.CellType != CellType.bounce)
                {
                    return MoveResult.moved;
                }
                result = MoveResult.bounce_back;
            }
        }
        return result;
    }

    /// <summary>
    /// A quarter turn of the entity around point, if the turned cells are on the board and free.
    /// </summary>
    bool Turn(Entity entity, bool isClockwise, Pair point)
    {
        int quarterTurns = isClockwise ? 3 : 1;
        Pair anchor = point + Rotated(entity.AbsoluteAnchorPosition - point, quarterTurns);
        List<Pair> blocks = entity.RelativeBlockPositions.Select(p => Rotated(p, quarterTurns)).ToList();
        if (GetCollision(entity, anchor, blocks) != MoveResult.none)
        {
            return false;
        }

        PlaceEntity(entity, anchor, blocks);
        SnakeEntity snake = entity as SnakeEntity;
        if (snake != null)
        {
            snake.Rotation = (snake.Rotation + quarterTurns) % 4;
        }
        return true;
    }

    static Pair Rotated(Pair pair, int quarterTurns)
    {
        Pair turned = pair.Clone();
        Pair.RotatePairAroundZero(turned, quarterTurns);
        return turned;
    }

    public void PlaceEntity(Entity entity, Pair anchor, List<Pair> blocks)
    {
        EraseEntity(entity);
        entity.AbsoluteAnchorPosition = anchor;
        entity.RelativeBlockPositions = blocks;
        WriteEntityToCells(entity);
        // A rotator the piece has left gets its cell back.
        RestoreOverwrittenRotators();
    }

    void AddChunk(MoveResult moveResult, Pair pair, bool isClockwise)
    {
        MoveResultChunkList.Enqueue(new MoveResultChunk { MoveResult = moveResult, Pair = pair, IsClockwise = isClockwise });
    }

    public MoveResult TryRotate(bool isClockwise, string entityName, Pair rotationPoint)
    {
        return Turn(entities[entityName], isClockwise, rotationPoint) ? MoveResult.rotated : MoveResult.not_rotated;
    }

    /// <summary>
    /// Takes back the last flick and queues the chunks that animate it back.
    /// </summary>
    public SnakeEntity RestoreFromUndoStack()
    {
        MoveResultChunkList.Clear();
        if (undoStack.Count == 0)
        {
            return null;
        }

        MoveUndoUnit unit = undoStack.Pop();
        SnakeEntity snake = unit.Snake;
        // A flick that turned the piece gave it a new block list: it turns back around the rotator
        // it stands on before it moves back.
        if (snake.RelativeBlockPositions != unit.RelativeBlockPositions)
        {
            snake.Rotation = (snake.Rotation + 1) % 4;
            AddChunk(MoveResult.rotated, snake.AbsoluteAnchorPosition, false);
        }
        PlaceEntity(snake, unit.OldPosition, unit.RelativeBlockPositions);
        AddChunk(MoveResult.moved_no_collision, unit.OldPosition, false);

        MoveCount--;
        moveRecord.RemoveAt(moveRecord.Count - 1);
        return snake;
    }

    public List<string> GetMoveRecordDump()
    {
        return new List<string>(moveRecord);
    }

    public void RestoreOverwrittenRotators()
    {
        foreach (Entity rotator in Rotators)
        {
            int index = GetIndexFromPair(rotator.AbsoluteAnchorPosition);
            if (!CurrentCells.ContainsKey(index))
            {
                CurrentCells[index] = rotator;
            }
        }
    }

    public Entity FindEntityByAnchorPosition(Pair loc)
    {
        // A rock or dud first, then any other piece, a goal last.
        return entities.Values.Where(e => e.AbsoluteAnchorPosition == loc)
            .OrderBy(e => e.CellType == CellType.goal ? 2 : e is SnakeEntity ? 0 : 1).FirstOrDefault();
    }

    /// <summary>
    /// Sets the anchor to the first place, row by row from (0,0), where all the entity's cells are
    /// on the board and empty.
    /// </summary>
    public bool PlaceInFirstFreeLocation(Entity entity)
    {
        for (int y = 0; y < Settings.BoundaryHeight; y++)
        {
            for (int x = 0; x < Settings.BoundaryWidth; x++)
            {
                Pair anchor = new Pair(x, y);
                if (entity.RelativeBlockPositions.All(b => IsOnBoard(anchor + b) && !CurrentCells.ContainsKey(GetIndexFromPair(anchor + b))))
                {
                    entity.AbsoluteAnchorPosition = anchor;
                    return true;
                }
            }
        }
        return false;
    }

    public void SetIdToFirstFree(SnakeEntity snake)
    {
        int id = 1;
        while (entities.Values.Any(e => e != snake && e.CellType == snake.CellType && ((SnakeEntity)e).Id == id))
        {
            id++;
        }
        snake.Id = id;
    }

    public void ClearCell(Pair loc)
    {
        CurrentCells.Remove(GetIndexFromPair(loc));
    }

    public void WriteEntityToCells(Entity entity)
    {
        foreach (Pair cell in GetCells(entity))
        {
            WriteEntityToCell(cell, entity);
        }
    }

    public void WriteEntityToCell(Pair loc, Entity entity)
    {
        // Goals fill no cell: pieces pass over them.
        if (entity.CellType != CellType.goal)
        {
            CurrentCells[GetIndexFromPair(loc)] = entity;
        }
    }

    /// <summary>
    /// Clears the entity's cells, leaving any that another piece has written over.
    /// </summary>
    public void EraseEntity(Entity entity)
    {
        foreach (Pair cell in GetCells(entity))
        {
            Entity occupant;
            if (CurrentCells.TryGetValue(GetIndexFromPair(cell), out occupant) && occupant == entity)
            {
                CurrentCells.Remove(GetIndexFromPair(cell));
            }
        }
    }

    public void DeleteEntity(Entity entity)
    {
        EraseEntity(entity);
        entities.Remove(entity.Name);
        Rotators.Remove(entity);
    }

    public bool IsOnBoard(Pair cell)
    {
        return cell.x >= 0 && cell.x < Settings.BoundaryWidth && cell.y >= 0 && cell.y < Settings.BoundaryHeight;
    }

    public int GetIndexFromPair(Pair cell)
    {
        return cell.y * Settings.BoundaryWidth + cell.x;
    }

    public Pair GetPairFromIndex(int index)
    {
        return new Pair(index % Settings.BoundaryWidth, index / Settings.BoundaryWidth);
    }

    public Dir GetDirFromOffset(Pair offset)
    {
        if (offset.x != 0)
        {
            return offset.x > 0 ? Dir.e : Dir.w;
        }
        return offset.y > 0 ? Dir.n : Dir.s;
    }

    public static Pair GetOffsetFromDir(Dir dir)
    {
        switch (dir)
        {
            case Dir.n: return new Pair(0, 1);
            case Dir.e: return new Pair(1, 0);
            case Dir.s: return new Pair(0, -1);
            default: return new Pair(-1, 0);
        }
    }

    /// <summary>
    /// Reads "n", "e", "s" or "w", as in a move record.
    /// </summary>
    public static Dir GetDirFromString(string s)
    {
        return (Dir)Enum.Parse(typeof(Dir), s);
    }
}

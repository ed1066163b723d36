/*
 * Tests drive the puzzle through the shared GridManager singleton, so each test builds its board
 * from XML item strings with Load and then acts on it. The constructor points saving at a fresh
 * temp folder and leaves a single blank level selected, and Dispose puts every global it touched
 * back. Moves and undos are read through Chunks, which empties the GridManager's queue of
 * MoveResultChunk into "result@cell" strings. Every assertion therefore sees only the chunks of
 * the call just made.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The puzzle's rules, through LevelLoader.LoadLevel, GridManager.CreateLevel and the flicks as
// ViewScript plays them back.
public class PuzzleTests : IDisposable
{
    /// <summary>
    /// A singleton shared by every test, so its board would leak into the next test unless Dispose
    /// clears it with Load("").
    /// </summary>
    readonly GridManager gm = GridManager.Instance;
    /// <summary>
    /// A fresh folder for each test instance, so saved level files from different tests never
    /// collide.
    /// </summary>
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "puzzle-tests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Field initializers run before the constructor body, so these old values are read before the
    /// constructor overwrites them.
    /// </summary>
    readonly string oldDataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
    readonly List<LevelInfo> oldLevels = listManager.Levels.ToList();
    readonly int oldLevelIndex = listManager.LevelIndex;
    readonly int oldWidth = Settings.BoundaryWidth;
    readonly int oldHeight = Settings.BoundaryHeight;
    readonly float oldScale = ScreenHelper.GlobalScaleFactor;

    public PuzzleTests()
    {
        // The save test reads its file back from under dataPath, so saving has to land in this
        // temp folder.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
        listManager.Levels.Clear();
        // A single blank LevelInfo at index 0 is the only level selectable during a test.
        listManager.Levels.Add(new LevelInfo());
        listManager.LevelIndex = 0;
    }

    public void Dispose()
    {
        Settings.SetVal("BoundaryWidth", oldWidth);
        Settings.SetVal("BoundaryHeight", oldHeight);
        ScreenHelper.GlobalScaleFactor = oldScale;
        // Loading an empty level clears the singleton's board while the test's level is still
        // selected.
        Load("");
        listManager.Levels.Clear();
        listManager.Levels.AddRange(oldLevels);
        listManager.LevelIndex = oldLevelIndex;
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", oldDataPath);
        // Directory.Delete throws on a missing folder, and only the save test creates one.
        if (Directory.Exists(dataPath))
        {
            Directory.Delete(dataPath, true);
        }
    }

    void Load(string items)
    {
        LoadXml("<level>" + items + "</level>");
    }

    void LoadXml(string xml)
    {
        // CreateLevel runs after LoadLevel and builds the board from what the loader has read.
        new LevelLoader(gm).LoadLevel(xml);
        gm.CreateLevel();
    }

    static string Piece(string name, int x, int y, int id = 1, int t = 1, int r = 0, string c = "")
    {
        // The arguments go out in a different order from the signature. For example,
        // Piece("snake", 0, 5, 1, 2) writes pos="0|5" t="2" r="0" id="1" c="".
        return string.Format("<item name=\"{0}\" pos=\"{1}|{2}\" t=\"{3}\" r=\"{4}\" id=\"{5}\" c=\"{6}\"/>", name, x, y, t, r, id, c);
    }

    static string Plain(string name, int x, int y)
    {
        // Omits t, r, id and c, which is enough for blocks, bounces and rotators.
        return string.Format("<item name=\"{0}\" pos=\"{1}|{2}\"/>", name, x, y);
    }

    // The chunks of the last flick or undo, as ViewScript.ProcessMovesVisually dequeues them.
    string Chunks()
    {
        var shown = new List<string>();
        // Draining the queue empties it, so the next call reports only its own chunks.
        while (gm.MoveResultChunkList.Count > 0)
        {
            MoveResultChunk chunk = gm.MoveResultChunkList.Dequeue();
            // For example, "moved@4|0", or "rotated@3|5 cw" when the chunk is clockwise.
            shown.Add(chunk.MoveResult + "@" + chunk.Pair.ToSerializationString() + (chunk.IsClockwise ? " cw" : ""));
        }
        return string.Join(", ", shown);
    }

    string Flick(string name, Dir dir)
    {
        gm.LoopBasedTryMove(name, dir);
        return Chunks();
    }

    string CellsOf(Entity entity)
    {
        // A null entity lists every occupied cell. The sort is by string, so "10|0" comes before
        // "2|0" and the result does not depend on dictionary order.
        return string.Join(" ", gm.CurrentCells.Where(c => entity == null || c.Value == entity).Select(c => gm.GetPairFromIndex(c.Key).ToSerializationString()).OrderBy(s => s));
    }

    Entity Get(string name)
    {
        return gm.entities[name];
    }

    [Fact]
    public void FlickSlidesOverGoalsUntilAPieceOrTheEdgeStopsIt()
    {
        // A goal at 2|0 lies between snake_1 and the block at 5|0, and a dud at 0|3 lies west of
        // snake_2.
        Load(Piece("snake", 0, 0) + Piece("goal", 2, 0) + Plain("block", 5, 0) + Piece("dud", 0, 3)
             + Piece("snake", 3, 3, 2) + Piece("goal", 8, 8, 2));
        Pair start = Get("snake_1").AbsoluteAnchorPosition;

        // The snake passes over the goal at 2|0 and stops at 4|0, next to the block.
        Assert.Equal("moved@4|0", Flick("snake_1", Dir.e));
        Assert.Equal("moved@4|14", Flick("snake_1", Dir.n));
        // Flicking against the edge gives not_moved and is not counted: six flicks leave a
        // MoveCount of 5.
        Assert.Equal("not_moved@4|14", Flick("snake_1", Dir.n));
        // The snake stops at 1|3 because the dud occupies 0|3.
        Assert.Equal("moved@1|3", Flick("snake_2", Dir.w));
        Assert.Equal("moved@0|14", Flick("dud_1", Dir.n));
        Assert.Equal("moved@3|14", Flick("dud_1", Dir.e));

        Assert.Equal(5, gm.MoveCount);
        Assert.Equal(new[] { "snake_1:e", "snake_1:n", "snake_2:w", "dud_1:n", "dud_1:e" }, gm.GetMoveRecordDump());
        Assert.True(start == new Pair(0, 0));
        Assert.Equal("4|14", CellsOf(Get("snake_1")));
        Assert.Equal("3|14", CellsOf(Get("dud_1")));
        // Goals never show up among CurrentCells, even at the start.
        Assert.DoesNotContain(gm.CurrentCells.Values, e => e.CellType == CellType.goal);
    }

    [Fact]
    public void BounceSendsThePieceBackOnceAndConstraintsHoldDuds()
    {
        Load(Piece("snake", 3, 0) + Plain("bounce", 6, 0) + Plain("bounce", 0, 0) + Piece("goal", 9, 9)
             + Piece("snake", 3, 2, 2) + Plain("bounce", 6, 2) + Piece("goal", 9, 10, 2)
             + Piece("dud", 3, 5, 1, 1, 0, "v") + Piece("dud", 5, 7, 2, 1, 0, "h"));

        // The snake slides until it hits the bounce at 6|0 and is sent back to 1|0, next to the
        // bounce at 0|0. It goes back only once.
        Assert.Equal("bounce_back@5|0, moved@1|0", Flick("snake_1", Dir.e));
        // With no bounce on the west side, snake_2 returns all the way to the edge at 0|2.
        Assert.Equal("bounce_back@5|2, moved@0|2", Flick("snake_2", Dir.e));
        // A "v" dud refuses east but slides north, while an "h" dud refuses south but slides west.
        // The two refusals leave a MoveCount of 4 after six flicks.
        Assert.Equal("not_moved@3|5", Flick("dud_1", Dir.e));
        Assert.Equal("moved@3|14", Flick("dud_1", Dir.n));
        Assert.Equal("not_moved@5|7", Flick("dud_2", Dir.s));
        Assert.Equal("moved@0|7", Flick("dud_2", Dir.w));
        Assert.Equal(4, gm.MoveCount);
    }

    [Fact]
    public void RotatorTurnsThePieceClockwiseOrItWriggles()
    {
        // t=2 makes two-cell snakes. The block at 3|7 sits beside snake_2's rotator.
        Load(Piece("snake", 0, 5, 1, 2) + Plain("rotator", 3, 5) + Piece("goal", 9, 9, 1, 2)
             + Piece("snake", 0, 8, 2, 2) + Plain("rotator", 3, 8) + Plain("block", 3, 7) + Piece("goal", 9, 12, 2, 2));
        var snake = (SnakeEntity)Get("snake_1");
        Entity rotator = gm.Rotators.First(r => r.AbsoluteAnchorPosition == new Pair(3, 5));

        // The snake stops on the rotator and turns, which leaves Rotation 3 and cells 3|4 3|5.
        Assert.Equal("rotator@3|5, rotated@3|5 cw", Flick("snake_1", Dir.e));
        Assert.Equal(3, snake.Rotation);
        Assert.Equal("3|4 3|5", CellsOf(snake));

        // The block at 3|7 makes the turn fail, so snake_2 keeps Rotation 0 and ends on 3|8 4|8.
        Assert.Equal("rotator@3|8, not_rotated@3|8 cw", Flick("snake_2", Dir.e));
        Assert.Equal(0, ((SnakeEntity)Get("snake_2")).Rotation);
        Assert.Equal("3|8 4|8", CellsOf(Get("snake_2")));

        Assert.Equal("moved@0|5", Flick("snake_1", Dir.w));
        // The rotator stays at 3|5 after the snake leaves it.
        Assert.Equal("3|5", CellsOf(rotator));
        Assert.Equal(3, gm.MoveCount);
    }

    [Fact]
    public void UndoTakesBackASlideAndATurn()
    {
        Load(Piece("snake", 0, 5, 1, 2) + Plain("rotator", 3, 5) + Piece("goal", 9, 9, 1, 2));
        var snake = (SnakeEntity)Get("snake_1");
        Entity rotator = gm.Rotators[0];
        Flick("snake_1", Dir.e);
        Assert.Equal("moved@3|1", Flick("snake_1", Dir.s));

        // Undoing the slide south replays only a move, and the snake keeps its turn.
        Assert.Same(snake, gm.RestoreFromUndoStack());
        Assert.Equal("moved_no_collision@3|5", Chunks());
        Assert.Equal("3|4 3|5", CellsOf(snake));
        Assert.Equal(3, snake.Rotation);
        Assert.Equal(1, gm.MoveCount);
        Assert.Equal(new[] { "snake_1:e" }, gm.GetMoveRecordDump());

        Assert.Same(snake, gm.RestoreFromUndoStack());
        // Undoing the first flick replays the turn back and then the slide back, as two chunks.
        Assert.Equal("rotated@3|5, moved_no_collision@0|5", Chunks());
        Assert.Equal("0|5 1|5", CellsOf(snake));
        Assert.Equal("3|5", CellsOf(rotator));
        Assert.Equal(0, snake.Rotation);
        Assert.Equal(0, gm.MoveCount);
        Assert.Empty(gm.GetMoveRecordDump());

        // Once the undo stack is empty, undo returns null and queues nothing.
        Assert.Null(gm.RestoreFromUndoStack());
        Assert.Equal("", Chunks());
    }

    [Fact]
    public void DesignerPlacesPiecesAtTheFirstFreePlaceWithTheFirstFreeId()
    {
        // A 4 by 2 board with its one block at 3|1. The asserts show free places are taken along
        // row 0 first, then row 1.
        Settings.SetVal("BoundaryWidth", 4);
        Settings.SetVal("BoundaryHeight", 2);
        Load(Plain("block", 3, 1));

        Entity rotator = gm.levelLoader.AddEntityToBoard(CellType.rotator);
        SnakeEntity dud = gm.levelLoader.AddDudToBoard(1);
        SnakeEntity snake = gm.levelLoader.AddSnakeToBoard(2);
        Assert.True(rotator.AbsoluteAnchorPosition == new Pair(0, 0));
        Assert.Contains(rotator, gm.Rotators);
        Assert.True(dud.AbsoluteAnchorPosition == new Pair(1, 0));
        Assert.Equal("dud_1", dud.Name);
        Assert.Equal("snake_1", snake.Name);
        Assert.Equal("2|0 3|0", CellsOf(snake));
        Assert.Equal("goal_1", snake.Goal.Name);
        Assert.True(snake.Goal.AbsoluteAnchorPosition == new Pair(0, 1));

        // The second snake fits at (0,1), but its goal finds no room, so the snake is taken back.
        Assert.Null(gm.levelLoader.AddSnakeToBoard(2));
        Assert.False(gm.entities.ContainsKey("snake_2"));
        // The refused snake left no cells behind. goal_1 at 0|1 is not among the cells, as with
        // the goals in the first test.
        Assert.Equal("0|0 1|0 2|0 3|0 3|1", CellsOf(null));

        Assert.Equal("dud_2", gm.levelLoader.AddDudToBoard(1).Name);
        gm.DeleteEntity(dud);
        Assert.False(gm.entities.ContainsKey("dud_1"));
        // The lowest free id, 1, is reused, and the piece goes to the first free place, 1|0.
        SnakeEntity again = gm.levelLoader.AddDudToBoard(1);
        Assert.Equal("dud_1", again.Name);
        Assert.True(again.AbsoluteAnchorPosition == new Pair(1, 0));
    }

    [Fact]
    public void LevelShapeGivesEnclosedCellsSizeAndCentre()
    {
        // Blocks at 1|2, 3|2 and 2|1 and a bounce at 2|3 close in 2|2. The pieces span x 1..5 and
        // y 1..3, which gives a size of 5 by 3.
        Load(Plain("block", 1, 2) + Plain("block", 3, 2) + Plain("block", 2, 1) + Plain("bounce", 2, 3)
             + Piece("snake", 5, 1) + Piece("goal", 5, 3));

        Assert.Equal(new[] { new Pair(2, 2) }, gm.EnclosedCells);
        Assert.True(gm.GetLevelSize() == new Pair(5, 3));
        // The centre of the pieces, in cells as the view is scaled.
        Settings.IsDesignMode = false;
        ScreenHelper.GlobalScaleFactor = 0.5f;
        Assert.Equal(new Vector2(1.5f, 1), gm.GetCenterOffset());
    }

    [Fact]
    public void SavedLevelLoadsBackTheSame()
    {
        Load(Piece("snake", 2, 2, 1, 2, 1) + Piece("goal", 6, 6, 1, 2, 3) + Plain("block", 0, 0) + Plain("bounce", 1, 0)
             + Plain("rotator", 4, 4) + Piece("dud", 8, 1, 1, 4, 0, "h"));
        // A fingerprint of the board that does not depend on order. It lists each entity's type
        // and absolute cells, for snakes also their id, rotation and constraint, and then every
        // occupied cell.
        Func<string> describe = () => string.Join("; ", gm.entities.Values.Select(e =>
        {
            var s = e as SnakeEntity;
            string cells = string.Join(" ", e.RelativeBlockPositions.Select(p => (p + e.AbsoluteAnchorPosition).ToSerializationString()));
            return e.CellType + " " + cells + (s == null ? "" : " " + s.Id + s.Rotation + s.directionConstraint);
        }).OrderBy(s => s)) + " / " + CellsOf(null);
        string before = describe();

        gm.levelLoader.SaveCurrentLevel("puzzle");
        // Loads the text that was saved, rather than reloading the level from memory.
        LoadXml(File.ReadAllText(Path.Combine(dataPath, Settings.LevelsDesignerFolder, "puzzle.xml")));

        // Six entities, because the goal is counted here even though it never shows up among the
        // cells.
        Assert.Equal(6, gm.entities.Count);
        Assert.Equal(before, describe());
    }
}

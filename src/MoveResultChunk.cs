/// <summary>
/// Pairs a MoveResult with a Pair value and a clockwise flag.
/// </summary>
public struct MoveResultChunk {
    public MoveResult MoveResult;
    public Pair Pair;
    public bool IsClockwise;
}

/// <summary>
/// Enumerates eight move or rotation outcomes, with none as the zero default.
/// </summary>
public enum MoveResult {
    none,
    moved,
    moved_no_collision,
    not_moved,
    bounce_back,
    rotated,
    not_rotated,
    rotator,
}

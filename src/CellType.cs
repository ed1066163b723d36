/// <summary>
/// Enumerates seven cell kinds, with empty as the default zero value.
/// </summary>
public enum CellType {
    empty,
    snake,
    block,
    goal,
    dud,
    bounce,
    rotator,
}

/// <summary>
/// Repeat modes: none, loop restarting, and pingPong running back and forth.
/// </summary>
public enum LoopType
{
	none,
	loop,
	pingPong,
}

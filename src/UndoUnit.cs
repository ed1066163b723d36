/*
 * Undo records per snake: position and blocks for moves, direction and pivot for rotations.
 */
using System.Collections.Generic;

public class UndoUnit
{
	public SnakeEntity Snake;
}

public class MoveUndoUnit : UndoUnit
{
	public Pair OldPosition;
	public List<Pair> RelativeBlockPositions; 
}

public class RotateUndoUnit : UndoUnit
{
	public bool IsClockwise;	
	public Pair RotationPoint;
}

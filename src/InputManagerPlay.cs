/*
 * Turns a touch or left-mouse press and release during play into a one-cell move of a snake. On
 * press it picks the non-goal snake anchored at the touched grid cell, or the first one found at
 * the nearby offsets in searchOrder. On release the grid displacement is reduced to one cardinal
 * direction and handed to view.TryMoveSnake. A touch dragged more than two cells away is released
 * early. All input is ignored until the view exists, the state is playing and ScreenHelper is
 * initialized.
 */
using UnityEngine;
using System.Collections.Generic;


public class InputManagerPlay : MonoBehaviour 
{
	ViewScript view;
	GridManager gm;

	/// <summary>
	/// Screen position of the press; on release it decides which axis wins for a diagonal drag.
	/// </summary>
	Vector2 touchStartScreenLoc = Vector2.zero;
	SnakeEntity flickingItem;
	Pair flickStartLoc;

	List<Pair> searchOrder;

	void Start()
	{
		gm = GridManager.Instance;
		view = GetComponent<ViewScript>();
		CreateSearchOrder();
	}



	void Update()
	{
		if (view == null)
			return;

		if (view.GameState != GameState.playing)
			return;
		
		if (!ScreenHelper.initialized)
			return;
		
		// Only the first touch is read; the mouse button is checked every frame as well.
		if (Input.touchCount > 0)
		{
			Touch t = Input.touches[0];
			
			if (t.phase == TouchPhase.Began)
				HandleContactDown(t.position.x, t.position.y);
			
			if (t.phase == TouchPhase.Ended)
				HandleContactUp(t.position.x, t.position.y);

			if (t.phase == TouchPhase.Moved)
				HandleContactMoved(t.position.x, t.position.y);
		}


		if (Input.GetMouseButtonDown(0))
		{
			HandleContactDown(Input.mousePosition.x, Input.mousePosition.y);
		}

		if (Input.GetMouseButtonUp(0))
		{
			HandleContactUp(Input.mousePosition.x, Input.mousePosition.y);
		}

	}

	void HandleContactDown(float x, float y)
	{
		touchStartScreenLoc.Set(x, y);
		flickStartLoc = ScreenHelper.GetGridCoordFromScreenPos(x, y);
		// The as-cast gives null for entities that are not snakes, so they are treated like empty
		// cells.
		flickingItem = gm.FindEntityByAnchorPosition(flickStartLoc) as SnakeEntity;
		
		if (flickingItem != null && flickingItem.CellType == CellType.goal)
			flickingItem = null;
		
		if (flickingItem == null)
		{
			// Stops at the first offset that hits a non-goal snake, so list order sets priority:
			// adjacent cells, then diagonals, then cells two away, then knight-move offsets.
			foreach (Pair delta in searchOrder)
			{
				if (flickingItem != null)
					break;
				
				flickingItem = gm.FindEntityByAnchorPosition(flickStartLoc + delta) as SnakeEntity;
				
				
				if (flickingItem != null && flickingItem.CellType == CellType.goal)
					flickingItem = null;
				
			}
			
		}
	}

	void HandleContactMoved(float x, float y)
	{

		Pair gridEnd = ScreenHelper.GetGridCoordFromScreenPos(x, y);

		if (flickStartLoc != null)
		{
			Pair deltaFlick = flickStartLoc - gridEnd;
			// Example: a press at (3,3) dragged to (6,3) gives a delta of (-3,0), so the flick
			// resolves now; flickingItem is then null, so later moves and the real lift do
			// nothing.
			if (Mathf.Abs(deltaFlick.y) > 2 || Mathf.Abs(deltaFlick.x) > 2)
			{
				HandleContactUp(x, y);
			}

		}

	}

	void HandleContactUp(float x, float y)
	{
		if (flickingItem == null)
		{
			return;
		}


		
		Pair gridEnd = ScreenHelper.GetGridCoordFromScreenPos(x, y);
		
		
		// A release on the starting cell is not a flick and returns before any move.
		if (flickStartLoc == gridEnd)
			return;
		
		
		// CompareTo gives -1, 0 or 1 per axis, so a press at (2,2) released at (5,1) gives (1,-1).
		Pair flickVector = new Pair(gridEnd.x.CompareTo(flickStartLoc.x), gridEnd.y.CompareTo(flickStartLoc.y));
		
		
		
		if (flickVector != Pair.Zero)
		{
			// A diagonal keeps only the axis with the larger pixel drag: (1,-1) with a screen drag
			// of (120,-40) becomes (1,0).
			if (flickVector.x != 0 && flickVector.y != 0)
			{
				//check which axis has a bigger delta.
				Vector2 screenDrag = new Vector2(x, y) - touchStartScreenLoc;
				
				if (Mathf.Abs(screenDrag.x) > Mathf.Abs(screenDrag.y))
				{
					flickVector.y = 0;
				}
				else
				{
					flickVector.x = 0;
				}
			}
			
			view.TryMoveSnake(flickingItem,  gm.GetDirFromOffset(flickVector));
		}

		// Cleared so a later release or early drag release can't move the same snake again.
		flickingItem = null;
		
	}

	void CreateSearchOrder()
	{
		searchOrder = new List<Pair>();
		
		//find the closest overlapping grid cell
		//order doesn't matter yet since we're not comparing distances
		searchOrder.Add(new Pair(0, 1));
		searchOrder.Add(new Pair(0, -1));
		searchOrder.Add(new Pair(1, 0));
		searchOrder.Add(new Pair(-1, 0));
		
		searchOrder.Add(new Pair(1, 1));
		searchOrder.Add(new Pair(1, -1));
		searchOrder.Add(new Pair(-1, 1));
		searchOrder.Add(new Pair(-1, -1));
		
		searchOrder.Add(new Pair(0, 2));
		searchOrder.Add(new Pair(0, -2));
		searchOrder.Add(new Pair(2, 0));
		searchOrder.Add(new Pair(-2, 0));
		
		
		searchOrder.Add(new Pair(-1, 2));
		searchOrder.Add(new Pair(1, 2));
		searchOrder.Add(new Pair(-1, -2));
		searchOrder.Add(new Pair(1, -2));
		
		searchOrder.Add(new Pair(2, 1));
		searchOrder.Add(new Pair(2, -1));
		searchOrder.Add(new Pair(-2, 1));
		searchOrder.Add(new Pair(-2, -1));
		
		
	}


}

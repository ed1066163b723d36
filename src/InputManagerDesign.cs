using UnityEngine;


/// <summary>
/// The designer's board input: a piece dragged follows the pointer cell by cell while its cells are
/// free, a tap on an empty cell or a block toggles a block there, and a tap on any other piece
/// opens the context menu on it.
/// </summary>
public class InputManagerDesign : MonoBehaviour 
{
	ViewScript view;
	GridManager gm;

	float touchStartTime;
	Pair touchStartLoc;
	Pair dragLoc;
	Entity draggingItem;
	bool hasDragged;

	void Start()
	{
		gm = GridManager.Instance;
		view = GetComponent<ViewScript>();
	}


	void Update()
	{
		if (view == null)
			return;

		if (view.GameState != GameState.designing)
			return;

		if (!ScreenHelper.initialized)
			return;

		if (Input.GetMouseButtonDown(0))
		{
			HandleContactDown(Input.mousePosition.x, Input.mousePosition.y);
		}

		if (Input.GetMouseButton(0))
		{
			HandleContactMoved(Input.mousePosition.x, Input.mousePosition.y);
		}

		if (Input.GetMouseButtonUp(0))
		{
			HandleContactUp(Input.mousePosition.x, Input.mousePosition.y);
		}
	}

	void HandleContactDown(float x, float y)
	{
		touchStartLoc = null;
		draggingItem = null;

		// Presses on the HUD bar (its collider is on only while designing) belong to the HUD.
		Collider hudBar = GameObject.Find("HudBar").collider;
		RaycastHit hit;
		if (hudBar.enabled && hudBar.Raycast(tk2dCamera.inst.camera.ScreenPointToRay(new Vector3(x, y, 0)), out hit, 100000000f))
			return;

		touchStartTime = Time.time;
		touchStartLoc = ScreenHelper.GetGridCoordFromScreenPos(x, y);
		dragLoc = touchStartLoc;
		hasDragged = false;

		// Goals fill no grid cells, so a goal is only found by its anchor.
		draggingItem = PieceAt(touchStartLoc);
		if (draggingItem == null)
			draggingItem = gm.FindEntityByAnchorPosition(touchStartLoc);
	}

	void HandleContactMoved(float x, float y)
	{
		if (draggingItem == null)
			return;

		Pair gridNow = ScreenHelper.GetGridCoordFromScreenPos(x, y);

		// The piece steps towards the pointer one cell at a time, along x first, and stops where
		// neither axis has a free step.
		while (dragLoc != gridNow)
		{
			Pair stepX = new Pair(gridNow.x.CompareTo(dragLoc.x), 0);
			Pair stepY = new Pair(0, gridNow.y.CompareTo(dragLoc.y));

			if (stepX.x != 0 && TryStep(stepX))
				dragLoc = dragLoc + stepX;
			else if (stepY.y != 0 && TryStep(stepY))
				dragLoc = dragLoc + stepY;
			else
				break;

			hasDragged = true;
		}
	}

	void HandleContactUp(float x, float y)
	{
		if (touchStartLoc == null)
			return;

		Pair gridEnd = ScreenHelper.GetGridCoordFromScreenPos(x, y);
		Entity tapped = draggingItem;

		draggingItem = null;

		if (hasDragged || gridEnd != touchStartLoc || Time.time - touchStartTime > Settings.GetVal<float>("MouseTapThreshhold"))
			return;

		if (tapped == null || tapped.CellType == CellType.block)
		{
			if (gm.IsOnBoard(touchStartLoc))
				view.ToggleBlockAt(touchStartLoc);
		}
		else
		{
			GameObject.Find("ContextMenu").GetComponent<ContextMenuScript>().ShowOn(tapped);
		}
	}

	/// <summary>
	/// Moves the dragged piece by step if all its cells land on free cells of the board: the grid
	/// first, then its visuals.
	/// </summary>
	bool TryStep(Pair step)
	{
		Pair newAnchor = draggingItem.AbsoluteAnchorPosition + step;

		foreach (Pair rel in draggingItem.RelativeBlockPositions)
		{
			Pair cell = rel + newAnchor;
			Entity other = PieceAt(cell);

			if (!gm.IsOnBoard(cell) || (other != null && other != draggingItem))
				return false;
		}

		gm.PlaceEntity(draggingItem, newAnchor, draggingItem.RelativeBlockPositions);
		view.MoveVisualsForDrag(draggingItem.Name);
		return true;
	}

	Entity PieceAt(Pair cell)
	{
		Entity piece;
		return gm.IsOnBoard(cell) && gm.CurrentCells.TryGetValue(gm.GetIndexFromPair(cell), out piece) ? piece : null;
	}
}

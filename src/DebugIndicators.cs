using UnityEngine;

/// <summary>
/// Draws debug indicators on anchors, and all relative piece cells.
/// Needs to be done from the anchor position as the bottom left, rather than 
/// centered on the piece.
/// </summary>
public class DebugIndicators : MonoBehaviour 
{
	/// <summary>
	/// When on, indicators are destroyed and rebuilt every frame.
	/// </summary>
	bool showDebugIndicators;
	GridManager gm;

	public void ToggleIndicators()
	{
		// gm is fetched lazily because it is only needed once indicators are first toggled.
		if (gm == null)
			gm = GridManager.Instance;

		showDebugIndicators = !showDebugIndicators;

		if (!showDebugIndicators)
		{
			ClearIndicators();
		}
	}


	void Update()
	{
		if (showDebugIndicators)
		{
			DrawDebugIndicators();
		}

	}

	/// <summary>
	/// Each indicator is a "block" prefab named "pix" so that ClearIndicators can find it again.
	/// Its z of -1 draws it in front of the level.
	/// </summary>
	private void DrawIndicator(Transform parent, Pair pos, Color color)
	{
		GameObject indicator = Instantiate(Resources.Load("block")) as GameObject;
		indicator.transform.parent = parent;

		indicator.name = "pix";

		tk2dSprite sprite = indicator.transform.FindChild("sprite").GetComponent<tk2dSprite>();
		sprite.color = color;
		sprite.scale = new Vector3(0.2f, 0.2f, 1);

		Vector3 screenPos = ScreenHelper.GridToScreenPosition(pos);
		screenPos.z = -1;
		indicator.transform.localPosition = screenPos;
	}



	void ClearIndicators()
	{
		Transform viewTrans = GameObject.Find("View").transform;
		
		// Destroy is deferred to the end of the frame, so removing children inside this index loop
		// doesn't shift the remaining indexes.
		for (int childIndex = 0; childIndex < viewTrans.childCount; childIndex++)
		{
			Transform childTrans = viewTrans.GetChild(childIndex);
			
			GameObject child = childTrans.gameObject;
			
			if (child.name == "pix")
			{
				Destroy(childTrans.gameObject);
			}
		}

	}

	public void DrawDebugIndicators()
	{
		Transform viewTrans = GameObject.Find("View").transform;
		
		ClearIndicators();
		

		//draw the occupied grid positions

		foreach (int gridCoord in gm.CurrentCells.Keys)
		{
			DrawIndicator(viewTrans, gm.GetPairFromIndex(gridCoord), Color.white);
		}

		//draw the anchors and blocks of every piece
		foreach (int gridCoord in gm.CurrentCells.Keys)
		{
			Entity piece = gm.CurrentCells[gridCoord];
			
			Pair ap = piece.AbsoluteAnchorPosition;
			DrawIndicator(viewTrans, ap, Color.green);
			
			
			
			
			
			// Block cells are drawn only for pieces with more than one block; a lone block would
			// repeat the green anchor marker.
			if (piece.RelativeBlockPositions.Count > 1)
			{
				foreach (Pair p in piece.RelativeBlockPositions)
				{
					DrawIndicator(viewTrans, p + piece.AbsoluteAnchorPosition, Color.cyan);
					print("DrawIndicator");
				}
			}
		}




		
	}


}

using UnityEngine;

/// <summary>
/// Figure out how to fit the level within the 3 size options: dectop, ipad, iphone.
/// 
/// We'll do all the scaling in code, and then let the sprites be the correct size
/// in each scenario. 
/// </summary>
public class ScreenHelper : MonoBehaviour 
{
	static public float GlobalScaleFactor = 1;
	static public float SpriteScaler = 1;
	static public Vector2 DrawingOffset;
	static public Vector2 CellSize;
	static public bool initialized;
	
	static public Vector3 LevelOffset;

	/// <summary>
	/// Native cell size in pixels, the width of one cell at scale 1.
	/// </summary>
	const float NativeCellSize = 64;

	static public Vector2 GridToScreenPosition(Pair pair)
	{
		float x = pair.x * CellSize.x;
		float y = pair.y * CellSize.y;
		
		return new Vector2(x, y);
	}
	
	static public void EnsureInitialized()
	{
		
		if (initialized)
		{
			return;
		}
		

		initialized = true;
	}

	static public void SetLevelScale(Pair gridSize)
	{

		// The drawing origin is the centre of the scaled resolution.
		DrawingOffset = tk2dCamera.inst.ScaledResolution * 0.5f;

		
		float cellWidthInPixels = NativeCellSize;
		
		//all scaling will be done by scaling down sprites.
		//in this method, we just figure out what the native pixel units in
		//the scene should be. 
		SpriteScaler = cellWidthInPixels / NativeCellSize;
		
		CellSize = new Vector2(cellWidthInPixels, cellWidthInPixels);
		
		
		//we're keeping unit size fixed at 64x64
		CellSize = new Vector2(NativeCellSize, NativeCellSize);



		
		Vector2 drawArea = tk2dCamera.inst.ScaledResolution;
		
		// the percentage of screen that we're willing to fill, i.e. (1,1) uses
		// the max amount of screen without distorting aspect ratio.
		Vector2 percentageOfScreenToFill = (Vector2.one * Settings.GetVal<float>(Settings.IsDesignMode ? "ScreenFillPercentageDesigner" : "ScreenFillPercentage")) ;

		
		//need to determine scaling based on the max amount of screen that we're willing to fill
		//ideally, we want the scaling to come out all at once, but that'll be harder to
		//control.
		float factorX =  ((percentageOfScreenToFill.x * drawArea.x)) / (gridSize.x * NativeCellSize);
		float factorY =  ((percentageOfScreenToFill.y * drawArea.y)) / (gridSize.y * NativeCellSize);
		
		factorX = Mathf.Min(factorX, Settings.GetVal<Vector2>("MaxScale").x);
		factorY = Mathf.Min(factorY, Settings.GetVal<Vector2>("MaxScale").y);
		
		GlobalScaleFactor = Mathf.Min(factorX , factorY);
	}
	
	static public float MoveSpeed
	{
		get
		{
			// Speed grows with the scale so animations take the same time at any size.
			return Settings.GetVal<int>("SnakeMoveSpeedConstant")  * GlobalScaleFactor;
		}
	}

	public static Pair GetGridCoordFromScreenPos(float x, float y)
	{
		//find x
		float xa = x / tk2dCamera.inst.camera.pixelWidth;
		// Maps a pixel to scaled resolution, removes the level offset, then divides by the scaled
		// cell size. Rounding snaps to the nearest cell centre.
		float xp =  (xa * tk2dCamera.inst.ScaledResolution.x -  ScreenHelper.LevelOffset.x) / (ScreenHelper.GlobalScaleFactor * ScreenHelper.CellSize.x);
		int piecex = Mathf.RoundToInt(xp);
		
		//find y
		float ya = y / tk2dCamera.inst.camera.pixelHeight;
		float yp = (ya * tk2dCamera.inst.ScaledResolution.y - ScreenHelper.LevelOffset.y) / (ScreenHelper.GlobalScaleFactor * ScreenHelper.CellSize.y);
		int piecey = Mathf.RoundToInt(yp);
		
		return new Pair(piecex, piecey);
	}

}

// Stand-in for 2D Toolkit's tk2dSlicedSprite (tk2d 1.x), a nine-sliced sprite with its own dimensions.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	Vector2 size = new Vector2(1, 1);

	public Vector2 dimensions
	{
		get { return size; }
		set { size = value; }
	}
}

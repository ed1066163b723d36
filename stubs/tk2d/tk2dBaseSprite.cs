// Stand-in for 2D Toolkit's tk2dBaseSprite (tk2d 1.x): colour, scale and sprite id of a sprite that is not drawn.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	// Shared by every sprite, since the stand-in has no sprite collections.
	static readonly NameIds spriteIds = new NameIds();

	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public int spriteId { get; set; } = -1;

	// Host-facing: the name of the sprite shown, for the host's `screen`; null before any is set.
	public string CurrentSpriteName
	{
		get { return spriteIds.Name(spriteId); }
	}

	public int GetSpriteIdByName(string name)
	{
		return spriteIds.Id(name);
	}

	// A sprite is one unit a side before scaling, centred on its object.
	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
	}

	public void FlipX()
	{
		scale = new Vector3(-scale.x, scale.y, scale.z);
	}

	public void FlipY()
	{
		scale = new Vector3(scale.x, -scale.y, scale.z);
	}
}

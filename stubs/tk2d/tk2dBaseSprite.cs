// Stand-in for 2D Toolkit's tk2dBaseSprite (tk2d 1.x): colour, scale and sprite id of a sprite that is not drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	// One id per sprite name, shared by every sprite, since the stand-in has no sprite collections.
	static readonly Dictionary<string, int> idsByName = new Dictionary<string, int>();
	static readonly List<string> namesById = new List<string>();

	Color spriteColor = Color.white;
	Vector3 spriteScale = Vector3.one;
	int currentId = -1;

	public Color color
	{
		get { return spriteColor; }
		set { spriteColor = value; }
	}

	public Vector3 scale
	{
		get { return spriteScale; }
		set { spriteScale = value; }
	}

	public int spriteId
	{
		get { return currentId; }
		set { currentId = value; }
	}

	// Host-facing: the name of the sprite shown, for the host's `screen`; null before any is set.
	public string CurrentSpriteName
	{
		get
		{
			lock (namesById)
				return currentId >= 0 && currentId < namesById.Count ? namesById[currentId] : null;
		}
	}

	public int GetSpriteIdByName(string name)
	{
		lock (namesById)
		{
			int id;
			if (!idsByName.TryGetValue(name, out id))
			{
				id = namesById.Count;
				idsByName[name] = id;
				namesById.Add(name);
			}
			return id;
		}
	}

	// A sprite is one unit a side before scaling, centred on its object.
	public Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(Mathf.Abs(spriteScale.x), Mathf.Abs(spriteScale.y), Mathf.Abs(spriteScale.z)));
	}

	public void FlipX()
	{
		spriteScale.x = -spriteScale.x;
	}

	public void FlipY()
	{
		spriteScale.y = -spriteScale.y;
	}
}

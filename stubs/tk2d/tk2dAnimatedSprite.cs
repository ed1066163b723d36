// Stand-in for 2D Toolkit's tk2dAnimatedSprite (tk2d 1.x): plays and stops clips by name or id, showing no frames.
using System.Collections.Generic;

public class tk2dAnimatedSprite : tk2dSprite
{
	// One id per clip name, shared by every animated sprite, since the stand-in has no clip library.
	static readonly Dictionary<string, int> clipIdsByName = new Dictionary<string, int>();

	int clipId;

	// Host-facing: the name of the clip last set to play.
	public string ClipName
	{
		get { lock (clipIdsByName) { foreach (var kv in clipIdsByName) if (kv.Value == clipId) return kv.Key; return null; } }
	}

	public void Play()
	{
		Play(clipId);
	}

	public void Play(string name)
	{
		Play(GetClipIdByName(name));
	}

	public void Play(int clipId)
	{
		this.clipId = clipId;
	}

	public void Stop()
	{
	}

	public int GetClipIdByName(string name)
	{
		lock (clipIdsByName)
		{
			int id;
			if (!clipIdsByName.TryGetValue(name, out id))
			{
				id = clipIdsByName.Count;
				clipIdsByName[name] = id;
			}
			return id;
		}
	}
}

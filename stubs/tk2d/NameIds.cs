// Part of the 2D Toolkit stand-in: a stable id for each sprite or clip name, since the stand-in has no collections.
using System.Collections.Generic;

internal class NameIds
{
	readonly List<string> names = new List<string>();

	public int Id(string name)
	{
		int id = names.IndexOf(name);
		if (id < 0)
		{
			id = names.Count;
			names.Add(name);
		}
		return id;
	}

	// Null for an id never handed out.
	public string Name(int id)
	{
		return id >= 0 && id < names.Count ? names[id] : null;
	}
}

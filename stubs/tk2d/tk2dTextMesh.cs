// Stand-in for 2D Toolkit's tk2dTextMesh (tk2d 1.x): text and its look, kept for reading back; Commit sizes the mesh's bounds; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
	public int maxChars { get; set; } = 30;
	public float LineSpacing { get; set; }

	// There is no font: a character is 20 units wide and a line 40 high, before LineSpacing and scale.
	const float CharWidth = 20f, LineHeight = 40f;

	// Nothing is drawn; the mesh's bounds get the text's size, as when the text mesh rebuilds.
	public void Commit()
	{
		string[] lines = text.Split('\n');
		int longest = 0;
		foreach (string line in lines)
			longest = Mathf.Max(longest, line.Length);
		Vector3 size = new Vector3(longest * CharWidth * scale.x, lines.Length * (LineHeight + LineSpacing) * scale.y, 0f);
		GetComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, size);
	}
}

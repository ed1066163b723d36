// Stand-in for 2D Toolkit's tk2dTextMesh (tk2d 1.x): text and its look, kept for reading back; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; } = "";
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
	public int maxChars { get; set; } = 30;
	public float LineSpacing { get; set; }

	// There is no mesh to rebuild: the stand-in draws nothing and the host reads the text as set.
	public void Commit()
	{
	}
}

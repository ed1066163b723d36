// Stand-in for 2D Toolkit's tk2dTextMesh (tk2d 1.x): text and its look, kept for reading back; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	string content = "";
	Color textColor = Color.white;
	Vector3 textScale = Vector3.one;
	TextAnchor textAnchor = TextAnchor.UpperLeft;
	int charLimit = 30;
	float lineSpacing;

	public string text
	{
		get { return content; }
		set { content = value; }
	}

	public Color color
	{
		get { return textColor; }
		set { textColor = value; }
	}

	public Vector3 scale
	{
		get { return textScale; }
		set { textScale = value; }
	}

	public TextAnchor anchor
	{
		get { return textAnchor; }
		set { textAnchor = value; }
	}

	public int maxChars
	{
		get { return charLimit; }
		set { charLimit = value; }
	}

	public float LineSpacing
	{
		get { return lineSpacing; }
		set { lineSpacing = value; }
	}

	// There is no mesh to rebuild: the stand-in draws nothing and the host reads the text as set.
	public void Commit()
	{
	}
}

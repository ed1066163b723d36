// Stand-in for 2D Toolkit's tk2dCamera (tk2d 1.x): the scene's camera object, one world unit a screen pixel.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera inst;

	public Vector2 ScaledResolution
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	void Awake()
	{
		inst = this;
	}

	// The stand-in camera maps screen pixels to world units by itself, so there is no matrix to rebuild.
	public void UpdateCameraMatrix()
	{
	}
}

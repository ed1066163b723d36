/*
 * Draws a scrolling sine wave of lengthOfLineRenderer points as a 20-unit-wide additive line
 * shading from c1 to c2.
 */
using UnityEngine;

public class lineRendererTest : MonoBehaviour 
{
	LineRenderer lineRenderer;
	public Color c1 = Color.yellow;
	public Color c2 = Color.red;
	public int lengthOfLineRenderer = 20;
	
	void Start () 
	{
		lineRenderer = gameObject.AddComponent<LineRenderer>();
		lineRenderer.material = new Material(Shader.Find("Particles/Additive"));
		lineRenderer.SetColors(c1, c2);
		lineRenderer.SetWidth(20.0f, 20.0f);
		lineRenderer.SetVertexCount(lengthOfLineRenderer);
		lineRenderer.useWorldSpace = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		for(var i = 0; i <lengthOfLineRenderer; i++)
		{
			// Points are 20 units apart in X, and Y swings between -20 and 20 in local space. The
			// phase advances with Time.time, so the wave shifts every frame.
			var pos = new Vector3(i * 20, 20 * Mathf.Sin(i + Time.time), 0);
			lineRenderer.SetPosition(i, pos);
		}
	}
}

/*
 * Scrolls five cloud sprites leftward in an endless loop. Start lays them out in a row with random
 * height and scale, all fully transparent. FixedUpdate moves every cloud left; when one passes the
 * left limit it is placed just right of the current rightmost cloud, so the row never runs out.
 * Reveal fades the whole group in.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
public class cloudManager : MonoBehaviour
{
	List<GameObject> clouds;
	float xVel;
	float startPoint;
	float offScreenDelta;		
	Vector3 spaceBetweenClouds;
	GameObject rightMostCloud;
	// Use this for initialization
	void Start ()
	{
		clouds = new List<GameObject>();
		for(int x=0 ; x < 5 ; x++)
		{
			var cloud = Instantiate(Resources.Load("cloud")) as GameObject;
			float width = cloud.GetComponent<tk2dSprite>().GetBounds().extents.x * 2;
			cloud.GetComponent<tk2dSprite>().color = ColorUtil.ColorFromHex("ffffff00");
			
			xVel = -0.65f * width / 10;
			offScreenDelta = width * 0.8f;
			
			spaceBetweenClouds = new Vector3(width * 0.8f, width * 0.1f, 0);
			
			startPoint = tk2dCamera.inst.ScaledResolution.x / 2 + offScreenDelta;
			
			cloud.transform.parent = this.transform;
			float yLoc = UnityEngine.Random.Range(0f, 1f) * spaceBetweenClouds.y;
			cloud.transform.localPosition = new Vector3(-200 + x * spaceBetweenClouds.x, yLoc, 0);
			cloud.transform.localScale = Vector3.one * UnityEngine.Random.Range(1f, 1.2f);
			clouds.Add(cloud);
		}
		rightMostCloud = clouds[clouds.Count - 1];
	}
	
	public void Reveal()
	{
		if(clouds.Count > 0)
		{
			float alpha = clouds[0].GetComponent<tk2dSprite>().color.a;
			// The fade starts only while the first cloud is still transparent, so repeated calls
			// do not restart it.
			if(alpha == 0)
				StartCoroutine(AnimUtil.coFade(GameObject.Find("cloudManager").transform, 0, 1, 1f));
		}
	}

	void FixedUpdate ()
	{
		for(int x=0 ; x < clouds.Count ; x++)
		{
			GameObject cloud = clouds[x];
			Vector3 pos = cloud.transform.localPosition;
			
			if(pos.x < -1 * startPoint)
			{
				// Once X passes -startPoint (half the scaled screen width plus 0.8 cloud widths),
				// the cloud jumps one spacing past the rightmost cloud and becomes the new
				// rightmost, keeping the 0.8-width gap.
				pos.x = rightMostCloud.transform.localPosition.x + spaceBetweenClouds.x; 
				rightMostCloud = cloud;
			}
			pos.x += Time.deltaTime * xVel;
			cloud.transform.localPosition = pos;			
		}
	}
}

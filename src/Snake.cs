/*
 * Animates a single snake sprite: a slide to a new grid cell, a slide out and back, a wriggle in
 * place, a quarter turn about a grid point, and showing or hiding its win face. Each animation
 * stores its completion callback in animationCallback, which runs when the tween or rotation
 * coroutine finishes; starting another animation overwrites it. Move targets come from
 * ScreenHelper.GridToScreenPosition plus SpriteOffsetFromAbsoluteGridPosition, and moves and
 * wriggles hide the win face first.
 */
using UnityEngine;
using System.Collections;

public class Snake : MonoBehaviourEx 
{
	public delegate void VoidDelegate();

	/// <summary>
	/// Added to every grid-derived local target so the sprite lines up with its cell.
	/// </summary>
	public Vector3 SpriteOffsetFromAbsoluteGridPosition = Vector3.zero;

	System.Action animationCallback;

	ViewScript view;

	//rotation
	Vector3 rotationPoint;
	/// <summary>
	/// Direction stored for DoRotation, which is started by name and takes no arguments.
	/// </summary>
	bool isClockwise;

	

	bool wasWinFaceOn;
	Transform winface;


	void Awake()
	{
		view = GameObject.Find("View").GetComponent<ViewScript>();
		winface = transform.FindChild("winface");
	}
	


	void Start()
	{

	}
	
	public void AnimateToNewLocation(Pair newGridPosition, System.Action callback)
	{
		TurnOffWinFace();
		
		animationCallback = callback;

		Vector3 toPosition = ScreenHelper.GridToScreenPosition(newGridPosition);
		
		toPosition.x += SpriteOffsetFromAbsoluteGridPosition.x;
		toPosition.y += SpriteOffsetFromAbsoluteGridPosition.y;

		float dur = 0.3f;
		// Fallout is triggered 0.2 s into the 0.3 s move, before the tween finishes.
		ExecuteAfter(0.2f, () => 
		{
			view.DoFallout();
		});
		
		
		gameObject.MoveToLocal(toPosition, 
		                   dur, 
		                   0,
		                   EaseType.easeOutBack,
		                   (o) => MoveAnimationDone());
		
	
		// Receives the current local position, which is where the move starts.
		view.DisplaySnakeTrails(transform.localPosition, toPosition);
	}

	void MoveAnimationDone()
	{
		if (animationCallback != null)
			animationCallback();
	}

	public void AnimateThereAndBack(Pair turnaroundPoint, System.Action callback)
	{

		TurnOffWinFace();
		animationCallback = callback;
		
		
		Vector3 toPosition = ScreenHelper.GridToScreenPosition(turnaroundPoint);
		
		toPosition.x += SpriteOffsetFromAbsoluteGridPosition.x;
		toPosition.y += SpriteOffsetFromAbsoluteGridPosition.y;


		// Duration grows with distance: twice the straight-line distance over MoveSpeed, so a
		// target 64 units away at a MoveSpeed of 256 gives 128 / 256 = 0.5 s.
		float totalDistance = 2 * Mathf.Abs((toPosition - transform.localPosition).magnitude);
		float dur = totalDistance / ScreenHelper.MoveSpeed;

		
		gameObject.MoveToLocal(toPosition, 
		                   dur, 
		                   0,
		                   EaseType.easeInOutBounce,
		                   (o) => MoveAnimationDone());
		

	}

	public void Wriggle(VoidDelegate callback)
	{


		TurnOffWinFace();
		// Wraps the VoidDelegate in an Action so the shared callback field can hold it; null stays
		// null.
		animationCallback = callback == null ? null : new System.Action(callback);
		
		// The last argument names MoveAnimationDone as the method to run on completion, which then
		// invokes the stored callback.
		gameObject.ShakeRotation(new Vector3(0, 0, 15), 0.3f, 0, "MoveAnimationDone");
		
	}
	


	public void RotateQuarterTurn(bool isClockwise, Pair GridPointToRotateAround, System.Action callback)
	{
		this.isClockwise = isClockwise;
		animationCallback = callback;
		
		// RotateAround takes a world-space point, so the grid point is scaled by GlobalScaleFactor
		// and shifted by LevelOffset.
		rotationPoint = ScreenHelper.GridToScreenPosition(GridPointToRotateAround) * ScreenHelper.GlobalScaleFactor + new Vector2(ScreenHelper.LevelOffset.x, ScreenHelper.LevelOffset.y);
		
		StartCoroutine("DoRotation");

	}
	
	System.Collections.IEnumerator DoRotation()
	{
		double totalTime = 0.5;
		double time = 0;
		float angle = 90 * (isClockwise ? -1: 1);
		
		float endAngle = transform.rotation.eulerAngles.z + angle;

		Transform shadowTrans = transform.FindChild("shadow");

		while (time < totalTime)
		{
			time += Time.deltaTime;
			// Each frame turns by its share of the 90 degrees; because frame times add up past 0.5
			// s, the final angle can overshoot and is corrected after the loop.
			float deltaAngle = angle * (float)(Time.deltaTime / totalTime);
			
			transform.RotateAround(rotationPoint, Vector3.forward, deltaAngle);

			// Keeps the shadow 8 local units toward a fixed world down-right direction while the
			// body turns.
			Vector3 newPos = transform.InverseTransformPoint(transform.position + new Vector3(1, -1, 1)).normalized;

			newPos *= 8;
			
			newPos.z = shadowTrans.localPosition.z;
			shadowTrans.localPosition = newPos;

			yield return false;
		}
		
		float endingZ = transform.rotation.eulerAngles.z;
		// Example: a target of 90 degrees measured at 93 gives -3, rotating back onto the exact
		// quarter turn.
		float deltaZ = endAngle - endingZ;
		
		
		transform.RotateAround(rotationPoint, Vector3.forward, deltaZ);
		
		view.UpdateSpriteOffsetForCurrentSnake();
		
		if (animationCallback != null)
			animationCallback();
	}

	public void TurnOnWinFace()
	{
		// The effect and sound play only when the face goes from off to on; repeat calls just keep
		// the flag set.
		if (!wasWinFaceOn)
		{
			
			winface.renderer.enabled = true;
			
			winface.eulerAngles = Vector3.zero;
			
			// A 3 degree tilt with a random sign.
			float angleDelta = 3;
			if (Rand.Bool)
				angleDelta *= -1;
			
			winface.gameObject.RotateBy(new Vector3(0, 0, angleDelta), 0.5f, 0, EaseType.linear);


			GameObject winEffect = GameObject.Find("winEffect");
			winEffect.transform.position = winface.position + new Vector3(0, 0, -0.1f);
			winEffect.GetComponent<tk2dAnimatedSprite>().Play();

			audioMgr.inst.PlayAudio("piecePlaceClip");

		}
		
		wasWinFaceOn = true;
	}
	
	public void TurnOffWinFace()
	{

		// Does nothing when Awake found no winface child, so the flag then stays unchanged.
		if (winface)
		{
			winface.renderer.enabled = false;
			wasWinFaceOn = false;
		}
	}

}

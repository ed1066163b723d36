/*
 * Static coroutines and helpers that animate a Transform's local position, uniform scale and the
 * alpha of tk2d sprites and text meshes across a whole hierarchy. Each coroutine reads
 * Time.realtimeSinceStartup once at the start and computes a progress t from 0 to 1 each frame. It
 * applies the interpolated value, yields one frame, and finally snaps to the end value, because
 * the loop exits before t reaches exactly 1. The bounce curves are built lazily and cached in
 * static fields, so all callers share the same AnimationCurve instances.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class AnimUtil : MonoBehaviour {
#region position animation
	/// <summary>
	/// The start is the current local position, so a move started during another one continues from
	/// wherever the object is. A duration of zero or less skips the loop and jumps straight to the
	/// end.
	/// </summary>
	public static IEnumerator coMove(Transform transform, Vector3 endLocalPosition, float duration) {
		float t0 = Time.realtimeSinceStartup;
		Vector3 startLocalPosition = transform.localPosition;
		float s = 0;
		// Real time ignores Time.timeScale, so the move proceeds even while game time is paused or
		// slowed.
		while (s < duration) {
			float t = Mathf.Clamp01 (s / duration);
			Vector3 newLocPos = Vector3.Lerp(startLocalPosition,endLocalPosition, t);
			transform.localPosition = newLocPos;
			yield return 0;
			s = Time.realtimeSinceStartup - t0;
		}
		transform.localPosition = endLocalPosition;

	}
	/// <summary>
	/// Unlike coMove, the start is given explicitly and applied on the first frame, so the object
	/// jumps to startPos before sliding.
	/// </summary>
	public static IEnumerator coSlide(Transform transform, Vector3 startPos, Vector3 endPos, float duration) {
		float t0 = Time.realtimeSinceStartup;
		float s = 0;
		while (s < duration) {
			float t = Mathf.Clamp01 (s / duration);
			Vector3 newLocPos = Vector3.Lerp(startPos,endPos, t);
			transform.localPosition = newLocPos;
			yield return 0;
			s = Time.realtimeSinceStartup - t0;
		}
		transform.localPosition = endPos;
	}
	
#endregion
#region alpha
	/// <summary>
	/// Only the alpha changes and RGB is kept. The first matching component wins, checked in this
	/// order: tk2dSprite, tk2dTextMesh, tk2dSlicedSprite, tk2dClippedSpriteSample.
	/// </summary>
	public static void SetAlpha(Transform obj, float alpha) {
		// An inactive object is left untouched, but the loop below still recurses into its
		// children, and each child checks its own activeInHierarchy.
		if(obj.gameObject.activeInHierarchy) {
			tk2dBaseSprite sprite = obj.GetComponent<tk2dSprite>();
			if(sprite != null) {
				var color = sprite.color;
				color.a = alpha;
				sprite.color = color;
			} else {
				var textMesh = obj.GetComponent<tk2dTextMesh>();
				if(textMesh != null) {
					var color = textMesh.color;
					color.a = alpha;
					textMesh.color = color;
					// The text mesh needs Commit before the new color is rebuilt into its mesh.
					textMesh.Commit();
				} else {
					if(sprite == null) {
						sprite = obj.GetComponent<tk2dSlicedSprite>();
					}
					if(sprite == null) {
						sprite = obj.GetComponent<tk2dClippedSpriteSample>();
					}
					if(sprite != null) {
						var color = sprite.color;
						color.a = alpha;
						sprite.color = color;
					}
				}
			}
		}
		// Depth-first recursion over every descendant, so setting a parent changes the whole
		// subtree.
		for(int i = 0; i < obj.GetChildCount();i++) {
			SetAlpha(obj.GetChild(i),alpha);
		}
	}
	
#endregion
#region animation curves
	static AnimationCurve decelerationWithBounceEndingInZeroCurve;
	/// <summary>
	/// Falls from 1 to 0 at t=0.6, undershoots to -0.03 at t=0.75 and settles at 0.
	/// </summary>
	public static AnimationCurve DecelerationWithBounceEndingInZeroCurve {
		get {
			if (decelerationWithBounceEndingInZeroCurve == null) {
				// 1----0---o~~~0
				AnimationCurve bounce = new AnimationCurve();
				bounce.AddKey(new Keyframe(0,1));
				bounce.AddKey(new Keyframe(0.15f,0.7f));
				bounce.AddKey(new Keyframe(0.3f,0.35f));
				bounce.AddKey(new Keyframe(0.45f,0.15f));
				bounce.AddKey(new Keyframe(0.6f,0f));
				bounce.AddKey(new Keyframe(0.75f,-0.03f));
				bounce.AddKey(new Keyframe(0.9f,-0.01f));
				bounce.AddKey(new Keyframe(1f,0f));
				decelerationWithBounceEndingInZeroCurve = bounce;
			}
			return decelerationWithBounceEndingInZeroCurve;
		}
	}
	static AnimationCurve increaseWithBounceEndingInZeroCurve;
	/// <summary>
	/// Rises from 0 to 1 at t=0.6, overshoots to 1.03 at t=0.75 and settles at 1.
	/// </summary>
	public static AnimationCurve IncreaseWithBounceEndingInZeroCurve {
		get {
			if (increaseWithBounceEndingInZeroCurve == null) {
				var bounce = new AnimationCurve();
				bounce.AddKey(new Keyframe(0,0));
				bounce.AddKey(new Keyframe(0.15f,0.3f));
				bounce.AddKey(new Keyframe(0.3f,0.65f));
				bounce.AddKey(new Keyframe(0.45f,0.85f));
				bounce.AddKey(new Keyframe(0.6f,1f));
				bounce.AddKey(new Keyframe(0.75f,1.03f));
				bounce.AddKey(new Keyframe(0.9f,1.01f));
				bounce.AddKey(new Keyframe(1f,1f));
				increaseWithBounceEndingInZeroCurve = bounce;
			}
			return increaseWithBounceEndingInZeroCurve;
		}
	}
#endregion
#region scale
	/// <summary>
	/// Only x and y are scaled; z stays 1. For start 0 and end 1, at t=0.75 the scale is 0 + 1×1.03
	/// = 1.03, so the object overshoots before settling.
	/// </summary>
	public static IEnumerator coScale(Transform obj,float startScale, float endScale,float duration) {
		float t0 = Time.realtimeSinceStartup;
		float s = 0;
		float deltaScale = endScale-startScale;
		while (s < duration) {
			float t = Mathf.Clamp01 (s / duration);
			var newScale = startScale + (deltaScale)* IncreaseWithBounceEndingInZeroCurve.Evaluate (t);
			
			obj.localScale = new Vector3(newScale,newScale,1);
			yield return 0;
			s = Time.realtimeSinceStartup - t0;
		}
		obj.localScale = new Vector3(endScale,endScale,1);
	}
	/// <summary>
	/// The starting scale is multiplied by a curve running 1 → maxSize → 1. With maxSize 1.2 and
	/// duration 0.4, the object is 1.2× its size at 0.2 s and back to its original scale at the
	/// end.
	/// </summary>
	public static IEnumerator coBlipScale(Transform obj,float maxSize, float duration) {
		float t0 = Time.realtimeSinceStartup;
		float s = 0;
		Vector3 startScale = obj.localScale;
		var curve = GetBlipBiggerCurve(maxSize);
		while (s < duration) {
			float t = Mathf.Clamp01 (s / duration);
			obj.localScale = startScale*curve.Evaluate(t);
			yield return 0;
			s = Time.realtimeSinceStartup - t0;
		}
		obj.localScale = startScale;
	}
#endregion
#region fade
	/// <summary>
	/// For 1→0 over 0.2 s, alpha is 0.75 at 0.05 s. Each value goes through SetAlpha, so the whole
	/// hierarchy under obj fades together.
	/// </summary>
	public static IEnumerator coFade(Transform obj,float startAlpha, float endAlpha, float duration) {
		
		float t0 = Time.realtimeSinceStartup;
		float s = 0;
		while (s < duration) {
			float t = Mathf.Clamp01 (s / duration);
			
			
			var newAlpha = Mathf.Lerp(startAlpha,endAlpha,t);
			  SetAlpha(obj,newAlpha);
			yield return 0;
			s = Time.realtimeSinceStartup - t0;
			
			
		}

		SetAlpha(obj, endAlpha);

	}
#endregion
#region helpers
	/// <summary>
	/// Built anew on each call because the peak depends on max, unlike the cached bounce curves.
	/// </summary>
	static AnimationCurve GetBlipBiggerCurve(float max)
	{
		var blipCurve = new AnimationCurve();
		blipCurve.AddKey(new Keyframe(0, 1));
		blipCurve.AddKey(new Keyframe(0.5f, max));
		blipCurve.AddKey(new Keyframe(1, 1));
		return blipCurve;
	}
#endregion
}

/*
 * Plays the chapter-complete sequence. The fox slides in from off screen on the left and the
 * congratulations text fades in, then out. The fox then slides off to the right, after which
 * chapter completion is registered and the chapter map is shown. OnBeforeShow also sends the
 * chapter's play time in minutes to metrics.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class chapterDoneScript : MonoBehaviourEx 
{
	Transform congratsText;

	void OnBeforeShow()
	{
		tk2dCamera.inst.GetComponent<cameraScript>().SetBackgroundForDifficulty();		
		congratsText = transform.FindChild("congratsText");
		AnimUtil.SetAlpha(congratsText, 0);
		
		StartCoroutine(coShowCongrats());
		Metrics.ChapterEvent("Chapter completion time: ", listManager.CurrentChapter.PlayTimeInMinutes);
	}
	
	IEnumerator coShowCongrats()
	{		
		var foxGO = Instantiate(Resources.Load("fox")) as GameObject;
		var foxTrans = foxGO.transform;
		foxTrans.parent = transform;
		
		var foxSprite = foxGO.GetComponent<tk2dAnimatedSprite>();
		float duration = 0.9f;
		
		// The start X lies a full scaled screen width plus 64 to the left, and both moves shift by
		// minus that amount. For a width of 1024 the fox starts at -1088, stops at 0, then leaves
		// to 1088.
		var offscreenX = -1f * (tk2dCamera.inst.ScaledResolution.x + 64);
		foxTrans.localPosition = new Vector3(offscreenX, -360, -1);
		
		foxSprite.Play("side");
		audioMgr.inst.PlayAudio("avatarSlideClip");
		foxGO.MoveByLocal(new Vector3(-offscreenX, 0, 0), duration, 0, EaseType.easeOutQuad, o =>
		{
			foxSprite.Play("talk");
		});	
			
		yield return new WaitForSeconds(duration);
		
		StartCoroutine(AnimUtil.coFade(congratsText, 0, 1, 0.3f));
		
		yield return new WaitForSeconds(duration);
	
		yield return new WaitForSeconds(1f);
		foxSprite.Play("idle");
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(AnimUtil.coFade(congratsText, 1, 0, 0.3f));
		
		foxSprite.Play("side");
		audioMgr.inst.PlayAudio("avatarSlideClip");
		
		foxGO.MoveByLocal(new Vector3(-offscreenX, 0, 0), duration, 0, EaseType.easeOutQuad, o =>
		{
			BadgeManager.RegisterChapterCompletion(Exit);	
		});						
	}
	
	void Exit()
	{
		panelScript.Panels["ChapterMap"].Show2();
	}
}

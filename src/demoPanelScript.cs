/*
 * Plays scripted tutorial animations on the child hierarchies named "1" and "2" of this panel.
 * Start caches the part-1 transforms through init1, and each OnBeforeShow moves hierarchy "1" to
 * the origin and starts Seq1. The transform fields are shared by both sequences: init1 and init2
 * assign the same fields from different paths. Seq2 also reads eyes, eyesStartPos and handtext,
 * which only init2 assigns, so init2 must run before demo2.
 */
using UnityEngine;
using System.Collections;
public class demoPanelScript : MonoBehaviourEx {
	Transform block;
	/// <summary>
	/// twinkle has its scale set to zero in init1, so it stays hidden until the end of Seq1 scales
	/// it up. blockStartPos is the block's resting position from the scene, captured in init1; Seq1
	/// uses it as the block's final target.
	/// </summary>
	Transform twinkle;	Vector3 blockStartPos;
	Vector3 plateStartPos;
	Vector3 eyesStartPos;
	Transform plate;
	Transform eyes;
	Transform dude;
	Transform text;
	Transform handtext;
	
	void Start()
	{
		init1();	
	}

	
	void OnBeforeShow()
	{
		demo1();
	}
	
	
	void init2()
	{
		dude = transform.FindChild("2/background/dude");
		
		eyes = dude.FindChild("eyes");
		eyesStartPos = eyes.localPosition;
		
		text = transform.FindChild("2/background/text");	
		handtext = transform.FindChild("2/background/handtext");	
		block = transform.FindChild("2/background/block");
	}
	
	
	
	
	void init1()
	{
		block = transform.FindChild("1/background/block");
		// The position must be read before Seq1 moves the block; Seq1 relies on it for the last
		// slide-in.
		blockStartPos = block.localPosition;
		
		twinkle = transform.FindChild("1/background/part2/twinkle");		twinkle.localScale = Vector3.zero;
		
		text = transform.FindChild("1/background/text");	
		dude = transform.FindChild("1/background/part2/dude");
	}
	
	void demo2()
	{
		transform.FindChild("2").localPosition = Vector3.zero;
		StartCoroutine(Seq2());
		
	}	

	/// <summary>
	/// Resets the eyes, block and both labels, then shows "can you gimme a" one word at a time. It
	/// then slides the text aside, moves the dude away and back, and sends the block across twice
	/// while the eyes follow it.
	/// </summary>
	IEnumerator Seq2()
	{
		eyes.localPosition = eyesStartPos;
		// Puts the block half the scaled width plus 100 to the left of the origin at y 100, ready
		// for its first pass.
		block.localPosition = new Vector3(-.5f*Settings.ScaledRes.x - 100, 100, -.1f);
		AnimUtil.SetAlpha(text, 0);
		AnimUtil.SetAlpha(handtext, 0);


		yield return new WaitForSeconds(2);
		
		Vector3 p = dude.localPosition;
		
		StartCoroutine( AnimUtil.coFade(text, 0, 1, .5f) );
		// The reveal is paced by this value: each word is added 0.4 s after the previous one, and
		// the last pause is doubled to 0.8 s.
		float pace = .4f;		
		string s = "can";
		Util.UpdateText(text, s);
		
		yield return new WaitForSeconds(pace);
		s += "\nyou";
		Util.UpdateText(text, s);
		
		yield return new WaitForSeconds(pace);
		s += "\ngimme";
		Util.UpdateText(text, s);
		
		yield return new WaitForSeconds(pace);
		s += "\na";
		Util.UpdateText(text, s);
		yield return new WaitForSeconds(pace*2);
		
		iTweenExtensions.MoveByLocal(text.gameObject, new Vector3(-170,0,0), pace, 0, EaseType.easeOutBack, (o)=>{} );
		iTweenExtensions.MoveToLocal(dude.gameObject, new Vector3(1000, p.y, p.z), pace, 0, EaseType.easeOutBack, (o)=>{} );

		AnimUtil.SetAlpha(handtext, 1);		iTweenExtensions.ScaleFrom(handtext.gameObject, Vector3.zero, pace, 0, EaseType.easeOutBack);
		
		yield return new WaitForSeconds(pace*2);		
		
		StartCoroutine( AnimUtil.coFade(handtext, 1, 0, .3f) );
		// Only the text fade is awaited; both fades last 0.3 s, so the handtext fade finishes at
		// the same moment.
		yield return StartCoroutine( AnimUtil.coFade(text, 1, 0, .3f) );

		
		iTweenExtensions.MoveToLocal(dude.gameObject, new Vector3(0, p.y, p.z), .5f, 0, EaseType.linear, (o)=>{} );
		iTweenExtensions.ScaleTo(dude.gameObject, Vector3.one*.7f, .5f, 0, EaseType.linear, (o)=>{} );
		yield return new WaitForSeconds(.7f);
		iTweenExtensions.MoveToLocal(dude.gameObject, new Vector3(0, -615, p.z), .6f, 0, EaseType.easeOutBack, (o)=>{} );
		
		
		Vector3 ep = eyes.localPosition;
		float eyeAmt = 30;
		// Shifts the eyes 30 up and 30 left over 0.3 s.
		iTweenExtensions.MoveToLocal(eyes.gameObject, new Vector3(ep.x-eyeAmt,ep.y+eyeAmt,ep.z), .3f, 0);
		yield return new WaitForSeconds(.6f);
		
		yield return new WaitForSeconds(.3f);
		float blockDuration = 1;
		// Moves the block right by the scaled width plus 200, enough to carry it from the left
		// start across to the right side.
		iTweenExtensions.MoveBy(block.gameObject, new Vector3(Settings.ScaledRes.x + 200, 0, 0), blockDuration, 0, EaseType.linear);
		
		ep = eyes.localPosition;
		
		iTweenExtensions.MoveToLocal(eyes.gameObject, new Vector3(ep.x + eyeAmt*2, ep.y, ep.z), blockDuration, 0);

		
		
		yield return new WaitForSeconds(blockDuration + .2f);
		iTweenExtensions.MoveToLocal(eyes.gameObject, ep, blockDuration, 0);
		
		block.GetComponent<tk2dBaseSprite>().color = ColorUtil.Dic["blue"];
		Vector3 bp = block.localPosition;
		// After recoloring, the block is lowered 200 and sent back by the same distance to the
		// left, so the second pass runs below the first.
		bp.y -= 200;
		block.localPosition = bp;
		
		iTweenExtensions.MoveBy(block.gameObject, new Vector3(-1*(Settings.ScaledRes.x + 200), 0, 0), blockDuration, 0, EaseType.linear);
		
	}
	
	
	void demo1()
	{
		transform.FindChild("1").localPosition = Vector3.zero;
		StartCoroutine(Seq1());
	}
	

	
	/// <summary>
	/// Hides the text, part2 and block, waits 2 s, then slides the block in, holds it, and throws
	/// it off to the right under "swipe the rock". It swaps the text to "to the goal", fades part2
	/// in and slides the block back to its start.
	/// </summary>
	IEnumerator Seq1()
	{
		AnimUtil.SetAlpha(text, 0);
		AnimUtil.SetAlpha(transform.FindChild("1/background/part2"), 0);
		AnimUtil.SetAlpha(block, 0);
		yield return new WaitForSeconds(2);
		Util.UpdateText(text, "swipe the rock");
		StartCoroutine( AnimUtil.coFade(text, 0, 1, .5f) );
		
		float blockY = block.localPosition.y;
		AnimUtil.SetAlpha(block, 1);
		// The block starts half the scaled width plus 100 to the left of the origin, keeps its
		// scene y, and has z forced to -0.1.
		block.localPosition = new Vector3(-.5f*Settings.ScaledRes.x - 100, blockY, -.1f);
		iTweenExtensions.MoveToLocal(block.gameObject, new Vector3(0, blockY, -.1f), .6f, 0, EaseType.easeOutBack, (o)=>{} );
		yield return new WaitForSeconds(.9f);
		iTweenExtensions.MoveToLocal(block.gameObject, new Vector3(Settings.ScaledRes.x + 100, blockY, -.1f), .6f, 0);	
		yield return new WaitForSeconds(.3f);
		StartCoroutine( AnimUtil.coFade(text, 1, 0, .5f) );
		yield return new WaitForSeconds(.5f);
		Util.UpdateText(text, "to the goal");
		StartCoroutine( AnimUtil.coFade(text, 0, 1, .5f) );
		yield return new WaitForSeconds(.5f);
		
		StartCoroutine( AnimUtil.coFade(transform.FindChild("1/background/part2"), 0, 1, .3f) );
		
		Vector3 p = blockStartPos;
		p.x = -Settings.ScaledRes.x;
		block.localPosition = p;
		// The block starts one full scaled width to the left and arrives after a 1 s delay. The
		// completion callback starts the twinkle's ping-pong scale and swaps the dude sprite to
		// "supine_smile".
		iTweenExtensions.MoveToLocal(block.gameObject, blockStartPos, .6f, 1f, EaseType.easeInOutBack, (o) => 
		{
			iTweenExtensions.ScaleTo(twinkle.gameObject, Vector3.one, .2f, 0, EaseType.linear, LoopType.pingPong);
			tk2dSprite dudeSprite = dude.GetComponent<tk2dSprite>();
			dudeSprite.spriteId = dudeSprite.GetSpriteIdByName("supine_smile");
		});
		
		
		
		
	}
}

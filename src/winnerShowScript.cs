/*
 * Animates the grid's blocks at the start and end of a level and drives the move into the game
 * over screen. CoalesceBlocks builds one BlockInfo per grid entity and must run first, because
 * InitEffects and FixedUpdate read that list. InitEffects records a start time, sets each block's
 * speed and direction for the chosen effect and enables the component. FixedUpdate then moves the
 * blocks until the effect's time runs out and disables itself again. coTransitionToGameOver chains
 * a blast of the blocks with timed AnimUtil fades and scale tweens on the game over UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class winnerShowScript : MonoBehaviourEx {
#region colors
	List<Color> colors = new List<Color>();
#endregion
#region initialization
	void Start() {
		colors.Add(ColorUtil.GetSnakeColor("blue"));
		colors.Add(ColorUtil.GetSnakeColor("green"));
		colors.Add(ColorUtil.GetSnakeColor("red"));
		colors.Add(ColorUtil.GetSnakeColor("yellow"));
#region disable for now
		// Starts disabled so FixedUpdate does nothing until an effect is started; each effect
		// enables it and disables it again when its time runs out.
		this.enabled = false;
#endregion
		// The game over pieces are found by name and cached once here; coTransitionToGameOver
		// resets and animates them later.
		view = GameObject.Find("View").GetComponent<ViewScript>();
		gameOver = GameObject.Find("GameOverUI").transform;
		character = gameOver.FindChild("Character");
		progressIndicator = GameObject.Find("ProgressIndicator").transform;
		speech = character.FindChild("speech");
		gameover_buttons = gameOver.FindChild("buttons");
		frame = gameOver.FindChild("frame");
		speech_text = character.FindChild("speech/text");
	}
	public void CoalesceBlocks() {
		blockInfos = GridManager.Instance.entities.Values.ToList()
		    .ConvertAll<BlockInfo>(delegate(Entity ent) {
				var bi = new BlockInfo() {
					block = transform.FindChild(ent.Name)
				};
				bi.finalPosition = bi.block.transform.localPosition;
				var rx = UnityEngine.Random.value-0.5f;
				var ry = UnityEngine.Random.value-0.5f;
				// Blocks enter either from above or below, with x within ±half the level offset,
				// or from left or right. Example: rx 0.2 and ry -0.3 on this branch give x =
				// 0.2×offset.x and y = -1.1×offset.y.
				if(UnityEngine.Random.value > 0.5) {
					bi.startPosition =  new Vector3(rx*ScreenHelper.LevelOffset.x,ScreenHelper.LevelOffset.y*1.1f*Mathf.Sign(ry));
				} else {
					bi.startPosition =  new Vector3(ScreenHelper.LevelOffset.x*1.1f*Mathf.Sign(rx),ry*ScreenHelper.LevelOffset.y);
				}
				bi.block.localPosition = bi.startPosition;
				return bi; });
		InitEffects(EffectName.coallesce);
		audioMgr.inst.PlayAudio("rocksEntryClip");
	}
	public void ExplodeAll() {
#region test initial explosion
		InitEffects(EffectName.blast2);
#endregion
	}
#endregion
#region cancel
	/// <summary>
	/// StopAllCoroutines ends every coroutine started on this component, including
	/// coTransitionToGameOver. Setting none makes FixedUpdate move nothing further.
	/// </summary>
	public void CancelCurrentEffect() {
		if(currentEffect != EffectName.none) {
			StopAllCoroutines();
			currentEffect = EffectName.none;
		}
	}
#endregion
#region transition to game over

	public IEnumerator coTransitionToGameOver() {
#region initial pause pre explosion
		// With effect none, FixedUpdate moves nothing, so during the pause this only resets the
		// start time and enables the component.
		InitEffects(EffectName.none);

		yield return new WaitForSeconds(0.8f);
#endregion
		StartCoroutine(AnimUtil.coFade(view.enclosedBlocksContainer, 1, 0, 0.2f));
#region do explosive blast
		InitEffects(EffectName.jiggle_blast);
		audioMgr.inst.PlayAudio("rocksExitClip");
#endregion
#region initializing game over variables and d
		// The UI pieces start at zero scale and with empty text, so the tweens below can grow them
		// in.
		character.localScale = Vector3.zero;
		gameOver.GetComponent<GameOverUIScript>().UpdateStars();
		gameOver.position = new Vector3(ScreenHelper.DrawingOffset.x,ScreenHelper.DrawingOffset.y,gameOver.position.z);
		// A level whose BestMoves is 1 counts as the tutorial; the progress indicator then stays
		// visible and the frame is not scaled in.
		bool isTutorial = listManager.CurrentLevel.BestMoves==1;
		speech.localScale = Vector3.zero;
		Util.UpdateText(speech_text,string.Empty);
		frame.localScale= Vector3.zero;
		AnimUtil.SetAlpha(frame,1);
		AnimUtil.SetAlpha(gameover_buttons,0);
#endregion
		if(!isTutorial) {
			StartCoroutine(AnimUtil.coFade(progressIndicator,1,0,0.5f));
		}
		yield return new WaitForSeconds(0.2f);
		// The blocks are hidden here, while the jiggle_blast started above keeps moving them until
		// its 1.5 s run ends.
		foreach(Transform t in view.enclosedBlocks) {
			t.renderer.enabled = false;
		}
		StartCoroutine(AnimUtil.coFade(gameover_buttons,0,1,0.3f));
	  AnimUtil.SetAlpha(character,1);
		view.avatar.DoAction(avatarController.FoxAction.exit);
		// Waits for the character's bouncy scale-in to finish before showing the game over UI.
		yield return StartCoroutine(AnimUtil.coScale(character,0,1,0.4f));
		gameOver.GetComponent<GameOverUIScript>().Show();

		StartCoroutine(AnimUtil.coFade(transform,1,0,0.6f));
		yield return new WaitForSeconds(0.4f);
		if(!isTutorial) {
			StartCoroutine(AnimUtil.coScale(frame,0,1,0.4f));
		}
	}
#endregion
#region update block positions
	void FixedUpdate() {
		if(blockInfos == null) {
			return;
		}
		// Time.time follows game time, unlike AnimUtil's real-time coroutines, so these effects
		// slow or stop with Time.timeScale.
		var deltaTime =  Time.time - startTime;
		if(currentEffect == EffectName.coallesce && blockInfos != null) {
			// For coalesce, t = deltaTime / 0.75, so at 0.3 s each block is 40% of the way from
			// start to final position. When time is up, blocks snap to their final positions and
			// the component disables itself.
			if(deltaTime < coalesceDuration) {
				float t = Mathf.Clamp01((float)(deltaTime/coalesceDuration));
				for(int i = 0; i < blockInfos.Count;i++) {
					BlockInfo bi = blockInfos[i];
					var newLocPos = Vector3.Lerp(bi.startPosition,bi.finalPosition,t);
					
				if(bi.block != null) {
					bi.block.transform.localPosition = newLocPos;
					}
				}
			} else {
				for(int i = 0; i < blockInfos.Count;i++) {
					BlockInfo bi = blockInfos[i];
										
					if(bi.block != null) {
						bi.block.transform.localPosition = bi.finalPosition;
					}
				}
				this.enabled = false;
			}
		} else if(currentEffect != EffectName.none) {
			// All other effects run for 1.5 s. Steps are not scaled by elapsed time, so the
			// distance moved depends on how many FixedUpdate steps occur.
			if(deltaTime < 1.5f) {
				for(int i = 0; i < blockInfos.Count;i++) {
					if(blockInfos[i].block != null) {
						UpdateBlock(blockInfos[i],deltaTime);				
					}
				}
			} else {
				this.enabled = false;
			}
		}
	}
#endregion
#region make sure we start with the proper parameters for the motion
	void InitEffects(EffectName effectName) {
		startTime = Time.time;
		currentEffect = effectName;
		this.enabled = true;
		for(int i = 0; i < blockInfos.Count;i++) {
			var blk = blockInfos[i];
	
			switch(currentEffect) {
			case EffectName.jiggle:
				// Jiggle sets only a speed, between 4.5 and 7.5.
				blk.speed = 4.5f + UnityEngine.Random.value*3;
				break;
			case EffectName.blast:
				// Blast points each block toward its parent's origin; blast2 and jiggle_blast
				// point away from it. A block exactly at the origin normalizes to zero and uses
				// Vector3.one instead.
				blk.vector = blk.block.localPosition.normalized*-1;
				if(blk.vector == Vector3.zero) {
					blk.vector = Vector3.one;
				}
				blk.speed = 8+UnityEngine.Random.value*5;
				break;
			case EffectName.blast2:
				blk.vector = blk.block.localPosition.normalized;
				if(blk.vector == Vector3.zero) {
					blk.vector = Vector3.one;
				}
				blk.speed = 10 + UnityEngine.Random.value*5;

				break;
			case EffectName.jiggle_blast:
				blk.vector = blk.block.localPosition.normalized;
				if(blk.vector == Vector3.zero) {
					blk.vector = Vector3.one;
				}
				blk.speed = 10 + UnityEngine.Random.value*5;
				break;
			}
		}
	}
#endregion
#region block update functions
	/// <summary>
	/// deltaTime is the time since InitEffects; jiggle_blast uses it to switch phase.
	/// </summary>
	void UpdateBlock(BlockInfo bi,double deltaTime) {

		switch(currentEffect) {
		case EffectName.jiggle: 

			var newPos = bi.block.localPosition;
		  
			newPos += mathUtil.Vector3FromAngle(UnityEngine.Random.Range(0,360))*bi.speed; 
			bi.block.localPosition = newPos;
			break;
		case EffectName.blast:
			newPos = bi.block.localPosition;
			newPos += bi.vector*bi.speed;
			bi.block.localPosition = newPos;
		break;
		case EffectName.blast2: 
			newPos = bi.block.localPosition; 
			newPos += bi.vector*bi.speed;
			bi.block.localPosition = newPos;
			break;
		case EffectName.jiggle_blast:
			newPos = bi.block.localPosition;
			// For the first 0.2 s blocks shake along mathUtil.Vector3FromAngle of a random angle,
			// at a fifth of their speed; after that they fly along their vector at twice it. With
			// speed 12, the factors are 2.4 and 24.
			if(deltaTime < 0.2f) {
				newPos +=  mathUtil.Vector3FromAngle(UnityEngine.Random.Range(0,360))*bi.speed*0.2f;
			} else {
				newPos += bi.vector*bi.speed*2;
			}
			bi.block.localPosition = newPos;
			break;
		}
	}
#endregion
#region data members
	public enum EffectName {
		none = 0,
		coallesce = 1,
		jiggle = 2,
		blast = 3,
		blast2 = 4,
		jiggle_blast = 5,
	}
	EffectName currentEffect = EffectName.none;
#region block info
	List<BlockInfo> blockInfos;
	/// <summary>
	/// startPosition and finalPosition drive coalesce; vector and speed drive the other effects.
	/// </summary>
	public class BlockInfo{
		public Transform block;
		public Vector3 vector;
		public float speed;
		public Vector3 startPosition;
		public Vector3 finalPosition;
	}
#endregion
	/// <summary>
	/// Duration in seconds of the coalesce effect only; the other effects use the fixed 1.5 s in
	/// FixedUpdate.
	/// </summary>
	float coalesceDuration = 0.75f;
	double startTime;
	ViewScript view;
#endregion
#region transition to game over
	Transform gameOver;
	
	Transform character;
	Transform progressIndicator;
	Transform speech;
	Transform gameover_buttons;
	Transform frame;
	Transform speech_text;
#endregion
}

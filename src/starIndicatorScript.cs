/*
 * Shows a star rating by switching child sprites: the first numStars children show star_full and
 * the rest star_empty, so 2 with three children gives full, full, empty.
 */
using UnityEngine;

public class starIndicatorScript : MonoBehaviour {
	
	public void SetStarLevel(int numStars) {
		Transform trans = transform;
		int childCount = trans.childCount;
		for (int i=0; i<childCount; i++) {
			tk2dSprite child = trans.GetChild(i).GetComponent<tk2dSprite>();
			if (numStars > i) {
				child.spriteId = child.GetSpriteIdByName("star_full");
			} else {
				child.spriteId = child.GetSpriteIdByName("star_empty");
			}
		}
	}
}

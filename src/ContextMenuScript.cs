/*
 * Context menu for one board entity: ShowOn remembers the entity and places the menu beside it,
 * pulled toward screen centre, and the rotate and delete handlers pass that entity to the
 * ViewScript on the "View" object before hiding.
 */
using UnityEngine;

public class ContextMenuScript : DialogBase {
	
	Entity targetEntity;
	
	public override void Start() {
		base.Start();
	}
	
	public override void Hide () {
		// Cleared on every hide, so RotateItem and DeleteItem must read it before they call Hide.
		targetEntity = null;
		base.Hide();
	}
	
	void RotateItem() {
		GameObject view = GameObject.Find("View");
		view.GetComponent<ViewScript>().TryRotateSelectedItem(targetEntity);
		Hide();
		print("rotate item");
	}
	
	void DeleteItem() {
		GameObject view = GameObject.Find("View");
		view.GetComponent<ViewScript>().DeleteSelectedItem(targetEntity);
		Hide ();
	}
	
	public void ShowOn(Entity ent) {
		targetEntity = ent;
		base.Show();
		
		tk2dSlicedSprite bgSprite = this.GetComponent<tk2dSlicedSprite>();
		Vector2 size = bgSprite.dimensions * .8f * ScreenHelper.GlobalScaleFactor;
		Vector2 loc = ScreenHelper.GridToScreenPosition(ent.AbsoluteAnchorPosition) * ScreenHelper.GlobalScaleFactor;
		// Offsets by 80% of the menu size toward centre: size (80,40) at loc (200,-100) becomes
		// (-80,40), giving (120,-60); Mathf.Sign(0) is 1, so a zero axis is pushed negative.
		size.x *= -Mathf.Sign(loc.x);
		size.y *= -Mathf.Sign(loc.y);
		
		loc += size;
		
		// Reset first because Translate is relative and would otherwise stack offsets; z -5
		// overrides the -2 that base Show sets.
		transform.localPosition = new Vector3(0f, 0f, -5f);
		transform.Translate(loc.x, loc.y, 0);
	}
	
}

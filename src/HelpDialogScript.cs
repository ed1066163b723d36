/*
 * Help pager: each Show refills a queue of four page prefab names and shows the first, and OK
 * shows the next page or hides once the queue is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HelpDialogScript : DialogBase {
	
	private int remainingHintCount;
	ViewScript view;
	
	Queue<string> pages;
	int pageIndex;
	
	public override void Show () {
		//setup pages
		pages = new Queue<string>();
		pages.Enqueue("Page1");
		pages.Enqueue("Page2");
		pages.Enqueue("Page3");
		pages.Enqueue("Page4");
		
		ShowNextPage();
		
		base.Show();
	}
	
	void ShowNextPage() {
		ShowPage(pages.Dequeue());
		
		// The OK button shows an arrow while pages remain and a done overlay on the last page.
		if (pages.Count > 0) {
			SetButtonImage("arrow");
		} else {
			SetButtonImage("done_overlay");
		}
	}
	
	void SetButtonImage(string spriteName) {
		tk2dSprite sp = transform.FindChild("OKButton").FindChild("overlay").GetComponent<tk2dSprite>();
		sp.spriteId = sp.GetSpriteIdByName(spriteName);
	}
	
	void ShowPage(string pageName) {
		Transform pageParent = this.transform.FindChild("pages");
		// Clears the previous page before instantiating the named prefab from Resources under
		// menus/helpPages.
		Util.DestroyChildren(pageParent);
		
		GameObject go = Instantiate(Resources.Load("menus/helpPages/"+pageName)) as GameObject;
		go.transform.parent = pageParent;
		go.transform.localPosition = Vector3.zero;
	}
	
	void OK() {
		if (pages.Count > 0) {
			ShowNextPage();
		} else {
			Hide();
		}
	}
}

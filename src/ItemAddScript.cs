/*
 * Designer dialog for adding a piece: Start fills a list of eight numbered blocks plus a rotator
 * and a bounce and sizes the ListBox to it. ChumpySetItem builds each row on request and
 * ChumpySelected hands the chosen item to ViewScript. The checkboxes choose between a plain snake
 * and a dud, optionally limited to one direction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemAddScript : DialogBase {
	
	/// <summary>
	/// One list entry: TParam carries the block number, and a Constraint other than none adds a
	/// direction arrow to the row.
	/// </summary>
	public struct Item {
		public string DisplayName;
		public string SpriteName;
		public CellType CellType;
		public int TParam;
		public SnakeEntity.DirectionConstraint Constraint;
	}
	
	List<Item> items;
	checkboxScript dudCheckbox;
	checkboxScript horizCheckbox;
	checkboxScript vertCheckbox;
	
	public override void Start () {
		dudCheckbox = transform.FindChild("isDudCheckBox").GetComponent<checkboxScript>();
		horizCheckbox = transform.FindChild("horizCheckBox").GetComponent<checkboxScript>();
		vertCheckbox = transform.FindChild("vertCheckBox").GetComponent<checkboxScript>();
		// The direction boxes are enabled only while the dud box is checked.
		dudCheckbox.ValueChanged += () => {
			horizCheckbox.CheckboxEnabled = dudCheckbox.CheckboxValue;
			vertCheckbox.CheckboxEnabled = dudCheckbox.CheckboxValue;
		};
		// Horizontal and vertical exclude each other: checking one clears the other.
		horizCheckbox.ValueChanged += () => {
			if (horizCheckbox.CheckboxValue) {
				vertCheckbox.CheckboxValue = false;
			}
		};
		vertCheckbox.ValueChanged += () => {
			if (vertCheckbox.CheckboxValue) {
				horizCheckbox.CheckboxValue = false;
			}
		};
		// Every checkbox starts unchecked, and Show clears them again on each open.
		dudCheckbox.CheckboxValue = false;
		horizCheckbox.CheckboxValue = false;
		vertCheckbox.CheckboxValue = false;
		base.Start();
		
		items = new List<Item>();
		// Blocks 1 to 8 use sprites block_1 to block_8 and pass their number as TParam.
		for (int i=1; i<=8; i++) {
			string spriteName = "block_" + i;
			items.Add(new Item() { DisplayName = "block", TParam = i, SpriteName = spriteName, CellType = CellType.snake });
		}
		items.Add(new Item() { DisplayName = "rotator", SpriteName = "rotator", CellType = CellType.rotator });
		items.Add(new Item() { DisplayName = "bounce", SpriteName = "bounce", CellType = CellType.bounce });
		
		ListBox lb = transform.FindChild("ListBox").GetComponent<ListBox>();
		lb.Initialize(items.Count, 80f, new Vector3(150f,250f, 0f), true);
	}
	
	void ChumpySetItem(object[] objArr) {
		// objArr holds the row's container object at 0 and the item index at 1.
		GameObject container = objArr[0] as GameObject;
		int itemIndex = (int)objArr[1];
		GameObject lbItem = Instantiate(Resources.Load("menus/ListBoxItem")) as GameObject;
		lbItem.name = items[itemIndex].DisplayName;
		lbItem.transform.parent = container.transform;
		lbItem.transform.localPosition = Vector3.zero;
		// image
		tk2dSprite sprite = lbItem.transform.FindChild("Image").GetComponent<tk2dSprite>();
		sprite.spriteId = sprite.GetSpriteIdByName(items[itemIndex].SpriteName);
		// scale the image
		ScaleSpriteToFitItemHeight(sprite);
		if (items[itemIndex].CellType == CellType.dud) {
			sprite.color = Color.gray;
		}
		if (items[itemIndex].Constraint != SnakeEntity.DirectionConstraint.none) {
			GameObject dir = Instantiate(Resources.Load("direction")) as GameObject;
			dir.transform.parent = lbItem.transform.FindChild("Image");
			dir.transform.localPosition = new Vector3(0f, 0f, -0.1f);
			// The arrow is turned 90 degrees for vertical and left as is for horizontal, and it
			// copies the sprite's scale.
			if (items[itemIndex].Constraint == SnakeEntity.DirectionConstraint.vertical) {
				dir.transform.localEulerAngles = new Vector3(0f, 0f, 90);
			}
			dir.GetComponent<tk2dSprite>().scale = sprite.scale;
		}
		
		// text
		Util.UpdateText(lbItem.transform.FindChild("Label").GetComponent<tk2dTextMesh>(), items[itemIndex].DisplayName);
	}
	
	void ChumpySelected(object[] objArr) {
		int itemIndex = (int)objArr[1];
		Item selectedItem = items[itemIndex];
		ViewScript vs = GameObject.Find("View").GetComponent<ViewScript>();
		if (selectedItem.CellType == CellType.snake) {
			// With dud checked, horizontal wins if both boxes were set, and neither box gives no
			// constraint.
			if (dudCheckbox.CheckboxValue) {
				SnakeEntity.DirectionConstraint dc; 
				if (horizCheckbox.CheckboxValue) {
					dc = SnakeEntity.DirectionConstraint.horizontal;
				} else if (vertCheckbox.CheckboxValue) {
					dc = SnakeEntity.DirectionConstraint.vertical;
				} else {
					dc = SnakeEntity.DirectionConstraint.none;
				}
				vs.AddDudToBoard(selectedItem.CellType, selectedItem.TParam, dc);
			} else {
				vs.AddSnakeToBoard(selectedItem.CellType, selectedItem.TParam);
			}
		} else {
			vs.AddNonSnakeToBoard(selectedItem.CellType);
		}
		this.Hide();
	}
	
	public override void Show () {
		ListBox lb = transform.FindChild("ListBox").GetComponent<ListBox>();
		lb.ReturnToTop();
		dudCheckbox.CheckboxValue = false;
		horizCheckbox.CheckboxValue = false;
		vertCheckbox.CheckboxValue = false;
		base.Show();
	}
	
	void ScaleSpriteToFitItemHeight(tk2dSprite sprite) {
		// get the full width of the sprite, including compensating for scale
		Vector2 extents = sprite.GetBounds().extents;
		// Scales the larger half-extent to 40: extents (20,10) give a factor of 2, so the sprite
		// spans 80 by 40.
		bool tall = extents.y > extents.x;
		float scaleFactor = tall ? 40f/extents.y : 40f/extents.x;
		sprite.scale = sprite.scale * scaleFactor;
	}
}

/*
 * Lists authored levels for selection when the static LoadAuthoredLevels flag is set. Start then
 * loads the local level list, switches Settings into design mode and sizes the list box to the
 * level count. The list box calls SetItem for each row and ItemSelected on a pick, which sets the
 * current level and fades to the play scene. Escape fades back to the main menu.
 */
using System;
using System.Linq;
using UnityEngine;

public class sceneScript : MonoBehaviour
{
	public static bool LoadAuthoredLevels = false;

	void Start ()
	{
		if(LoadAuthoredLevels)
		{
			LevelLoader.LoadLocalLevelList();
			Settings.IsDesignMode = true;
			SetupListBox();
		}	
	}
	
	void SetupListBox()
	{
		var listBox = transform.FindChild("CenterAnchor/Container/ListBox").GetComponent<ListBox>();
		listBox.Initialize(listManager.Levels.Count, 70f, new Vector3(200f, 400f, 0), false);
	}
	
	void SetItem(object[] objArr)
	{
		var container = objArr[0] as GameObject;
		var pos = (int)objArr [1];
		
		var detail = listManager.Levels[pos];
		var item = Instantiate(Resources.Load("menus/ListBoxItem")) as GameObject;
		item.name = detail.AuthoredName;
		item.transform.parent = container.transform;
		item.transform.localPosition = Vector3.zero;		
		DestroyObject(item.transform.FindChild("Image").gameObject);
		
		// Rows are numbered from 1, so slot 0 reads "1  - (name)".
		var text = string.Format("{0}  - ({1})", (pos + 1), detail.AuthoredName);
		Util.UpdateText (item.transform.FindChild("Label").GetComponent<tk2dTextMesh>(), text);
	}
	
	void ItemSelected(object[] objArr)
	{		
		int cursor = (int)objArr[1];
		listManager.LevelIndex = cursor;
		LevelLoadFade.FadeAndLoadLevel("play", Settings.ScreenTransitionColor, 0.5f);
	}
	
	
	void Update () 
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
			LevelLoadFade.FadeAndLoadLevel("mainMenu", Settings.ScreenTransitionColor, 0.5f);
		}
	}
}

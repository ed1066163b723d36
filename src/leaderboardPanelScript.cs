/*
 * Shows a downloaded leaderboard in a ListBox and lets the player edit the displayed name. Each
 * show commits the stored username, then loads the all-time board; the range button loads the next
 * type in a cyclic order. Downloaded XML is parsed into entries, and the ListBox is rebuilt with
 * one title row plus one row per entry. ListBoxAddItem fills each row by its index. While
 * setNamePanel is active, OnGUI draws a text field into nameEditValue, and UpdateNameHandler saves
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
public class leaderboardPanelScript : MonoBehaviour {
	enum BoardType {
		daily,
		weekly,
		allTime,
	}	
	
	struct Entry {
		public string name;
		public int score;
	}
	
	ListBox listBox;
	Transform boardTypeButtonText;
	List<Entry> entries;
	Vector3 extents;
	BoardType currentBoardType;	
	BoardType nextBoardType;
	bool isLoading = false;
	Rect textAreaRect;
	Transform setNamePanel;
	Transform setNameButtonLabel;
	string nameEditValue = string.Empty;
	
	void Awake() {
		setNameButtonLabel = transform.FindChild("setNameButton/text");
		setNamePanel = transform.FindChild("setNamePanel");
		float w = 300, h = 30;		
		
		// Centers a 300 by 30 field on screen, raised 20 pixels.
		textAreaRect = new Rect(Screen.width/2 - w/2, Screen.height/2 - h/2 - 20, w, h);		
	}
	
	void Start () {	
		entries = new List<Entry>();
		listBox = transform.FindChild("ListBox").GetComponent<ListBox>();
		boardTypeButtonText = transform.FindChild("rangeButton/text");
		extents = new Vector3(Settings.ScaledRes.x / 2, 400, 1);
	}
	
	void OnBeforeShow() {
		nameEditValue = Settings.Username;
		UpdateNameHandler();
		DownloadLBData( BoardType.allTime );
	}
	
	void SetNameHandler() {
		nameEditValue = Settings.Username;
		setNamePanel.gameObject.SetActive(true);
	}
	
	void UpdateNameHandler() {
		Settings.Username = nameEditValue;
		Util.UpdateText(setNameButtonLabel, "\"" + Settings.Username + "\"");
		setNamePanel.gameObject.SetActive(false);
	}	
	
	void OnGUI() {
		if ( setNamePanel != null && setNamePanel.gameObject.activeInHierarchy ) {									
			GUI.skin.textField.fontSize = 20; 
		
			nameEditValue = GUI.TextField(textAreaRect, nameEditValue);
		}	
	}
	
	void RangeButtonHandler() {
		DownloadLBData( nextBoardType );
	}

	
	void DownloadLBData(BoardType boardType) {
		currentBoardType = boardType;
		string url = null;
		// The board type picks either a static CDN file such as "lb_weekly.xml" or a web app query
		// with a per-type start_date and a limit of 100.
		if (Settings.GetVal<bool>("UseCDNForLeaderboards")) {
			url = string.Format("{0}lb_{1}.xml", Settings.cdnFolder, boardType.ToString());
		} else {
			int limit = 100;
			int start_date = 1;
			switch(boardType) {
				case BoardType.daily:
					start_date = 1;
					break;
				case BoardType.allTime:
					start_date = 3000;
					break;	
				case BoardType.weekly:
					start_date = 7;
					break;
			}
			
			url = string.Format("{0}/get_leaderboard?start_date={1}&limit={2}&format=xml", 
								Settings.GetVal<string>("WebAppLocation"), 
								start_date,
								limit);
			
		}
		
		// Stops any earlier download coroutine on this behaviour, so a previous board's response
		// cannot add its entries after the switch.
		StopAllCoroutines();
		StartCoroutine( NetUtil.coDownloadXmlFile(url, SaveLBData) );
		
		isLoading = true;
		entries.Clear();
		// While loading, the list has a single row, the title, which shows "Loading....".
		listBox.Initialize(1, 50, extents, false);
		listBox.ReturnToTop();
		
		// Cycles daily to weekly, weekly to all-time, and all-time back to daily; the button shows
		// the name of the next type.
		nextBoardType = (BoardType)((1+(int)currentBoardType) % 3);
		Util.UpdateText(boardTypeButtonText, GetBoardTypeDisplayName(nextBoardType) );
	}
	
	void SaveLBData(string data) {
		
		
		XmlDocument xml = new XmlDocument();
		// Setting the resolver to null keeps the parser from fetching external DTDs or entities.
		xml.XmlResolver = null;
		xml.Load( new StringReader(data) );		
		XmlNodeList nodes = xml.SelectNodes("lb/entry");
		
		Entry e;
		foreach (XmlNode node in nodes) {
			e = new Entry();
			e.name = node.Attributes["name"].Value;
			e.score = int.Parse( node.Attributes["score"].Value );					
			entries.Add(e);
		}
		
		isLoading = false;
		// One extra row is added for the title at index 0.
		listBox.Initialize(entries.Count + 1, 50, extents, false);
		listBox.ReturnToTop();
		listBox.BobDown();
	}
	
	string GetBoardTypeDisplayName(BoardType boardType) {
		switch(boardType) {
			case BoardType.daily:
				return "daily";			
			case BoardType.weekly:
				return "weekly";
			case BoardType.allTime:										
			default:
				return "all-time";				
		}		
	}	
	
	/// <summary>
	/// objArr holds the row's parent object and the row index. Index 0 builds the title; index n
	/// shows entry n-1, numbered n. An index past the entry count adds nothing.
	/// </summary>
	void ListBoxAddItem(object[] objArr) {
		GameObject parent = objArr[0] as GameObject;									
		int n = (int)objArr[1];
		
		if (n == 0) {
			GameObject tmesh = (GameObject)Instantiate(Resources.Load("TextCurse"));
			tmesh.name = "titleGo";
			tk2dTextMesh tm = tmesh.GetComponent<tk2dTextMesh>();
			tm.LineSpacing = -20;
			string s = string.Format("best of the best - {0}\nYour score: {1}\n", GetBoardTypeDisplayName(currentBoardType), ScoreManager.GrossSavings );	
			if (isLoading) {
				s = "\n\nLoading....";
			}
			tm.maxChars = s.Length;
			tm.anchor = TextAnchor.MiddleCenter;
			Util.UpdateText(tm, s, ColorUtil.PrimaryText() );
			
			Transform tr = tmesh.transform;
			tr.parent = parent.transform;
			tr.localPosition = new Vector3(0, 20, -.1f);
			return;
		}
		
		Entry? entry = n <= entries.Count ? entries[n-1] : (Entry?)null;
		
		if (entry != null) {
			GameObject eName = (GameObject)Instantiate(Resources.Load("TextCurse"));
			eName.name = "entryNameGo";
			tk2dTextMesh tmName = eName.GetComponent<tk2dTextMesh>();
			string nameString = string.Format("{0}. {1}", n, entry.Value.name );
			tmName.maxChars = nameString.Length;
			tmName.anchor = TextAnchor.MiddleLeft;
			Util.UpdateText(tmName, nameString, ColorUtil.PrimaryText() );
			
			Transform trName = eName.transform;
			trName.parent = parent.transform;
			trName.localPosition = new Vector3(-250, 0, -.1f);						
						
			
			GameObject eScore = (GameObject)Instantiate(Resources.Load("TextCurse"));
			eScore.name = "entryScoreGo";
			tk2dTextMesh tmScore = eScore.GetComponent<tk2dTextMesh>();
			tmScore.maxChars = entry.Value.score.ToString().Length;
			tmScore.anchor = TextAnchor.MiddleRight;
			Util.UpdateText(tmScore, entry.Value.score.ToString(), ColorUtil.PrimaryText() );

			Transform trScore = eScore.transform;
			trScore.parent = parent.transform;			
			trScore.localPosition = new Vector3(250, 0, -.1f);			
			
		}
	}	
}

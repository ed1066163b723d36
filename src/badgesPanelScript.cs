/*
 * Fills a list box with one row per badge, ordered by bonus points, and dims the badges the player
 * has not earned each time the panel is shown. OnBeforeShow rebuilds the badge order and
 * reinitializes the list box. The list box calls ListBoxAddItem for each slot: slot 0 holds the
 * panel title, and each later slot gets a BadgeBox instance recorded in badgeBoxes. OnBeforeShow
 * then restyles whichever boxes are in badgeBoxes at that point.
 */
using System.Collections.Generic;

using UnityEngine;

public class badgesPanelScript : MonoBehaviour {

    ListBox listBox;
    List<string> badgeTypes;    
    Dictionary<string, Transform> badgeBoxes;    
    Transform title;    
    
    void Start() {
        title = transform.FindChild("title");
    }
    
    void InitListBox() {
        badgeTypes = new List<string>();
        foreach(var key in BadgeManager.badges.Keys)
        {
            badgeTypes.Add(key);
        }
        // Sorts ascending by BonusPoints, so the lowest-value badges come first; List.Sort is
        // unstable, so badges with equal points keep no fixed order.
        badgeTypes.Sort((x, y) => { 
            return BadgeManager.badges[x].BonusPoints.CompareTo(BadgeManager.badges[y].BonusPoints);
        });
        
        badgeBoxes = new Dictionary<string, Transform>();
        
        listBox = transform.FindChild("ListBox").GetComponent<ListBox>();
        var pos = new Vector3(Settings.ScaledRes.x / 2, 400, 1);
        // The title is moved back under the panel before the list is rebuilt, since ListBoxAddItem
        // may have parented it to a row container on an earlier show.
        title.parent = transform;
        // There is one slot more than there are badges, for the title row; for example, 5 badges
        // give 6 slots.
        listBox.Initialize(badgeTypes.Count + 1, 190, pos, false);
    }
    
    void OnBeforeShow()  
    {
        InitListBox();
        listBox.BobDown();
        foreach(var key in badgeTypes)
        {
            if(badgeBoxes.ContainsKey(key))
            {
                var gotten = BadgeManager.GottenYet (key);          
                
                var box = badgeBoxes[key];
                Util.UpdateTextColor((box.FindChild("title")).GetComponent<tk2dTextMesh>(), ColorUtil.Dic["primaryText"]);
                Util.UpdateTextColor((box.FindChild("description")).GetComponent<tk2dTextMesh>(), ColorUtil.ColorFromHex("aaaaaa"));
                // Earned badges are fully opaque with their shadow shown; unearned ones drop to
                // 0.6 alpha and their shadow is hidden.
                AnimUtil.SetAlpha(box, gotten ? 1 : 0.6f);
                AnimUtil.SetAlpha(box.FindChild("sprite/shadow"), gotten ? 1 : 0);
            }
        }
    }

    
    void ListBoxAddItem(object[] objArr)
    {
        var container = objArr[0] as GameObject;
        var pos = (int)objArr [1];
        
        if(pos == 0)
        {
            title.parent = container.transform;
            title.localPosition = Vector3.zero;
        }            
        else
        {
            // Slots are shifted by one because slot 0 is the title, so slot 1 shows badgeTypes[0],
            // the badge with the fewest points.
            var badgeId = badgeTypes[pos - 1];
            var badgeBox = Instantiate(Resources.Load("menus/BadgeBox")) as GameObject;
            badgeBox.name = "BadgeBox";
            var trans = badgeBox.transform;
            trans.parent = container.transform;
            trans.localPosition = Vector3.zero;
        
            var def = BadgeManager.badges[badgeId];
            
            Util.UpdateText(trans.FindChild("title"), def.DisplayName);
            Util.UpdateText(trans.FindChild("points"), def.BonusPoints.ToString());
            Util.UpdateText(trans.FindChild("description"), def.DisplayText);
            
            var sprite = trans.FindChild("sprite").GetComponent<tk2dSprite>();
            sprite.spriteId = sprite.GetSpriteIdByName(def.SpriteName);
            
            // Dictionary.Add throws on a duplicate key, so this depends on InitListBox creating a
            // fresh badgeBoxes before the slots are filled again.
            badgeBoxes.Add(badgeId, trans);
        }    
    }    
    
    public void GotoLeaderboardHandler()
    {
        // Kindle builds that are not Windows open the GameCircle leaderboard overlay; every other
        // platform shows the in-game LeaderboardPanel.
        if(Settings.IsKindle && !Settings.IsWindows)
        {   
            GameCircle.showLeaderboardsOverlay();
        }
        else
        {
            panelScript.Panels["LeaderboardPanel"].Show2();
        }
    }
}

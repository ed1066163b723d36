/*
 * Tracks achievement badges: a table of badge definitions keyed by string, with earned state kept
 * as PlayerSafePrefs keys made from Settings.BadgeSaveKeyPrefix plus the badge key. Each Register
 * method checks gameplay conditions against listManager's current level, chapter or level list,
 * queues awards on badgePopupScript and then calls ShowQueue with the caller's callback.
 * SetupBadgesTable must run before ClearBadgeData, because clearing walks the table's keys. A
 * per-level move counter lives in static fields that are never saved.
 */
using System.Collections.Generic;
using System;

public static class BadgeManager
{
  public static Dictionary<string, BadgeDetail> badges = new Dictionary<string, BadgeDetail>();

  /// <summary>
  /// Moves counted since the current level id was last seen; held in memory only, so it starts at
  /// zero on each launch.
  /// </summary>
  private static int movesDuringThisLevel = 0;
  private static int lastLevelIdForMoveCounter = 0;

  public static void ClearBadgeData()
  {
    // Only badges present in the table are cleared, so a saved key for a badge missing from the
    // table is left in place.
    foreach( var badgeName in badges.Keys )
    {
      string badgeSaveKey = Settings.BadgeSaveKeyPrefix + badgeName;
      if( PlayerSafePrefs.HasKey(badgeSaveKey) )
        PlayerSafePrefs.DeleteKey(badgeSaveKey);
    }

    // The completion counter and lifetime move count are deleted too, so progress toward the
    // count-based badges restarts from zero.
    PlayerSafePrefs.DeleteKey("globalCompletedLevelCount");
    PlayerSafePrefs.DeleteKey(Settings.HistoricalMoveCountKey);
  }

  public static void RegisterLevelCompletion(Action callback)
  {
    // A move count below the stored best queues the repeatable record badge, e.g. 12 moves against
    // a best of 14.
    if( listManager.CurrentLevel.CurrentMoves < listManager.CurrentLevel.BestMoves )
      badgePopupScript.QueueRepeatableBadgeAwardIf(true, "foundNewWorldRecordSolution");

    // The completion counter goes up only while StarsPR is zero or below, so a level with a
    // StarsPR above zero adds nothing.
    if( listManager.CurrentLevel.StarsPR <= 0 )
    {
      string countKey = "globalCompletedLevelCount";
      // Read, increment and write back; e.g. a stored 4 becomes 5, which meets the first threshold
      // below.
      int completedLevelCount = 1 + PlayerSafePrefs.GetInt(countKey);
      PlayerSafePrefs.SetInt(countKey, completedLevelCount);

      badgePopupScript.QueueBadgeAwardIf(completedLevelCount >= 5, "completed5levels");
      badgePopupScript.QueueBadgeAwardIf(completedLevelCount >= 50, "completed50levels");
    }
    // ShowQueue is called even when nothing was queued, so the callback is always handed over.
    badgePopupScript.ShowQueue(callback);
  }

  public static void RegisterOneTimeEvent(string badge, Action callback)
  {
    badgePopupScript.QueueBadgeAwardIf(true, badge);
    badgePopupScript.ShowQueue(callback);
  }

  public static void RegisterChapterCompletion(Action callback)
  {
    var chapter = listManager.CurrentChapter;
    badgePopupScript.QueueBadgeAwardIf(true, "chapterCompletion" + chapter.Id);

    // Starts true, so an empty Levels list counts as all threes; a single level below 3 turns it
    // false for good.
    var all3s = true;
    foreach( var level in listManager.Levels )
    {
      all3s &= level.StarsPR == 3;
    }
    badgePopupScript.QueueBadgeAwardIf( all3s, "chapterAll3s");
    badgePopupScript.ShowQueue(callback);
  }

  public static void RegisterRockMove(Action callback, int historicalMoveCount)
  {
    // When the level id changes, the counter resets before this move is counted, so the first move
    // on a new level gives 1.
    if( listManager.CurrentLevel.Id != lastLevelIdForMoveCounter )
    {
      lastLevelIdForMoveCounter = listManager.CurrentLevel.Id;
      movesDuringThisLevel = 0;
    }
    movesDuringThisLevel++;

    badgePopupScript.QueueBadgeAwardIf(movesDuringThisLevel >= 100, "movesInOneLevel100");
    // The lifetime count comes from the caller; at 10000 both lifetime badges are queued.
    badgePopupScript.QueueBadgeAwardIf(historicalMoveCount >= 1000, "lifetime1000moves");
    badgePopupScript.QueueBadgeAwardIf(historicalMoveCount >= 10000, "lifetime10000moves");

    badgePopupScript.ShowQueue(callback);
  }

  public static bool GottenYet(string badge)
  {
    // Only the key's presence marks a badge as earned; its stored value is never read here.
    return PlayerSafePrefs.HasKey( Settings.BadgeSaveKeyPrefix + badge );
  }

  public static void SetupBadgesTable()
  {
    // Clearing first lets this run again without Dictionary.Add throwing on keys already present;
    // two chapters sharing an Id would still throw.
    badges.Clear();

    foreach( var chapter in listManager.Chapters )
    {
      badges.Add("chapterCompletion" + chapter.Id, new BadgeDetail() { DisplayName = chapter.Name, DisplayText = "Completed the chapter!", SpriteName = "badges/2", BonusPoints = 2000 }); 
    }
    badges.Add("completed5levels", new BadgeDetail() { DisplayName = "NoobaFive", DisplayText = "Completed 5 levels!", SpriteName = "badges/14", BonusPoints = 500}); 
    badges.Add("completed50levels", new BadgeDetail() { DisplayName = "NoobaFifty", DisplayText = "Completed 50 levels!", SpriteName = "badges/14", BonusPoints = 750}); 
    badges.Add("lifetime1000moves", new BadgeDetail() { DisplayName = "1k club", DisplayText = "Made 1000 moves!", SpriteName = "badges/19", BonusPoints = 500 }); 
    badges.Add("lifetime10000moves", new BadgeDetail() { DisplayName = "10k club", DisplayText = "Made 10000 moves!", SpriteName = "badges/19", BonusPoints = 1000 }); 
    badges.Add("movesInOneLevel100", new BadgeDetail() { DisplayName = "endurance", DisplayText = "Made 100 moves in a single level!", SpriteName = "badges/20", BonusPoints = 500 }); 
    badges.Add("chapterAll3s", new BadgeDetail() { DisplayName = "all 3's", DisplayText = "Completed a perfect chapter", SpriteName = "badges/22", BonusPoints = 1000 }); 
    badges.Add("foundNewWorldRecordSolution", new BadgeDetail() { DisplayName = "world record!", DisplayText = "Found new best solution for a puzzle", SpriteName = "badges/4", BonusPoints = 5000 }); 
    badges.Add("leaveAReview", new BadgeDetail() { DisplayName = "5 stars!", DisplayText = "Rated this game in the store!", SpriteName = "badges/12", BonusPoints = 5000 }); 
    badges.Add("tappedFoxOut", new BadgeDetail() { DisplayName = "Impatient!", DisplayText = "Tap tap tap fox!", SpriteName = "badges/17", BonusPoints = 1000 }); 
  }
}

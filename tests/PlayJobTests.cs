/*
 * Plays the play scene from the main menu as a player does. Each test boots, enters chapter 1 on
 * easy, and moves rocks with drag commands that start at a rock's drawn position. It then checks
 * ViewScript's state, HUD texts, star sprites, stored prefs, savings and the server's leaderboard.
 * The helpers chain: StartTutorial boots, lets afterBoot edit stored files, and enters the first
 * level; PlayTutorial finishes that level and waits for the game-over screen; NextLevel moves on;
 * Flick drags and then waits until no rock is moving. Speech, StarsShown and Leaderboard read back
 * what the character said, the stars shown and the leaderboard entries.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The play scene's jobs, from the main menu through the host's scenes as a player plays them.
// Chapter 1: level 1 is the tutorial (snake_1:e), level 2 is snake_1:e|snake_1:n, level 3 is
// snake_1:e|snake_2:e|snake_2:s.
public class PlayJobTests : GameSession
{
    /// <summary>
    /// These are path prefixes for the camera's centre, lower-centre HUD and top-centre progress
    /// indicator anchors.
    /// </summary>
    const string Center = "tk2dCamera/CenterAnchor/";
    const string Hud = "tk2dCamera/LowerCenterAnchor/";
    const string Stars = "tk2dCamera/TopCenterAnchor/ProgressIndicator/";

    [Fact]
    public void TutorialTeachesTheFirstFlickThenHandsOverPlay()
    {
        StartTutorial();
        Wait(3);
        // The character's lines are looked up by object name, since the clone may be drawn
        // anywhere.
        Assert.Equal("Hi, I am franz!", Shown("Text(Clone)"));
        Wait(2);
        Assert.Equal("Help me get my rock home!", Shown("Text(Clone)"));
        // While the character is talking, the game is not yet playing.
        Assert.Equal(GameState.notPlaying, View.GameState);
        Wait(5.2f);
        Assert.Equal("goal!", Text("View/ArrowLabel(Clone)/text"));
        // About 10 s in, the "goal!" arrow shows and the game waits for the taught flick.
        Assert.Equal(GameState.teaching, View.GameState);
        Flick("snake_1", 1, 0);
        // The taught flick is not counted, so MoveCount stays 0.
        Assert.Equal(0, View.MoveCount);

        Wait(3);
        Assert.Equal(GameState.playing, View.GameState);
        Assert.Null(Find("View/ArrowLabel(Clone)"));
        // After three seconds real play begins: the arrow is gone and the undo button is active.
        Assert.True(Find(Hud + "HudUndoButton").activeInHierarchy);
        Flick("snake_1", 1, 0);
        Wait(3);
        Assert.Equal("you got it!\nNow keep going!", Text("GameOverUI/Character/speech/text"));
        AssertNoErrors();
    }

    [Fact]
    public void LevelIsDrawnCentredWithItsNameAndStarCounts()
    {
        PlayTutorial();
        NextLevel();
        Assert.Equal("level 2 of 3", Text("tk2dCamera/TopCenterAnchor/LevelNameText"));
        // On level 2 the thresholds are 2 moves for three stars, 3 for two and 4 for one.
        Assert.Equal(new[] { "2", "3", "4" }, new[] { "3stars", "2stars", "1star" }.Select(s => Text(Stars + s + "/num")));
        Assert.Equal("block_1", Find("View/snake_1").GetComponent<tk2dSprite>().CurrentSpriteName);
        Assert.Equal("block_1_goal", Find("View/goal_1").GetComponent<tk2dSprite>().CurrentSpriteName);
        // Exactly two block sprites hang under the View's children.
        Assert.Equal(2, Engine.Objects.Count(o => o.name == "sprite" && o.transform.parent.parent == View.transform
            && o.GetComponent<tk2dSprite>().CurrentSpriteName == "block"));
        // The pieces span cells (0,0)-(3,3): rock (0,0) and goal (2,2) sit around the screen's centre.
        Vector3 rock = Find("View/snake_1").transform.position, goal = Find("View/goal_1").transform.position;
        // Equal x and y offsets place the goal diagonally from the rock.
        Assert.Equal(goal.x - rock.x, goal.y - rock.y);
        // The rock is at cell (0,0) and the goal at (2,2), so the span's centre, 1.5 cells, is
        // 0.75 of the offset. That point must land on the screen's centre (512, 384) within one
        // decimal.
        Assert.Equal(512f, rock.x + (goal.x - rock.x) * 0.75f, 1);
        Assert.Equal(384f, rock.y + (goal.y - rock.y) * 0.75f, 1);
        AssertNoErrors();
    }

    [Fact]
    public void MissingLevelFileShowsTheErrorAndReturnsToTheMenu()
    {
        // This deletes the first level's file after boot; Single throws unless exactly one file
        // matches.
        StartTutorial(() => File.Delete(Directory.GetFiles(Application.persistentDataPath, "1_*.xml", SearchOption.AllDirectories).Single()));
        Wait(2);
        Assert.Equal("Level file missing", Shown("messageText"));
        // No rock is created, and three seconds later the game is back in mainMenu.
        Assert.Null(Find("View/snake_1"));
        Wait(3);
        Assert.Equal("mainMenu", Application.loadedLevelName);
        AssertNoErrors();
    }

    [Fact]
    public void DragFlicksTheRockAndTheMoveCountAndStarBarFollow()
    {
        PlayTutorial();
        NextLevel();
        Vector3 start = Find("View/snake_1").transform.position;
        Vector3 goal = Find("View/goal_1").transform.position;
        // A drag far from any rock moves nothing, so the count stays at "0".
        Do("drag 900 700 900 400");
        Wait(1);
        Assert.Equal("0", Text(Stars + "moveIndicator/text"));

        // Picked from a neighbouring cell, flicked east: it slides to the block in front of (3,0).
        Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {1}", start.x, start.y + 60, start.x + 128));
        Wait(1);
        Assert.Equal(goal.x, Find("View/snake_1").transform.position.x, 1);
        Assert.Equal(start.y, Find("View/snake_1").transform.position.y, 1);
        Assert.Equal("1", Text(Stars + "moveIndicator/text"));
        // One move is still within three stars.
        Assert.Equal("star_full", Find(Stars + "3stars/star").GetComponent<tk2dSprite>().CurrentSpriteName);

        Flick("snake_1", -1, 0);
        Flick("snake_1", 1, 0);
        Wait(1);
        Assert.Equal("3", Text(Stars + "moveIndicator/text"));
        // West and then east make 3 moves, one over level 2's limit of 2, so the first star
        // empties and the 2-star one stays full.
        Assert.Equal("star_empty", Find(Stars + "3stars/star").GetComponent<tk2dSprite>().CurrentSpriteName);
        Assert.Equal("star_full", Find(Stars + "2stars/star").GetComponent<tk2dSprite>().CurrentSpriteName);
        AssertNoErrors();
    }

    [Fact]
    public void UndoPutsTheRockBackAndTakesBackTheMove()
    {
        PlayTutorial();
        NextLevel();
        Vector3 start = Find("View/snake_1").transform.position;
        Vector3 goal = Find("View/goal_1").transform.position;
        Flick("snake_1", 1, 0);
        Flick("snake_1", -1, 0);
        Wait(1);
        Assert.Equal("2", Text(Stars + "moveIndicator/text"));
        Press(Hud + "HudUndoButton", "UndoHandler");
        Wait(1);
        // The first undo takes back the west flick, so the rock is back at the goal's x and the
        // count is 1.
        Assert.Equal(goal.x, Find("View/snake_1").transform.position.x, 1);
        Assert.Equal("1", Text(Stars + "moveIndicator/text"));
        Press(Hud + "HudUndoButton", "UndoHandler");
        Wait(1);
        Assert.Equal(start, Find("View/snake_1").transform.position);
        Assert.Equal("0", Text(Stars + "moveIndicator/text"));
        // An undo with no moves left keeps the count at 0.
        Press(Hud + "HudUndoButton", "UndoHandler");
        Wait(1);
        Assert.Equal(0, View.MoveCount);
        AssertNoErrors();
    }

    [Fact]
    public void WinGivesStarsAndSavingsUnlocksTheNextLevelAndCompletesTheChapter()
    {
        PlayTutorial();
        // The tutorial pays 300, so the total starts at 300.
        Assert.Equal("total: 300 W", Text("GameOverUI/frame/text/totalCoinsText"));
        NextLevel();
        Flick("snake_1", 1, 0);
        // East then north wins in two moves, with three stars and 300 more, which makes 600.
        Flick("snake_1", 0, 1);
        var said = Speech(5);
        Assert.Matches("^.+\nSolved in 2 moves!$", said[0]);
        Assert.Equal("here's 3 stars,\nand 300 W!", said[1]);
        Assert.Equal(new[] { "star_full", "star_full", "star_full" }, StarsShown());
        Assert.Equal("level 2 of 3", Text("GameOverUI/frame/text/progressText"));
        Assert.Equal("earned: 300 W", Text("GameOverUI/frame/text/coinsEarnedText"));
        Assert.Equal("total: 600 W", Text("GameOverUI/frame/text/totalCoinsText"));
        Assert.Equal(600, ScoreManager.Savings);
        Assert.Equal(3, PlayerSafePrefs.GetInt("stars_2"));
        // Level 3 is stored with 0 stars; without that key, GetInt would return the -1 default.
        Assert.Equal(0, PlayerSafePrefs.GetInt("stars_3", -1));

        // The last level in five moves: two stars, and the chapter is done.
        NextLevel();
        Flick("snake_1", 1, 0);
        Flick("snake_1", -1, 0);
        Flick("snake_1", 1, 0);
        Flick("snake_2", 1, 0);
        Flick("snake_2", 0, -1);
        said = Speech(7);
        // The first line is skipped. Five moves earn two stars and 150, half of 300, and the
        // character names 3 moves as the target.
        Assert.Equal(new[] { "here's 2 stars,\nand 150 W!", "can you get 3 stars?\nit takes 3 moves" }, said.Skip(1));
        Assert.Equal(new[] { "star_full", "star_full", "star_empty" }, StarsShown());
        Assert.True(listManager.CurrentChapter.IsCompleted);
        Wait(5);
        Assert.Equal("mainMenu", Application.loadedLevelName);
        // Five seconds after the chapter's last win the game is in mainMenu, showing
        // ChapterDonePanel.
        Assert.True(Find(Center + "ChapterDonePanel").activeInHierarchy);
        AssertNoErrors();
    }

    [Fact]
    public void ARockTurnedOnARotatorListedBeforeItIsFlickedOnAndWinsAtTheBoardsEdge()
    {
        // This rewrites level 2's file so the rotator item comes before the rock; the rock starts
        // at 0|2, the rotator is at 4|2 and the goal is at 4|1.
        PlayTutorial(() => File.WriteAllText(Directory.GetFiles(Application.persistentDataPath, "2_*.xml", SearchOption.AllDirectories).Single(),
            "<level><item name=\"rotator\" pos=\"4|2\" /><item name=\"snake\" pos=\"0|2\" t=\"2\" r=\"0\" id=\"1\" c=\"\" />"
            + "<item name=\"goal\" pos=\"4|1\" t=\"2\" r=\"3\" id=\"1\" c=\"\" /></level>"));
        NextLevel();
        Flick("snake_1", 1, 0);
        Flick("snake_1", 0, -1);
        Wait(3);
        // Two flicks, east and then south, still win level 2 with three stars.
        Assert.Equal(3, PlayerSafePrefs.GetInt("stars_2"));
        AssertNoErrors();
    }

    [Fact]
    public void AfterALevelNextTryAgainAndEscapeLeadOn()
    {
        PlayTutorial();
        // Retry on the tutorial's game-over screen replays level index 0, straight into playing.
        Press("GameOverUI/buttons/RetryButton", "TryAgain");
        Wait(1.5f);
        Assert.Equal(GameState.playing, View.GameState);
        Assert.Equal(0, listManager.LevelIndex);
        Flick("snake_1", 1, 0);
        Wait(3);
        NextLevel();
        Assert.Equal("level 2 of 3", Text("tk2dCamera/TopCenterAnchor/LevelNameText"));
        Vector3 start = Find("View/snake_1").transform.position;
        Flick("snake_1", 1, 0);
        // The HUD's TryAgain in the middle of a level resets both the count and the rock's
        // position.
        Press(Hud + "TryAgainButton", "TryAgain");
        Wait(1.5f);
        Assert.Equal(0, View.MoveCount);
        Assert.Equal(start, Find("View/snake_1").transform.position);

        Flick("snake_1", 1, 0);
        Flick("snake_1", 0, 1);
        Wait(3);
        // Escape on the game-over screen leads to the main menu's PlainMenu.
        Do("key Escape");
        Wait(1.5f);
        Assert.Equal("mainMenu", Application.loadedLevelName);
        Assert.True(Find(Center + "PlainMenu").activeInHierarchy);
        AssertNoErrors();
    }

    [Fact]
    public void HintIsReplayedStepByStepChargedOnceAndMoreAreBoughtWithSavings()
    {
        // These are stored before boot: one hint for chapter 1 and 5000 savings, so the tutorial
        // brings the savings to 5300.
        PlayerSafePrefs.SetInt("hints_for_chapter_1", 1);
        PlayerSafePrefs.SetInt(Settings.SavingsKey, 5000);
        PlayTutorial();
        NextLevel();
        Vector3 start = Find("View/snake_1").transform.position;
        Vector3 goal = Find("View/goal_1").transform.position;
        Assert.Equal("you have 1 hint left", OpenHints());
        Press(Center + "HintDialog/SeeHintButton", "SeeHint");
        Wait(2.5f);
        // The hint replays two steps, and each tap moves to the next one.
        Assert.Equal("1 of 2", Text("tk2dCamera/TopCenterAnchor/hintButtons/tapPromptText"));
        Do("mouse down 500 500", "mouse up 500 500");
        Wait(1);
        Assert.Equal("2 of 2", Text("tk2dCamera/TopCenterAnchor/hintButtons/tapPromptText"));
        Do("mouse down 500 500", "mouse up 500 500");
        Wait(1);
        // The Vector2 casts compare x and y only.
        Assert.Equal((Vector2)goal, (Vector2)Find("View/snake_1").transform.position);
        Assert.Equal(GameState.teaching, View.GameState);
        Wait(2.5f);
        // After the replay, the rock returns to its start and play resumes only through the end
        // button.
        Assert.Equal(start, Find("View/snake_1").transform.position);
        Press("tk2dCamera/TopCenterAnchor/hintButtons/endButton", "ExitHintModeHandler");
        Wait(1);
        Assert.Equal(GameState.playing, View.GameState);

        Assert.Equal("you have no more hints\nleft this chapter", OpenHints());
        Press(Center + "HintDialog/noMoreHints/BuyMoreVCButton", "BuyVCHandler");
        Wait(0.5f);
        Press(Center + "vcBuyPopup(Clone)/enoughCoins/buyNowButton", "BuyHandler");
        Wait(0.5f);
        // The purchase costs 5000: 5300 - 5000 = 300.
        Assert.Equal(300, ScoreManager.Savings);
        Assert.Equal("you have 3 hints left", Text(Center + "HintDialog/description"));
        Press(Center + "HintDialog/SeeHintButton", "SeeHint");
        Wait(2.5f);
        Press("tk2dCamera/TopCenterAnchor/hintButtons/endButton", "ExitHintModeHandler");
        Wait(1);
        // Viewing the hint again on this level leaves the count at 3, so it is not charged twice.
        Assert.Equal("you have 3 hints left", OpenHints());

        // How to play: four pages, then OK closes.
        Press(Center + "HintDialog/HowToPlayButton", "HowToPlay");
        // Each page appears as the first child of pages, named PageN(Clone), and OK moves on to
        // the next one.
        for (int page = 1; page <= 4; page++)
        {
            Wait(0.5f);
            Assert.Equal("Page" + page + "(Clone)", Find(Center + "HelpDialog/pages").transform.GetChild(0).name);
            Press(Center + "HelpDialog/OKButton", "OK");
        }
        Assert.False(Find(Center + "HelpDialog").GetComponent<HelpDialogScript>().isShowing);
        AssertNoErrors();
    }

    [Fact]
    public void FoxEntersIdlesWithPraiseSleepsWakesAndClaps()
    {
        PlayTutorial();
        NextLevel();
        Transform fox = Find("tk2dCamera/LowerLeftAnchor/adude").transform;
        Assert.Equal(Vector3.one, fox.localScale);
        Assert.Equal(new Vector3(120, 120, -1), fox.localPosition);
        Assert.Equal("idle", Clip(fox));

        var played = new List<string>();
        // This samples the clip every 0.1 s for 7.5 s; at least one idle variation or praise clip
        // must play.
        for (int i = 0; i < 75; i++)
        {
            Wait(0.1f);
            played.Add(Clip(fox));
        }
        Assert.Contains(played, c => new[] { "handstand_wobble", "wave", "eyebrows", "wink", "thumbsup", "smile" }.Contains(c));

        // After 20 s more without input the fox sleeps and its zzzs are shown.
        Wait(20);
        Assert.Equal("sleep", Clip(fox));
        Assert.True(fox.Find("zzzs").renderer.enabled);
        // A tap anywhere wakes it at once, with no wait.
        Do("mouse down 900 700", "mouse up 900 700");
        Assert.Equal("idle", Clip(fox));
        Assert.False(fox.Find("zzzs").renderer.enabled);

        Flick("snake_1", 1, 0);
        Flick("snake_1", 0, 1);
        // The winning flick makes the fox clap straight away.
        Assert.Equal("clap", Clip(fox));
        AssertNoErrors();
    }

    [Fact]
    public void ChapterPlayTimeIsAddedInWholeMinutesWhenPlayEnds()
    {
        PlayTutorial();
        Wait(45);
        // The focus event in the middle does not stop the time from counting.
        Do("focus");
        Wait(45);
        Do("key Escape");
        Wait(1.5f);
        Assert.Equal("mainMenu", Application.loadedLevelName);
        // About 105 seconds in the play scene, tutorial included.
        Assert.Equal(2, listManager.Chapters[0].PlayTimeInMinutes);
    }

    [Fact]
    public void MovesAreCountedForLifetimeAndLevelBadges()
    {
        // The lifetime count starts at 899, so the tutorial's flick makes 900.
        PlayerSafePrefs.SetInt(Settings.HistoricalMoveCountKey, 899);
        PlayTutorial();
        Assert.Equal("1:1", Settings.MoveCountToUpload);
        NextLevel();
        // Every flick that stops counts: east into the block and west to the board's edge.
        for (int i = 1; i < 50; i++)
        {
            Flick("snake_1", 1, 0);
            Flick("snake_1", -1, 0);
        }
        Flick("snake_1", 1, 0);
        Assert.Null(Find(Center + "badgePopUp(Clone)"));
        // The hundredth move on this level brings the endurance badge, and the lifetime count
        // reaches 1000.
        Flick("snake_1", -1, 0);
        Wait(0.5f);
        Assert.Equal("endurance", Text(Center + "badgePopUp(Clone)/badgeName"));
        Wait(2);
        Do("mouse down 900 700", "mouse up 900 700");
        Wait(0.5f);
        // The last popup in the object list is the newer one, the "1k club" badge for 1000
        // lifetime moves.
        Assert.Equal("1k club", Engine.Objects.Last(o => o.name == "badgePopUp(Clone)").transform.Find("badgeName").GetComponent<tk2dTextMesh>().text);
        // The tutorial pays 300 and each badge pays 500.
        Assert.Equal(300 + 500 + 500, ScoreManager.Savings);

        Wait(2);
        Do("mouse down 900 700", "mouse up 900 700", "key Escape");
        Wait(1.5f);
        // After Escape, the stored lifetime count is 1000.
        Assert.Equal(1000, PlayerSafePrefs.GetInt(Settings.HistoricalMoveCountKey));
        AssertNoErrors();
    }

    [Fact]
    public void NewBestIsUploadedWithItsBadgeThenTheHighScoreIsPostedAndShownOnTheLeaderboard()
    {
        // The chapter's manifest on this device knows 3 moves as level 2's best.
        string manifest = Path.Combine(Application.persistentDataPath, "levels_1.xml");
        // A best of 3 lets a 2-move win beat it, which brings the world record badge.
        PlayTutorial(() => File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("best=\"2\"", "best=\"3\"")));
        NextLevel();
        Flick("snake_1", 1, 0);
        Flick("snake_1", 0, 1);
        Wait(1);
        Assert.Equal("world record!", Text(Center + "badgePopUp(Clone)/badgeName"));
        Wait(2);
        Do("mouse down 900 700", "mouse up 900 700");
        Wait(3);
        Assert.True(Logged("BEAT THE BEST OF 2 for level 2"));
        Assert.True(Logged("upload success"));
        // The upload alone does not post a leaderboard entry.
        Assert.Empty(Leaderboard());

        // The next flick that hits something after the badge posts the gross savings.
        NextLevel();
        Flick("snake_1", 1, 0);
        Wait(1);
        // The one entry is the player's gross savings: 300 from the tutorial, 5000 from the badge
        // and 300 from level 2, which makes 5600.
        Assert.Equal(new[] { (Settings.Username, 300 + 5000 + 300) }, Leaderboard());
        AssertNoErrors();
    }

    /// <summary>
    /// This downloads the leaderboard as XML through a coroutine on the camera, running frames of
    /// 0.05 s until it arrives or 20 have passed. Parse throws if nothing came.
    /// </summary>
    static (string, int)[] Leaderboard()
    {
        string board = null;
        tk2dCamera.inst.StartCoroutine(NetUtil.coDownloadXmlFile(Settings.GetVal<string>("WebAppLocation")
            + "/get_leaderboard?start_date=1&limit=100&format=xml", s => board = s));
        for (int i = 0; i < 20 && board == null; i++)
        {
            Engine.Frame(0.05f);
        }
        return System.Xml.Linq.XDocument.Parse(board).Root.Elements("entry")
            .Select(e => ((string)e.Attribute("name"), (int)e.Attribute("score"))).ToArray();
    }

    static string Clip(Transform fox)
    {
        return fox.GetComponent<tk2dAnimatedSprite>().ClipName;
    }

    // Every text the game-over character says during the next seconds.
    List<string> Speech(float seconds)
    {
        // Texts are kept in the order first seen; empty text, the text already shown at the start,
        // and repeats are skipped.
        var said = new List<string>();
        string before = Text("GameOverUI/Character/speech/text");
        // The text is sampled every 0.25 s, so Speech(5) reads it 20 times.
        for (float t = 0; t < seconds; t += 0.25f)
        {
            Wait(0.25f);
            string text = Find("GameOverUI/Character/speech/text").GetComponent<tk2dTextMesh>().text;
            if (!string.IsNullOrEmpty(text) && text != before && !said.Contains(text))
            {
                said.Add(text);
            }
        }
        return said;
    }

    static string[] StarsShown()
    {
        // Only the first three children of stars are read, in order.
        Transform stars = Find("GameOverUI/frame/stars").transform;
        return Enumerable.Range(0, 3).Select(i => stars.GetChild(i).GetComponent<tk2dSprite>().CurrentSpriteName).ToArray();
    }

    string OpenHints()
    {
        Press(Hud + "HudHelpButton", "HintButtonHandler");
        Wait(0.5f);
        return Text(Center + "HintDialog/description");
    }

    static ViewScript View
    {
        // The View is looked up on every use, so it follows the View of the scene that is
        // currently loaded.
        get { return Find("View").GetComponent<ViewScript>(); }
    }

    // The text of the first live object of that name, wherever it is drawn.
    static string Shown(string name)
    {
        return Engine.Objects.First(o => o.name == name).GetComponent<tk2dTextMesh>().text;
    }

    // From the main menu into chapter 1's first level; afterBoot changes what the game has stored.
    void StartTutorial(Action afterBoot = null)
    {
        Boot();
        // afterBoot runs after Boot and before PlayEasy, so its edits to stored files are in place
        // before the level is entered.
        afterBoot?.Invoke();
        PlayEasy();
    }

    // Plays the tutorial level and waits for the game-over screen.
    void PlayTutorial(Action afterBoot = null)
    {
        StartTutorial(afterBoot);
        // Twelve seconds take the tutorial past its opening talk, and three more reach the
        // game-over screen.
        Wait(12);
        Flick("snake_1", 1, 0);
        Wait(3);
    }

    void NextLevel()
    {
        Press("GameOverUI/buttons/NextButton", "GoToNextLevel");
        // The next level needs 1.5 s before its rocks are placed.
        Wait(1.5f);
    }

    // A drag from the rock as drawn, two cells in the direction (dx, dy).
    void Flick(string rock, int dx, int dy)
    {
        Vector3 p = Find("View/" + rock).transform.position;
        Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", p.x, p.y, p.x + 128 * dx, p.y + 128 * dy));
        // This waits up to 3 s while any rock is moving, so the next flick starts from where the
        // rock stopped.
        for (int i = 0; i < 30 && View.IsAnySnakeMoving; i++)
        {
            Wait(0.1f);
        }
    }
}

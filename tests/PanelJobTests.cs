/*
 * Drives the main menu's panels the way a player would. Each test boots the game, presses buttons
 * by scene path, waits simulated seconds, and then checks the texts, current panel names and saved
 * values the game left behind. PanelJobTests covers the news, review, chapter-done, create and
 * coming-soon panels. PanelEditorJobTests passes "WindowsEditor" as the platform and covers the
 * leaderboard, feedback and credits panels, all reached through the settings menu's debugItems.
 * Both derive from PanelSession, which sends Console output into a StringWriter for the life of
 * each test so assertions can search what was printed, and puts the old writer back on Dispose.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The panels of scene mainMenu (jobs 9-16), through the host's scenes and commands.
public class PanelJobTests : PanelSession
{
    [Fact]
    public void NewsShowsTheServersEntriesAndScrollsWithinThem()
    {
        Boot();
        Press(Center + "PlainMenu/NewsButton", "NewsHandler");
        Wait(1);
        // The same path is used to read the text and to track its transform, so the scroll check
        // moves the very object whose text was asserted.
        string entries = Center + "NewsPanel/ScrollPanel/slidingPanel/entryNameGo";
        string news = Text(entries);
        // The news comes from the server, so only its start, one entry and its end are pinned; the
        // "\n\n" endings show that each entry is followed by a blank line.
        Assert.StartsWith("examplestudio (", news);
        Assert.Contains("Two new easy chapters are out.\n\n", news);
        Assert.EndsWith("Tell us what you think through feedback.\n\n", news);
        // Once the entries have arrived, the loading text must be hidden.
        Assert.False(Find(Center + "NewsPanel/loadingText").renderer.enabled);

        // Flicked up, then down: the text settles back within its limits (the text is shorter than
        // the panel, so 50 around where it starts).
        Transform text = Find(entries).transform;
        // The start is taken after the one-second wait, when the text is already laid out.
        float start = text.position.y;
        // Two vertical drags of 300 pixels at x 512, in opposite directions; each one must leave
        // the text within 50 of its start.
        foreach (string flick in new[] { "drag 512 300 512 600", "drag 512 600 512 300" })
        {
            // The two seconds let the scroll settle before its position is read.
            Do(flick, "wait 2");
            Assert.InRange(text.position.y, start - 50, start + 50);
        }
        AssertNoErrors();
    }

    [Fact]
    public void ReviewTwitterAndFacebookOffersOfALockedChapter()
    {
        Settings.HasTutorialBeenViewed = true; // a player past the tutorial, so the map opens
        Boot();
        Press(Center + "PlainMenu/PlayButton", "PlayHandler");
        Wait(1);
        Press(Center + "DifficultyChoicePanel/mediumButton", "MediumHandler");
        Wait(1.5f);

        // Each tuple holds the offer's button name under savingsNotEnough, its handler, and the
        // label expected on the OK button.
        foreach (var (option, handler, ok) in new[] { ("twitter", "TwitterHandler", "tweet"), ("facebook", "FacebookHandler", "post") })
        {
            OpenOffer(option, handler);
            Assert.Equal(ok, Text(Center + "ReviewPanel/okButton/text"));
            Press(Center + "ReviewPanel/okButton", "OKHandler");
            Wait(0.1f);
            // Posting is expected to fail in this session, so the result message asks the player
            // to try again later.
            Assert.Equal("Unable to post.\nPlease try later.", Text(Center + "ReviewPanel/resultMessage"));
            Press(Center + "ReviewPanel/doneButton", "DoneHandler");
            Wait(0.5f);
            Assert.Equal("ChapterMap", panelScript.CurrentPanelName);
        }
        // Neither sharing offer pays anything, so savings are still 0 after both have been tried.
        Assert.Equal(0, ScoreManager.Savings);

        OpenOffer("review", "ReviewHandler");
        Assert.StartsWith("if you enjoy this game", Text(Center + "ReviewPanel/description"));
        Press(Center + "ReviewPanel/okButton", "OKHandler");
        // The store page is not opened here; it shows only as the line that PanelSession's
        // captured console received.
        Assert.Contains("Application.OpenURL market://details?id=com.examplestudio.rockslide", console.ToString());
        // Focus is given back before Done, as happens when the player returns from the opened
        // page.
        Do("focus");
        Press(Center + "ReviewPanel/doneButton", "DoneHandler");
        Wait(0.5f);
        // Leaving a review earns the "5 stars!" badge, and its popup must be closed before the map
        // is current again.
        Assert.Equal("5 stars!", Text(Center + "badgePopUp(Clone)/badgeName"));
        CloseBadgePopup();
        Assert.Equal("ChapterMap", panelScript.CurrentPanelName);
        // The review pays 5000, so savings go from 0 to 5000.
        Assert.Equal(5000, ScoreManager.Savings);
        Assert.True(PlayerSafePrefs.HasKey(Settings.HasLeftARatingKey));

        AssertNoErrors();
    }

    [Fact]
    public void ChapterDoneCongratulatesAwardsTheChapterBadgeAndGoesToTheMap()
    {
        Boot();
        // The last level of chapter 1 won: GameOverUIScript jumps to the panel through mainMenu.
        listManager.LoadLevelsForCurrentChapter(FileHelper.ReadLocalFile("levels_1.xml"));
        // PanelToJumpTo is set before mainMenu loads, so the menu opens straight at this panel
        // instead of PlainMenu.
        Settings.PanelToJumpTo = "ChapterDonePanel";
        Application.LoadLevel("mainMenu");
        Wait(0.5f);
        Assert.Equal("ChapterDonePanel", panelScript.CurrentPanelName);
        // The congrats text fades in and then out: alpha 0 at 0.5 s, 1 at 1.5 s and 0 again at 5
        // s.
        Assert.Equal(0f, Congrats());
        Wait(1);
        Assert.Equal(1f, Congrats());
        Wait(3.5f);
        Assert.Equal(0f, Congrats());
        Assert.Equal(listManager.Chapters[0].Name, Text(Center + "badgePopUp(Clone)/badgeName"));
        CloseBadgePopup();
        Assert.Equal("ChapterMap", panelScript.CurrentPanelName);
        Assert.True(BadgeManager.GottenYet("chapterCompletion" + listManager.Chapters[0].Id));
        // Only the completion badge is awarded on this path, not the all-3s badge.
        Assert.False(BadgeManager.GottenYet("chapterAll3s"));
        AssertNoErrors();
    }

    [Fact]
    public void CreateMakesANewLevelInTheDesignerAndPlaysTheLevelsAuthoredHere()
    {
        Boot();
        ShowCreateMenu();
        Press(Center + "CreateMenu/MakeNewButton", "MakeNewHandler");
        // MakeNew loads the play scene in design mode with a starting rock, snake_1, that can be
        // dragged.
        Wait(3);
        Assert.Equal("play", Application.loadedLevelName);
        Assert.True(Settings.IsDesignMode);
        Assert.NotNull(Find("View/snake_1"));
        Vector3 rock = Find("View/snake_1").transform.position;
        Do($"drag {rock.x} {rock.y} {rock.x} {rock.y + 60}", "wait 0.5"); // the rock one cell up, above its goal

        string menu = "tk2dCamera/LowerCenterAnchor/HudMenuButton";
        // This opens the HUD menu, saves under a typed name, reopens the menu and returns to the
        // main menu.
        Do("press " + menu + " MenuButtonHandler", "press DesignerMenu/SaveButton Save", "wait 0.5", "type My Rock!", "wait 0.1",
            "press FileSaveDialog/SaveButton Save", "press " + menu + " MenuButtonHandler", "press DesignerMenu/GotoMainMenuButton GotoMainMenu", "wait 2");
        ShowCreateMenu();
        Press(Center + "CreateMenu/PlayLocalButton", "PlayLocalHandler");
        Wait(2);
        Assert.Equal("levelChoice", Application.loadedLevelName);
        string row = "tk2dCamera/CenterAnchor/Container/ListBox/slidingPanel/New Game Object/MyRock/Label";
        // The name typed as "My Rock!" is listed and loaded as "MyRock", without its space and
        // "!".
        Assert.Equal("1  - (MyRock)", Text(row));
        Vector3 at = Find(row).transform.position;
        // A separate mouse down and up at the row's own position tap the row instead of dragging
        // the list.
        Do(string.Format("mouse down {0} {1}", at.x, at.y), string.Format("mouse up {0} {1}", at.x, at.y), "wait 3");
        Assert.Equal("play", Application.loadedLevelName);
        Assert.Equal("MyRock", listManager.CurrentLevel.Filename);
        // The rock still sitting above its goal shows that the saved file kept the designer's
        // edit.
        Assert.True(Find("View/snake_1").transform.position.y > Find("View/goal_1").transform.position.y, "the rock moved in the designer");
        AssertNoErrors();
    }

    [Fact]
    public void ComingSoonPlaysTheDemo()
    {
        Boot();
        // The coins button opens the coming-soon panel, whose demo changes its text at about 2.5
        // s, then 4.5 s, and reaches the last sprite at 6.5 s.
        Press(Center + "PlainMenu/CoinsButton", "CoinsHandler");
        string demo = Center + "ComingSoonPanel/1/background/";
        Wait(2.5f);
        Assert.Equal("swipe the rock", Text(demo + "text"));
        Wait(2);
        Assert.Equal("to the goal", Text(demo + "text"));
        Wait(2);
        Assert.Equal("supine_smile", Find(demo + "part2/dude").GetComponent<tk2dSprite>().CurrentSpriteName);
        AssertNoErrors();
    }

    /// <summary>
    /// This returns the alpha of the congrats text: 0 when hidden, 1 when fully shown.
    /// </summary>
    static float Congrats()
    {
        return Find(Center + "ChapterDonePanel/congratsText").GetComponent<tk2dTextMesh>().color.a;
    }

    /// <summary>
    /// This presses a chapter box on the map, whose info panel shows the offers under
    /// locked/savingsNotEnough, and then presses the named offer. All three offers must open the
    /// same ReviewPanel.
    /// </summary>
    void OpenOffer(string option, string handler)
    {
        Press(Center + "ChapterMap/map/map_box(Clone)#1");
        Wait(0.5f);
        Press(Center + "ChapterMap/infoPanel/locked/savingsNotEnough/" + option, handler);
        Wait(0.5f);
        Assert.Equal("ReviewPanel", panelScript.CurrentPanelName);
    }

    /// <summary>
    /// This waits 2.1 s before tapping near the screen's corner, then gives the popup 0.5 s to
    /// close.
    /// </summary>
    void CloseBadgePopup()
    {
        Do("wait 2.1", "mouse down 5 5", "mouse up 5 5", "wait 0.5");
    }

    void ShowCreateMenu()
    {
        Press(Center + "PlainMenu/CreateButton", "CreateHandler");
        Wait(0.5f);
    }
}

// The editor-only panels (thanks, feedback) and the leaderboard fed with the editor's +1000 item.
public class PanelEditorJobTests : PanelSession
{
    /// <summary>
    /// The platform name is handed to the session; every test here reaches its panel through the
    /// SettingsMenu/debugItems buttons.
    /// </summary>
    public PanelEditorJobTests() : base("WindowsEditor")
    {
    }

    [Fact]
    public void LeaderboardShowsEachRangeFromTheServerAndTheCleanedName()
    {
        Boot();
        ShowLeaderboard();
        string board = Center + "LeaderboardPanel/";
        Press(board + "setNameButton", "SetNameHandler");
        // The text typed is " Rock Star! of Slide", with a leading space.
        Do("type  Rock Star! of Slide", "wait 0.1");
        Press(board + "setNamePanel/okButton", "UpdateNameHandler");
        // It is shown as "rockstarofs": lower-cased, with spaces and "!" dropped and cut to 11
        // characters, and quoted on the button.
        Assert.Equal("\"rockstarofs\"", Text(board + "setNameButton/text"));

        Press("tk2dCamera/UpperLeftAnchor/HomeButton", "HomeHandler");
        Wait(0.5f);
        // OpenSettingsItem already presses the +1000 item once; the next line presses it a second
        // time, so the score becomes 2000.
        OpenSettingsItem("Add1000PointsButton", "Add1000PointsHandler");
        Press(Center + "SettingsMenu/debugItems/Add1000PointsButton", "Add1000PointsHandler");
        Press("tk2dCamera/UpperLeftAnchor/HomeButton", "HomeHandler");
        Wait(1.5f);
        ShowLeaderboard();
        // Pressing the range button cycles all-time, then daily, then weekly, then all-time again;
        // with one player the rows are the same in every range.
        foreach (var (range, next) in new[] { ("all-time", "daily"), ("daily", "weekly"), ("weekly", "all-time") })
        {
            // The rows are read in order: the header with the player's score, the rank with the
            // name, and the score.
            Assert.Equal(new[] { "best of the best - " + range + "\nYour score: 2000\n", "1. rockstarofs", "2000" }, Rows());
            Assert.Equal(next, Text(board + "rangeButton/text"));
            Press(board + "rangeButton", "RangeButtonHandler");
            Wait(0.5f);
        }
        AssertNoErrors();
    }

    [Fact]
    public void FeedbackIsSentToTheServerButEmptyFeedbackSendsNothing()
    {
        Boot();
        OpenSettingsItem("FeedbackButton", "FeedbackHandler");
        // Sending with nothing typed shows the thank-you but stays on FeedbackMenu, and the server
        // prints no feedback line.
        Press(Center + "FeedbackMenu/SendButton", "SendFeedbackHandler");
        Wait(3.5f);
        Assert.True(Find(Center + "FeedbackMenu/thankyouText").renderer.enabled);
        Assert.Equal("FeedbackMenu", panelScript.CurrentPanelName);
        Assert.DoesNotContain("feedback (", console.ToString());

        // Escape returns to the settings menu, so the feedback button is pressed there directly.
        Do("key Escape", "wait 0.5");
        Press(Center + "SettingsMenu/debugItems/FeedbackButton", "FeedbackHandler");
        Do("wait 0.5", "type Love the fox!", "wait 0.1");
        Press(Center + "FeedbackMenu/SendButton", "SendFeedbackHandler");
        Wait(3.5f);
        // The server prints the sent text after a "feedback (): " prefix, and the menu goes back
        // to PlainMenu.
        Assert.Contains("feedback (): Love the fox!", console.ToString());
        Assert.Equal("PlainMenu", panelScript.CurrentPanelName);
        AssertNoErrors();
    }

    [Fact]
    public void CreditsScrollUpAndBack()
    {
        Boot();
        OpenSettingsItem("ThanksButton", "ThanksHandler");
        string panel = Center + "ThanksPanel/panel";
        Assert.StartsWith("thanks to\nsam,", Text(panel + "/thanksText"));
        // This samples the panel's local y every 0.1 s, 150 times, which is 15 s in all.
        float[] ys = Enumerable.Range(0, 150).Select(i => { Wait(0.1f); return Find(panel).transform.localPosition.y; }).ToArray();
        // The index of the highest sample splits the run into the climb and the return.
        int top = Array.IndexOf(ys, ys.Max());
        // The whole text goes by: up until its first line is past the top of the screen, then back below its start.
        Assert.True(ys[top] > Screen.height / 2 && ys.Skip(top).Min() < 0, "up its whole length, then back down");
        AssertNoErrors();
    }

    void ShowLeaderboard()
    {
        Press(Center + "PlainMenu/BadgesButton", "BadgesHandler");
        Wait(0.5f);
        Press(Center + "BadgesPanel/LeaderboardButton", "GotoLeaderboardHandler");
        Wait(1);
    }

    /// <summary>
    /// This returns the text of every tk2dTextMesh under the list's sliding panel, in hierarchy
    /// order.
    /// </summary>
    static string[] Rows()
    {
        return Find(Center + "LeaderboardPanel/ListBox/slidingPanel").GetComponentsInChildren<tk2dTextMesh>().Select(t => t.text).ToArray();
    }

    void OpenSettingsItem(string button, string handler)
    {
        Press(Center + "PlainMenu/SettingsButton", "SettingsHandler");
        Wait(0.5f);
        Press(Center + "SettingsMenu/debugItems/" + button, handler);
        Wait(0.5f);
    }
}

// Game statics that outlive a test and that these tests start from: the splash (so Boot runs the
// startup chain), the panel to jump to, design mode, authored levels, the badge popup, the chapter.
// Also keeps what the game and the server print (Application.OpenURL, the server's feedback line).
public abstract class PanelSession : GameSession
{
    /// <summary>
    /// Every panel path starts with this prefix, the camera's centre anchor.
    /// </summary>
    protected const string Center = "tk2dCamera/CenterAnchor/";
    /// <summary>
    /// This collects everything written through Console while the test runs; the tests search it
    /// with ToString.
    /// </summary>
    protected readonly StringWriter console = new StringWriter();
    /// <summary>
    /// The old writer is taken when the field is initialised, before the constructor redirects
    /// output, so Dispose can restore it.
    /// </summary>
    readonly TextWriter oldConsole = Console.Out;

    protected PanelSession(string platform = null) : base(platform: platform)
    {
        Console.SetOut(console);
    }

    public override void Dispose()
    {
        // The real console is restored before the base teardown runs.
        Console.SetOut(oldConsole);
        base.Dispose();
    }
}

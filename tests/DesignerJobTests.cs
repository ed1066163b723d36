/*
 * Plays whole game sessions, inherited from GameSession, through the level designer, its keyboard
 * shortcuts, badge popups, error reporting and the two platform score services. Assertions read
 * scene objects, saved files, prefs and captured console text. Input goes through the helpers at
 * the bottom: Pixel turns a board cell into screen pixels for Tap and the flick drag, while Menu
 * and OpenDesigner chain the presses that reach a dialog. Printed swaps the console writer so its
 * output can be searched with Lines. ResetStatics runs before and after every test, so the order
 * in which xUnit runs them does not matter.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 29-31, 33 and 34: the designer, editor shortcuts, badge popups, error reports, Kongregate and GameCircle.
// Settings (the splash shown, design mode, dirty) and the Kongregate proxy's flag are statics: set up
// anew around each test (GameSession resets the rest) so that each boot is a first launch.
public class DesignerJobTests : GameSession
{
    /// <summary>
    /// Scene paths of the bottom HUD anchor and the centre anchor, prefixed to object names so Find
    /// and Press can address the objects under them.
    /// </summary>
    const string Hud = "tk2dCamera/LowerCenterAnchor/";
    const string Center = "tk2dCamera/CenterAnchor/";

    public DesignerJobTests()
    {
        ResetStatics();
    }

    public override void Dispose()
    {
        ResetStatics();
        base.Dispose();
    }

    static void ResetStatics()
    {
        // Clearing these private static flags by reflection makes the next Boot run the
        // first-launch setup again, proxy singleton included; without it a later test would
        // inherit the previous test's settings.
        typeof(Settings).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(kongregateProxy).GetField("singletonCreated", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // Clearing the page address and device model sends boot back to the plain platform path,
        // because two tests set them to route boot through a score service.
        Environment.SetEnvironmentVariable("UNITY_ABSOLUTE_URL", null);
        Environment.SetEnvironmentVariable("UNITY_DEVICE_MODEL", null);
    }

    [Fact]
    public void DesignerAddsPiecesRotatesAndDeletesThemAndPlayTests()
    {
        OpenDesigner();
        // The whole 13 x 15 board is on the screen, centred.
        Assert.Equal(new Vector3(Screen.width, Screen.height, 0), Pixel(0, 0) + Pixel(12, 14));
        // Row 1 is the two-block rock; ticking the dud and horizontal boxes first makes the second
        // rock a dud limited to horizontal moves, named dud_1.
        AddItem(1);
        AddItem(1, "isDudCheckBox", "horizCheckBox");
        AddItem(8);
        AddItem(9);
        GridManager gm = GridManager.Instance;
        // Each entity must also have a view object named after it under View, so these checks
        // cover both the grid model and what is drawn.
        Assert.Equal(2, gm.entities.Values.Count(e => e.CellType == CellType.snake && Find("View/" + e.Name) != null));
        Assert.Equal(SnakeEntity.DirectionConstraint.horizontal, ((SnakeEntity)gm.entities["dud_1"]).directionConstraint);
        Assert.Single(gm.entities.Values, e => e.CellType == CellType.rotator && Find("View/" + e.Name) != null);
        Assert.Single(gm.entities.Values, e => e.CellType == CellType.bounce && Find("View/" + e.Name) != null);

        Tap(1, 0);
        // The context menu acts on the piece just tapped; half a second later the turn has
        // finished, leaving snake_2 at 90 degrees.
        Press(Center + "ContextMenu/RotateButton", "RotateItem");
        Wait(0.5f);
        Assert.Equal(90f, Find("View/snake_2").transform.localEulerAngles.z, 1);
        int wriggled = 0;
        // Wriggle on the turned piece must still finish and call its callback exactly once.
        Find("View/snake_2").GetComponent<Snake>().Wriggle(() => wriggled++);
        Wait(0.5f);
        Assert.Equal(1, wriggled);
        Tap(3, 0);
        Press(Center + "ContextMenu/DeleteButton", "DeleteItem");
        Wait(0.2f);
        // Delete removes the entity from the grid's dictionary and destroys its view object.
        Assert.False(gm.entities.ContainsKey("dud_1"));
        Assert.Null(Find("View/dud_1"));
        // A bounce has nothing to turn: Rotate leaves it and closes the menu.
        Entity bounce = gm.entities.Values.Single(e => e.CellType == CellType.bounce);
        // The bounce is tapped at its anchor cell, read from the model, rather than at a fixed
        // cell.
        Tap(bounce.AbsoluteAnchorPosition.x, bounce.AbsoluteAnchorPosition.y);
        Press(Center + "ContextMenu/RotateButton", "RotateItem");
        Wait(0.5f);
        Assert.False(Find(Center + "ContextMenu").GetComponent<ContextMenuScript>().isShowing);

        // Play-test: the rock flicked up slides to the top, and is back in place after.
        Press(Hud + "HudPlayPauseButton", "PlayPauseButtonHandler");
        Vector3 rock = Pixel(0, 0);
        // A 150-pixel upward drag from the rock's cell is a flick: the rock slides until the
        // board's top row, 14, stops it.
        Do($"drag {rock.x} {rock.y} {rock.x} {rock.y + 150}", "wait 1");
        Assert.Equal(new Pair(0, 14), gm.entities["snake_1"].AbsoluteAnchorPosition);
        // Pausing the play-test restores the board as designed and returns the view to designing.
        Press(Hud + "HudPlayPauseButton", "PlayPauseButtonHandler");
        Assert.Equal(new Pair(0, 0), gm.entities["snake_1"].AbsoluteAnchorPosition);
        Assert.Equal(GameState.designing, Find("View").GetComponent<ViewScript>().GameState);
        AssertNoErrors();
    }

    [Fact]
    public void DesignerSavesUnderACheckedNameSubmitsAndDeletesTheLevel()
    {
        OpenDesigner();
        AddItem(1);
        // Unsaved work is not submitted.
        Menu("SubmitButton", "Submit");
        Press(Center + "SubmitDialog/SubmitButton", "Submit");
        Assert.Equal("Please save your level before submitting.", Text(Center + "SubmitDialog/ErrorMessageText"));
        // A press and release far from the dialog, at pixel (20, 700), closes it; Click uses the
        // same press.
        Do("mouse down 20 700", "mouse up 20 700", "wait 0.2");

        // The start level's name is not offered; an empty name is refused, a typed one cleaned.
        Menu("SaveButton", "Save");
        // Saving while the name box is still empty shows the error text.
        Press(Center + "FileSaveDialog/SaveButton", "Save");
        Assert.True(Find(Center + "FileSaveDialog/ErrorMessageText").renderer.enabled);
        string file = Path.Combine(Application.persistentDataPath, "levelsLocal", "mylevel.xml");
        // The typed 'my level!' is stored as mylevel, with the space and the exclamation mark
        // dropped, and the file lands in levelsLocal under that name.
        Do("type my level!", "wait 0.1");
        Press(Center + "FileSaveDialog/SaveButton", "Save");
        Assert.True(File.Exists(file));
        Assert.Equal("mylevel", Text("tk2dCamera/TopCenterAnchor/LevelNameText"));

        // Submitted under its name, the level keeps the level_id the server gave it.
        Menu("SubmitButton", "Submit");
        Press(Center + "SubmitDialog/SubmitButton", "Submit");
        Wait(0.1f);
        Assert.Equal("Success", Text(Center + "SubmitDialog/ErrorMessageText"));
        // The test server answers the first submit with id 1000, and both the id and the original
        // name are written back into the saved file.
        Assert.Contains("level_id=\"1000\"", File.ReadAllText(file));
        Assert.Contains("original_name=\"mylevel\"", File.ReadAllText(file));

        // A name typed in the submit box is cleaned, and the level is saved and sent under it.
        Wait(2);
        Menu("SubmitButton", "Submit");
        Do("type my copy!", "wait 0.1");
        Press(Center + "SubmitDialog/SubmitButton", "Submit");
        Wait(0.1f);
        string copy = Path.Combine(Application.persistentDataPath, "levelsLocal", "mycopy.xml");
        // A second submit under a new name gets the next id, 1001, while original_name still
        // records the level the copy came from.
        Assert.Contains("level_id=\"1001\"", File.ReadAllText(copy));
        Assert.Contains("original_name=\"mylevel\"", File.ReadAllText(copy));

        Wait(2);
        // Deleting the level removes the current file, mycopy.xml, and returns to the main menu
        // after the transition.
        Menu("DeleteLevelButton", "DeleteLevel");
        Wait(1.5f);
        Assert.False(File.Exists(copy));
        Assert.Equal("mainMenu", Application.loadedLevelName);
        AssertNoErrors();
    }

    [Fact]
    public void EditorShortcutsSaveAndLoadByNameAndShowDebugIndicators()
    {
        // Shortcuts are active only on the editor platform, so this variable is set before boot.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "WindowsEditor");
        OpenDesigner();
        string file = Path.Combine(Application.persistentDataPath, "levelsLocal", "keyed.xml");
        // Letters typed while the box is open are no shortcuts.
        Do("key S", "key L", "key D", "type keyed", "wait 0.1", "gui save", "wait 0.1");
        Assert.Single(ItemNames(file), "snake");

        AddItem(1);
        // Ctrl+S saves straight over keyed.xml, the name last used, so the rock added since makes
        // two snake items.
        Do("key LeftControl+S", "wait 0.1");
        Assert.Equal(2, ItemNames(file).Count(n => n == "snake"));

        AddItem(9);
        // Ctrl+L reloads keyed.xml, dropping the bounce added since the last save; plain L
        // followed by the load dialog must do the same.
        Do("key LeftControl+L", "wait 0.1");
        Wait(1);
        Assert.DoesNotContain(GridManager.Instance.entities.Values, e => e.CellType == CellType.bounce);
        AddItem(9);
        Do("key L", "gui load", "wait 1");
        Assert.DoesNotContain(GridManager.Instance.entities.Values, e => e.CellType == CellType.bounce);
        Assert.Equal(2, GridManager.Instance.entities.Values.Count(e => e.CellType == CellType.snake));

        // P toggles a debug object named pix on, then off again.
        Do("key P", "wait 0.1");
        Assert.Contains(Engine.Objects, o => o.name == "pix");
        Do("key P", "wait 0.1");
        Assert.DoesNotContain(Engine.Objects, o => o.name == "pix");

        // D leaves design mode and hands input to the play input manager.
        Do("key D");
        Assert.False(Settings.IsDesignMode);
        Assert.True(Find("View").GetComponent<InputManagerPlay>().enabled);
        AssertNoErrors();
    }

    [Fact]
    public void BadgePopupsShowOneAtATimeAddTheirBonusDoubledByAReviewAndConfirmTheTweet()
    {
        // With 9999 moves already counted, solving the tutorial earns both move badges, '1k club'
        // and then '10k club', in one run.
        PlayerSafePrefs.SetInt(Settings.HistoricalMoveCountKey, 9999);
        Boot();
        int savings = ScoreManager.Savings;
        SolveTutorial();
        Assert.Single(Popups());
        Assert.Equal("1k club", Text(Popup + "badgeName"));
        // Each badge adds its bonus as soon as it appears: 500 here, which the review doubles to
        // 1000 in all.
        Assert.Equal(savings + 500, ScoreManager.Savings);
        Press(Popup + "review/review", "ReviewHandler");
        Click();
        Assert.Equal("Thank you!", Text(Popup + "review/text"));
        Assert.Equal(savings + 1000, ScoreManager.Savings);

        Wait(2);
        // Clicking away closes the first popup, and only then does the second appear, adding 1000
        // more for savings + 2000.
        Click();
        Wait(0.6f);
        Assert.Single(Popups());
        Assert.Equal("10k club", Text(Popup + "badgeName"));
        Assert.Equal(savings + 2000, ScoreManager.Savings);
        Press(Popup + "social/twitter", "TwitterHandler");
        Assert.StartsWith("Post this message to twitter?", Text(Center + "ConfirmationDialog/message"));
        // Yes in the confirmation dialog goes on to the login dialog call.
        Press(Center + "ConfirmationDialog/yesButton", "YesHandler");
        Assert.True(Logged("TwitterAndroid.showLoginDialog"));
        Wait(2);
        Click();
        Wait(0.6f);
        Assert.Empty(Popups());
        AssertNoErrors();
    }

    [Fact]
    public void ErrorsAreReportedToTheServerOnceEachOnceTheHandlerIsInstalled()
    {
        // The unique message keeps any other output from matching these lines.
        string fault = "a script fault " + Guid.NewGuid();
        string printed = Printed(() =>
        {
            Debug.LogError("before " + fault);
            Boot();
            Debug.LogError(fault);
            Debug.LogError(fault);
            Wait(0.1f);
        });
        // The same error logged twice is reported only once, and an error logged before Boot
        // installs the handler is never reported.
        Assert.Single(Lines(printed, "feedback (error report): " + fault));
        Assert.Empty(Lines(printed, "feedback (error report): before"));
    }

    [Fact]
    public void OnAKongregatePageTheProxyInitsTheApiAndSubmitsScores()
    {
        // With the page address variable set, boot creates the proxy; it evaluates its support
        // script, submits the tutorial's score of 300, and never calls the device leaderboard
        // service.
        Environment.SetEnvironmentVariable("UNITY_ABSOLUTE_URL", "http://www.kongregate.com/games/example/game");
        string printed = Printed(() =>
        {
            Boot();
            SolveTutorial();
            Wait(7);
        });
        Assert.Contains("Application.ExternalEval if(typeof(kongregateUnitySupport)", printed);
        Assert.Contains("Application.ExternalCall kongregate.stats.submit(Score, 300)", printed);
        Assert.False(Logged("GameCircle"));
    }

    [Fact]
    public void OnAKindleGameCircleGetsTheHighScoreAndShowsTheLeaderboard()
    {
        Environment.SetEnvironmentVariable("UNITY_DEVICE_MODEL", "Kindle Fire");
        // The saved gross savings of 1500 is the score submitted at boot.
        PlayerSafePrefs.SetInt(Settings.GrossSavingsKey, 1500);
        Boot();
        Assert.True(Logged("GameCircle.init"));
        Assert.True(Logged("GameCircle.submitScore(Overall, 1500)"));
        Assert.Null(Find("KongregateProxy"));
        Press(Center + "PlainMenu/BadgesButton", "BadgesHandler");
        Wait(1);
        // On this device the leaderboard button opens the service's overlay instead of switching
        // panels, so BadgesPanel stays current.
        Press(Center + "BadgesPanel/LeaderboardButton", "GotoLeaderboardHandler");
        Wait(1);
        Assert.True(Logged("GameCircle.showLeaderboardsOverlay"));
        Assert.Equal("BadgesPanel", panelScript.CurrentPanelName);
        AssertNoErrors();
    }

    const string Popup = Center + "badgePopUp(Clone)/";

    static GameObject[] Popups()
    {
        // Only popups placed under a parent are counted.
        return Engine.Objects.Where(o => o.GetComponent<badgePopupScript>() != null && o.transform.parent != null).ToArray();
    }

    void Click()
    {
        // A press and release at pixel (20, 700) acts as a tap outside the popups and dialogs.
        Do("mouse down 20 700", "mouse up 20 700", "wait 0.1");
    }

    static string Printed(Action steps)
    {
        // The old writer is restored in finally even when the steps throw; the Synchronized
        // wrapper serializes writes made from any thread.
        TextWriter console = Console.Out;
        StringWriter printed = new StringWriter();
        Console.SetOut(TextWriter.Synchronized(printed));
        try
        {
            steps();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }

    static string[] Lines(string text, string start)
    {
        // Splits on '\n' only; a trailing '\r' does not matter, since lines are matched by how
        // they start.
        return text.Split('\n').Where(line => line.StartsWith(start)).ToArray();
    }

    static string[] ItemNames(string file)
    {
        // Reads only the direct item children of the root; an item without a name attribute yields
        // null.
        return System.Xml.Linq.XDocument.Load(file).Root.Elements("item").Select(e => (string)e.Attribute("name")).ToArray();
    }

    void Menu(string button, string message)
    {
        // Every designer menu command takes two presses: the HUD menu button, then the named
        // button in DesignerMenu.
        Press(Hud + "HudMenuButton", "MenuButtonHandler");
        Press(Center + "DesignerMenu/" + button, message);
    }

    void OpenDesigner()
    {
        // Boot, then Create and Make New, with waits for each panel and scene transition; the
        // designer opens on its start level.
        Boot();
        Press(Center + "PlainMenu/CreateButton", "CreateHandler");
        Wait(0.5f);
        Press(Center + "CreateMenu/MakeNewButton", "MakeNewHandler");
        Wait(2);
    }

    static Vector3 Pixel(int x, int y)
    {
        // Cell (x, y) maps to LevelOffset plus x and y cells at the global scale: e.g. scale 2,
        // cell size 32 and cell (3, 1) give the offset plus (192, 64).
        float scale = ScreenHelper.GlobalScaleFactor;
        return ScreenHelper.LevelOffset + new Vector3(x * scale * ScreenHelper.CellSize.x, y * scale * ScreenHelper.CellSize.y, 0);
    }

    void Tap(int x, int y)
    {
        Vector3 p = Pixel(x, y);
        // A press and release at the cell's pixel, then 0.2 s for the tap to be handled.
        Do($"mouse down {p.x} {p.y}", $"mouse up {p.x} {p.y}", "wait 0.2");
    }

    /// <summary>Opens the add menu, ticks the boxes and picks row n (0-7 rocks of 1-8 blocks, 8 rotator, 9 bounce).</summary>
    void AddItem(int row, params string[] boxes)
    {
        Press(Hud + "HudAddButton", "AddItemHandler");
        Wait(0.2f);
        foreach (string box in boxes)
        {
            Press(Center + "ItemAddDialog/" + box);
        }
        if (row > 3)
        {
            // Rows 4 and up lie outside the visible part of the list, so this drag scrolls them
            // into reach.
            Do("drag 512 200 512 600", "wait 0.5");
        }
        // The row's position is read after any scroll, so the click lands on the child at index
        // row of the sliding panel.
        Vector3 p = Find(Center + "ItemAddDialog/ListBox/slidingPanel").transform.GetChild(row).position;
        Do($"mouse down {p.x} {p.y}", $"mouse up {p.x} {p.y}", "wait 0.2");
    }
}

/*
 * Drives the game end to end through GameSession and the host's commands to check three things a
 * player sees: the French tutorial label under a French UI culture, Escape reaching the main menu
 * after a badge popup closed, and a used hint counted in the chapter statistics. Each test clears
 * the private initialized flags of Settings and Loc and Loc's translations both before and after
 * it runs.
 */
using System.Globalization;
using System.Reflection;
using UnityEngine;
using Xunit;

// Issue 5: the three mended slips, each seen where the player meets it.
// Settings and Loc's table are statics: set up anew around each test (GameSession resets the rest)
// so that each boot is a first launch.
public class SlipTests : GameSession
{
    const string Center = "tk2dCamera/CenterAnchor/";

    public SlipTests()
    {
        ResetStatics();
    }

    public override void Dispose()
    {
        ResetStatics();
        base.Dispose();
    }

    [Fact]
    public void TextsShowTheTranslationForThePlayersLanguage()
    {
        CultureInfo culture = CultureInfo.CurrentUICulture;
        // Set before Boot so the whole session runs under it; the finally restores it even when
        // the assertion fails, since CurrentUICulture outlives the test.
        CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
        try
        {
            Boot();
            PlayEasy();
            Wait(10);
            // loc_db: "$tutorial.goal|goal!" with "-fr: but !".
            Assert.Equal("but !", Text("View/ArrowLabel(Clone)/text"));
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void EscapeLeadsBackToTheMenuAfterABadgePopupClosed()
    {
        // Seeded before boot; solving the tutorial then leaves a badge popup showing, as the next
        // assertion checks.
        PlayerSafePrefs.SetInt(Settings.HistoricalMoveCountKey, 999);
        Boot();
        SolveTutorial();
        Assert.True(badgePopupScript.isShowing);
        // The first Escape only closes the popup, so the level stays "play".
        Do("key Escape", "wait 1");
        Assert.Equal("play", Application.loadedLevelName);

        Do("wait 1", "mouse down 20 700", "mouse up 20 700", "wait 3", "key Escape", "wait 1.5");
        Assert.Equal("mainMenu", Application.loadedLevelName);
        Assert.Equal("PlainMenu", panelScript.CurrentPanelName);
    }

    [Fact]
    public void AChargedHintShowsAsUsedInTheChapterStatistics()
    {
        // With the tutorial marked viewed, PlayEasy opens the chapter map rather than chapter 1's
        // first level.
        Settings.HasTutorialBeenViewed = true;
        Boot();
        PlayEasy();
        Wait(2);
        Press(Center + "ChapterMap/map/map_box(Clone)#1");
        Press(Center + "ChapterMap/infoPanel/unlocked/playButton", "PlayChapterHandler");
        Wait(4);
        Press("tk2dCamera/LowerCenterAnchor/HudHelpButton", "HintButtonHandler");
        Wait(0.3f);
        Press(Center + "HintDialog/SeeHintButton", "SeeHint");
        Do("wait 1", "key Escape", "wait 1.5");

        PlayEasy();
        Wait(2);
        Press(Center + "ChapterMap/map/map_box(Clone)#1");
        Wait(0.5f);
        // level progress, stars, hints used/left (of 3 free), play time
        Assert.Equal("0/3\n0/9\n1/2\n00:00", Text(Center + "ChapterMap/infoPanel/unlocked/statsRight"));
    }

    static void ResetStatics()
    {
        // Both fields are non-public statics, so reflection is the only way to set them back to
        // false here.
        typeof(Settings).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        typeof(Loc).GetField("initialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Loc.translations.Clear();
    }
}

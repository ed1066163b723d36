/*
 * Plays the main menu's panels end to end on booted GameSession runs. State is seeded with Saved
 * before Boot, and checks read panel names, text meshes, sprites, prefs, files under
 * persistentDataPath and the test server's leaderboard. Helpers chain the presses that reach a
 * panel (ChooseEasy, OpenChapter, PlayTutorial) and read map nodes, stars and texts back from the
 * scene. Tests that stop the server cover the offline paths. Dispose trims the tips each boot
 * adds, so Settings.messages is left as the test found it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

// The jobs of scene mainMenu (JOBS.md 1-8), played through the host's scenes as a player would.
public class MenuJobTests : GameSession
{
    /// <summary>
    /// Scene paths of the centre anchor and the panels under it, keeping the Find and Press calls
    /// short.
    /// </summary>
    const string Center = "tk2dCamera/CenterAnchor/";
    const string Menu = Center + "PlainMenu/";
    const string Difficulty = Center + "DifficultyChoicePanel/";
    const string Map = Center + "ChapterMap/";
    const string Info = Map + "infoPanel/";
    const string SettingsPanel = Center + "SettingsMenu/";
    /// <summary>
    /// The message count before the test, which Dispose uses to drop everything boot put in front.
    /// </summary>
    readonly int messageCount;

    public MenuJobTests()
    {
        messageCount = Settings.messages.Count;
    }

    public override void Dispose()
    {
        // Each boot puts the manifest's tips in front of the messages.
        Settings.messages.RemoveRange(0, Settings.messages.Count - messageCount);
        base.Dispose();
    }

    /// <summary>
    /// The current panel's name as the panel script reports it, compared by most assertions.
    /// </summary>
    static string Panel { get { return panelScript.CurrentPanelName; } }

    static string DataFile(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }

    // Progress as the game saves it, for tests about what comes after it.
    static void Saved(params object[] keysAndValues)
    {
        // Arguments come in key/value pairs: a string value goes to SetString, and any other value
        // must unbox as int or the cast throws; an odd count throws on the missing last value.
        for (int i = 0; i < keysAndValues.Length; i += 2)
        {
            if (keysAndValues[i + 1] is string text)
            {
                PlayerPrefs.SetString((string)keysAndValues[i], text);
            }
            else
            {
                PlayerPrefs.SetInt((string)keysAndValues[i], (int)keysAndValues[i + 1]);
            }
        }
    }

    // Chapter 1 played through, as the game saves it.
    static void SavedChapterOnePlayed(int savings)
    {
        // Level 1 gets 3 stars, level 2 gets 3 and level 3 gets 2, out of 9; the savings go under
        // the earnings key.
        Saved("HasTutorialBeenViewed", 42, "LastChosenDifficultyKey", 0, "level_ids_1", "1|2|3", "stars_1", 3, "stars_2", 3,
            "stars_3", 2, "chapterStarted_1", 42, "earnings", savings);
    }

    void WaitUntil(Func<bool> done, float seconds)
    {
        // Polls in 0.1 s steps until done or the time runs out, then asserts, so a slow condition
        // fails the test rather than hanging it.
        for (float t = 0; t < seconds && !done(); t += 0.1f)
        {
            Wait(0.1f);
        }
        Assert.True(done());
    }

    // Main menu -> difficulty -> easy.
    void ChooseEasy()
    {
        PlayEasy();
        Wait(1.5f);
    }

    // The known session: the tutorial (chapter 1's first level) solved in one flick.
    void PlayTutorial()
    {
        SolveTutorial();
        Wait(7);
        // The game-over menu button becomes active once the level has ended within the 7 s.
        Assert.True(Find("GameOverUI/buttons/MenuButton").activeInHierarchy);
    }

    void OpenChapter(int node)
    {
        // The node is addressed with the '#' index suffix; the info panel needs 0.5 s to appear.
        Press(Map + "map/map_box(Clone)#" + node);
        Wait(0.5f);
    }

    // The chapter map's nodes, the last one the "coming soon" node.
    static Transform[] MapNodes()
    {
        Transform map = Find(Map + "map").transform;
        // Only children named map_box(Clone) count, so anything else under map is skipped; nodes
        // keep their child order.
        return Enumerable.Range(0, map.childCount).Select(i => map.GetChild(i)).Where(t => t.name == "map_box(Clone)").ToArray();
    }

    static string[] Stars(Transform levelBox)
    {
        // The sprite names of star1 to star3, such as star_full or star_empty.
        return Enumerable.Range(1, 3).Select(i => levelBox.FindChild("stars/star" + i).GetComponent<tk2dSprite>().CurrentSpriteName).ToArray();
    }

    static string Text(Transform parent, string child)
    {
        return parent.FindChild(child).GetComponent<tk2dTextMesh>().text;
    }

    string Leaderboard()
    {
        using (HttpClient client = new HttpClient())
        {
            // Fetches the test server's leaderboard over HTTP from the first URL it listens on,
            // blocking on Result.
            return client.GetStringAsync(server.Urls.First() + "/jam_game/get_leaderboard?start_date=1&limit=10").Result;
        }
    }

    [Fact]
    public void BootShowsTheSplashLoadsManifestsAndCopiesChapterOneThenTheMainMenu()
    {
        // Booting for 1.5 s leaves the splash up; 1.5 s more reaches the main menu.
        Boot(1.5f);
        Assert.Equal("SplashScreen", Panel);
        Wait(1.5f);
        Assert.Equal("PlainMenu", Panel);

        // The chapter list comes from the server manifest, and boot saves the manifests and
        // chapter 1's three level files locally.
        Assert.Equal(new[] { "first steps", "two by two", "in the way", "twists and turns" }, listManager.Chapters.Select(c => c.Name));
        Assert.Equal(new[] { 0, 0, 1, 2 }, listManager.Chapters.Select(c => c.Difficulty));
        Assert.Equal("two by two", BadgeManager.badges["chapterCompletion2"].DisplayName);
        Assert.Equal("stuck? a hint shows the way", Settings.messages[1]);
        Assert.Equal("1", Settings.GetVal<string>("latestLevelsManifestVersionForChapter_4"));
        Assert.True(File.Exists(DataFile("manifest.xml")) && File.Exists(DataFile("chapters_1.03.xml")));
        Assert.Contains("version=\"1\"", File.ReadAllText(DataFile("levels_1.xml")));
        Assert.Equal(3, Directory.GetFiles(DataFile("levels")).Length);
        Assert.True(File.Exists(DataFile("designerLevel.xml")));
        AssertNoErrors();
    }

    [Fact]
    public void BootWithoutServerOrLocalCopyShowsTheFatalErrorThatExits()
    {
        // With the server stopped and no saved manifest, boot stays on the splash and shows the
        // fatal error, whose exit button requests quit.
        server.StopAsync().Wait();
        Boot(3);
        Assert.Equal("SplashScreen", Panel);
        Assert.Equal("Fatal error: Unable to contact required services", Text("tk2dCamera/CenterAnchor/ErrorDialog(Clone)/messageText"));

        Press("tk2dCamera/CenterAnchor/ErrorDialog(Clone)/exitButton", "HandleExitButton");
        Wait(1);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void MainMenuFliesInRotatesTipsPostsTheHighScoreAndLeadsToItsPanels()
    {
        // A saved gross of 1500 is posted to the leaderboard during boot.
        Saved("grossEarnings", 1500);
        Boot(2);
        WaitUntil(() => Panel == "PlainMenu", 1);
        Transform play = Find(Menu + "PlayButton").transform;
        // The play button flies in from below the screen and settles at y 384.
        Assert.True(play.position.y < 0, "the play button starts below the screen");
        Wait(1.5f);
        Assert.Equal(384, play.position.y, 1);
        Assert.Contains("score=\"1500\"", Leaderboard());

        // The menu message rotates through the tips: the first after 4 s, the next after 9 s more.
        Wait(4);
        Assert.Equal("rocks slide until something stops them", Text(Menu + "message"));
        Wait(9);
        Assert.Equal("stuck? a hint shows the way", Text(Menu + "message"));

        // Each button opens its own panel and Escape returns to the main menu; Escape on the main
        // menu itself quits.
        foreach (string[] button in new[] { new[] { "Settings", "SettingsMenu" }, new[] { "Badges", "BadgesPanel" },
            new[] { "News", "NewsPanel" }, new[] { "Coins", "ComingSoonPanel" }, new[] { "Play", "DifficultyChoicePanel" } })
        {
            Press(Menu + button[0] + "Button", button[0] + "Handler");
            Wait(0.5f);
            Assert.Equal(button[1], Panel);
            Do("key Escape");
            Wait(0.5f);
            Assert.Equal("PlainMenu", Panel);
        }
        Do("key Escape", "wait 1");
        Assert.True(Engine.QuitRequested);
        AssertNoErrors();
    }

    [Fact]
    public void DifficultyBeforeTheTutorialOffersOnlyEasyStraightIntoTheFirstLevelAndTheFoxGivesABadge()
    {
        // Before the tutorial only easy is offered: hard is disabled and medium locked, so
        // pressing medium leaves the panel unchanged.
        Boot();
        Press(Menu + "PlayButton", "PlayHandler");
        Wait(2);
        Assert.Equal("start with easy!", Text(Difficulty + "message"));
        Assert.Equal("0%", Text(Difficulty + "easyButton/stats"));
        Assert.False(Find(Difficulty + "hardButton").GetComponent<tk2dButton>().enabled);
        Assert.True(Find(Difficulty + "mediumButton/lock").renderer.enabled);
        Do("press " + Difficulty + "mediumButton MediumHandler", "wait 1");
        Assert.Equal("DifficultyChoicePanel", Panel);

        // Two fox taps give no badge; the third awards 'Impatient!', and its 1000 shows in
        // earnings.
        Do("press " + Difficulty + "fox FoxTapHandler", "press " + Difficulty + "fox FoxTapHandler", "wait 0.5");
        Assert.Null(Find(Center + "badgePopUp(Clone)"));
        Do("press " + Difficulty + "fox FoxTapHandler", "wait 0.5");
        Assert.Equal("Impatient!", Text(Center + "badgePopUp(Clone)/badgeName"));
        Assert.Equal("1000", Text("tk2dCamera/LowerLeftAnchor/earnings/earningsText"));

        // While the tutorial is unseen, easy goes straight into level 1.
        Press(Difficulty + "easyButton", "EasyHandler");
        Wait(1.5f);
        Assert.Equal("play", Application.loadedLevelName);
        Assert.Equal(1, listManager.CurrentLevel.Id);
        AssertNoErrors();
    }

    [Fact]
    public void DifficultyAfterTheTutorialShowsCompletionAndOpensTheChapterMap()
    {
        Boot();
        // After the tutorial the panel shows completion figures instead of the start message, and
        // hard is unlocked with its stats showing.
        PlayTutorial();
        Press("GameOverUI/buttons/MenuButton", "GotoMainMenu");
        Wait(1.5f);

        // The map is never opened before the difficulty panel counts chapter 1.
        Press(Menu + "PlayButton", "PlayHandler");
        Wait(2);
        Assert.NotEqual("start with easy!", Text(Difficulty + "message"));
        Assert.Equal("20%", Text(Difficulty + "easyButton/stats"));
        Assert.Equal("0%", Text(Difficulty + "hardButton/stats"));
        Assert.True(Find(Difficulty + "hardButton/stats").renderer.enabled);
        Assert.False(Find(Difficulty + "hardButton/lock").renderer.enabled);

        // Medium now opens the chapter map, whose nodes are medium's chapter 3 and the coming-soon
        // node, which has no character sprite.
        Press(Difficulty + "mediumButton", "MediumHandler");
        Wait(1.5f);
        Assert.Equal("ChapterMap", Panel);
        Assert.Equal(Settings.GetWorldName(1), Text(Map + "worldName"));
        Assert.Equal(new[] { "chapter3", null }, MapNodes().Select(node => node.FindChild("char").GetComponent<tk2dSprite>().CurrentSpriteName));
        AssertNoErrors();
    }

    [Fact]
    public void ChapterMapShowsNodesWithLocksAndPercentagesTheInfoPanelAndUnlocksWithSavingsOnceThePreviousIsDone()
    {
        // Savings of 6000, 75 s on chapter 1's timer, and one of two hints used.
        SavedChapterOnePlayed(6000);
        Saved("chapterTimer_1", 75, "hints_used_for_chapter_1", 1, "hints_for_chapter_1", 2);
        Boot();
        ChooseEasy();
        Transform[] nodes = MapNodes();
        Assert.Equal(3, nodes.Length);
        // Stars 3 + 3 + 2 out of 9 give 88.9%, shown rounded as 89%; chapter 2's node is locked.
        Assert.Equal("89%", nodes[0].FindChild("box/text").GetComponent<tk2dTextMesh>().text);
        Assert.False(nodes[0].FindChild("box/lock").renderer.enabled);
        Assert.True(nodes[1].FindChild("box/lock").renderer.enabled);

        OpenChapter(1);
        Assert.Equal("1. 'first steps'", Text(Info + "name"));
        Assert.Equal("3 levels", Text(Info + "levels"));
        // The lines are levels played 3/3, stars 8/9, hints 1/2, and the 75 s timer shown as
        // 01:15.
        Assert.Equal("3/3\n8/9\n1/2\n01:15", Text(Info + "unlocked/statsRight"));
        Assert.Equal("continue", Text(Info + "unlocked/playButton/text"));
        OpenChapter(2);
        // Chapter 2 stays locked while chapter 1 is not completed, and no savings offer is shown.
        Assert.NotNull(Find(Info + "locked/prevChapNotDone"));
        Assert.Null(Find(Info + "locked/savingsEnough"));

        // Once chapter 1 is marked completed and the map reopened, the price shows; 6000 covers
        // the 5000, and unlocking leaves 1000 and saves chapterUnlocked_2.
        Saved("chapterCompleted_1", 42);
        Do("key Escape", "wait 0.5");
        Press(Difficulty + "easyButton", "EasyHandler");
        Wait(1.5f);
        OpenChapter(2);
        Assert.Equal("price: 5000 W\nyou have: 6000 W", Text(Info + "locked/status"));
        Press(Info + "locked/savingsEnough/unlockButton", "UnlockChapterHandler");
        Wait(0.5f);
        Assert.NotNull(Find(Info + "unlocked/playButton"));
        Assert.Equal("1000", Text("tk2dCamera/LowerLeftAnchor/earnings/earningsText"));
        Assert.True(PlayerPrefs.HasKey("chapterUnlocked_2"));
        // Chapter 2 starts at 0 of 2 levels and 0 of 6 stars.
        Assert.StartsWith("0/2\n0/6\n", Text(Info + "unlocked/statsRight"));

        // Chapter 2's count, with no saved list of its own, leaves chapter 1's list as it was.
        Do("key Escape", "wait 0.5");
        Press(Difficulty + "easyButton", "EasyHandler");
        Wait(1.5f);
        Assert.Equal(new[] { "89%", "0%" }, MapNodes().Take(2).Select(node => node.FindChild("box/text").GetComponent<tk2dTextMesh>().text));
        AssertNoErrors();
    }

    [Fact]
    public void LockedChapterWithoutEnoughSavingsOffersTheOtherWaysOnlyWithNetwork()
    {
        // With 300 saved against the 5000 price, only the other unlock ways are offered, all
        // enabled while the server is up.
        SavedChapterOnePlayed(300);
        Saved("chapterCompleted_1", 42);
        Boot();
        ChooseEasy();
        OpenChapter(2);
        Assert.Equal("price: 5000 W\nyou have: 300 W", Text(Info + "locked/status"));
        Assert.Null(Find(Info + "locked/savingsEnough"));
        foreach (string option in new[] { "review", "twitter", "facebook", "buy" })
        {
            Assert.True(Find(Info + "locked/savingsNotEnough/" + option).GetComponent<tk2dButton>().enabled, option);
        }
        Press(Info + "locked/savingsNotEnough/buy", "BuyHandler");
        // Buy only shows 'coming soon!', and the twitter option leads to the review panel without
        // unlocking anything.
        Assert.Equal("coming soon!", Text(Info + "locked/savingsNotEnough/feedback"));
        Press(Info + "locked/savingsNotEnough/twitter", "TwitterHandler");
        Wait(0.5f);
        Assert.Equal("ReviewPanel", Panel);
        Assert.False(PlayerPrefs.HasKey("chapterUnlocked_2"));

        // Once the server stops, reopening the chapter disables the review and buy options.
        server.StopAsync().Wait();
        Do("key Escape", "wait 0.5");
        Assert.Equal("ChapterMap", Panel);
        OpenChapter(2);
        Assert.False(Find(Info + "locked/savingsNotEnough/review").GetComponent<tk2dButton>().enabled);
        Assert.False(Find(Info + "locked/savingsNotEnough/buy").GetComponent<tk2dButton>().enabled);
    }

    [Fact]
    public void OpeningAChapterFetchesOnlyWhatIsMissingOrChangedThenTheLevelChoiceOrTheFirstUnplayedLevel()
    {
        SavedChapterOnePlayed(0);
        Saved("chapterCompleted_1", 42, "chapterUnlocked_2", 42);
        Boot();
        // Level 2's saved file is overwritten before the map opens. After the level choice it
        // holds its original content again, while chapter 1's manifest is not fetched again.
        string level2 = DataFile("levels/2_d1ea4cc6c534364002ace19d6a46f1875d519c63.xml");
        string original = File.ReadAllText(level2);
        File.WriteAllText(level2, "<level />");
        ChooseEasy();
        OpenChapter(1);
        Press(Info + "unlocked/levelsButton", "ChooseLevelHandler");
        Wait(1);
        Assert.Equal("LevelChoice", Panel);
        Assert.False(Logged("levels_1.xml"));
        Assert.Equal(original, File.ReadAllText(level2));

        Do("key Escape", "wait 1");
        // Chapter 2 has no saved levels: play downloads its manifest and level files, then starts
        // its first unplayed level, id 4.
        OpenChapter(2);
        Assert.Equal("play", Text(Info + "unlocked/playButton/text"));
        Press(Info + "unlocked/playButton", "PlayChapterHandler");
        Wait(0.2f);
        Assert.Equal("downloading levels...100%", Text(Info + "unlocked/percentage"));
        Assert.True(File.Exists(DataFile("levels_2.xml")));
        Assert.True(File.Exists(DataFile("levels/5_ae13e5b8b99beb76d41ae67733ae865c32788ebc.xml")));
        Wait(1);
        Assert.Equal("play", Application.loadedLevelName);
        Assert.Equal(4, listManager.CurrentLevel.Id);
        AssertNoErrors();
    }

    [Fact]
    public void LevelChoiceShowsPagesOfLevelsWithStarsAndLocksPagesBySwipeOpensALevelAndUploadsMoveCounts()
    {
        Boot();
        PlayTutorial();
        // The tutorial's move count waits for upload after the level and is empty once the level
        // choice has opened.
        Assert.Equal("1:1", Settings.MoveCountToUpload);
        Press("GameOverUI/buttons/MapButton", "GotoChapterMap");
        Wait(1.5f);
        // Ten more levels in chapter 1's saved manifest (copies of its first), for a second page.
        string manifest = DataFile("levels_1.xml");
        const string hash = "bb18c8631c694e9d7d52ca4c33b5134804e773a5";
        // Each copy reuses level 1's file under a new id and is added to the manifest before the
        // closing tag, giving 3 + 10 = 13 level boxes.
        for (int id = 101; id <= 110; id++)
        {
            File.Copy(DataFile("levels/1_" + hash + ".xml"), DataFile("levels/" + id + "_" + hash + ".xml"));
            File.WriteAllText(manifest, File.ReadAllText(manifest).Replace("</levels>", "<level id=\"" + id + "\" hash=\"" + hash + "\" best=\"1\" solution=\"snake_1:e\" />\n</levels>"));
        }
        OpenChapter(1);
        Press(Info + "unlocked/levelsButton", "ChooseLevelHandler");
        Wait(1);

        Transform boxes = Find(Center + "LevelChoice/LevelBoxes").transform;
        Assert.Equal(13, boxes.childCount);
        // Level 1 has three full stars; level 2 has none but is open; level 3 is locked and its
        // button disabled.
        Assert.Equal(new[] { "star_full", "star_full", "star_full" }, Stars(boxes.GetChild(0)));
        Assert.Equal(new[] { "star_empty", "star_empty", "star_empty" }, Stars(boxes.GetChild(1)));
        Assert.True(boxes.GetChild(2).FindChild("lock").renderer.enabled);
        Assert.False(boxes.GetChild(2).GetComponent<tk2dButton>().enabled);
        Assert.Equal("", Settings.MoveCountToUpload);

        // Swipes move the boxes by whole pages, 1152 - 384 = 768 per page, and the reverse swipe
        // brings them back.
        Do("drag 512 200 512 500", "wait 1");
        Assert.Equal(1152, boxes.localPosition.y, 1);
        Do("drag 512 500 512 200", "wait 1");
        Assert.Equal(384, boxes.localPosition.y, 1);

        // With every level unlocked, it opens again on the page of the last one.
        foreach (int id in new[] { 2, 3 }.Concat(Enumerable.Range(101, 10)))
        {
            Saved("stars_" + id, 1);
        }
        Do("key Escape", "wait 1");
        OpenChapter(1);
        Press(Info + "unlocked/levelsButton", "ChooseLevelHandler");
        Wait(1);
        Assert.Equal(1152, boxes.localPosition.y, 1);

        Do("mouse down 512 576", "mouse up 512 576");
        Press(Center + "LevelChoice/LevelBoxes/LevelBox(Clone)#2");
        Wait(1);
        Assert.Equal("play", Application.loadedLevelName);
        Assert.Equal(2, listManager.CurrentLevel.Id);
        AssertNoErrors();
    }

    [Fact]
    public void SettingsKeepTheSoundAndMusicTogglesAndShowTheVersion()
    {
        Boot();
        Press(Menu + "SettingsButton", "SettingsHandler");
        Wait(0.5f);
        Assert.Equal("v1.03", Text(SettingsPanel + "versionText"));
        Assert.Null(Find(SettingsPanel + "debugItems"));
        // Music plays from boot, and a sound effect played through the same manager leaves bgmClip
        // as the audio source's clip.
        Assert.True(audioMgr.inst.audio.isPlaying);
        audioMgr.inst.PlayAudio("wooshClip", 0.5f);
        Assert.Equal("bgmClip", audioMgr.inst.audio.clip.name);
        // Both toggles are switched off.
        Press(SettingsPanel + "ToggleSoundButton/Button", "ToggleSoundHandler");
        Press(SettingsPanel + "ToggleMusicButton/Button", "ToggleMusicHandler");
        Assert.Equal("sound fx: off", Text(SettingsPanel + "ToggleSoundButton/Button/text"));
        Wait(1.5f); // the music fades out, then stops
        Assert.False(audioMgr.inst.audio.isPlaying);

        // Resetting the engine, prefabs and game, then booting again, acts as a relaunch: the
        // toggles come back from saved prefs, and turning music on restarts it while sound effects
        // stay off.
        Engine.Reset();
        Scenes.RegisterPrefabs();
        ResetGame();
        Boot();
        Press(Menu + "SettingsButton", "SettingsHandler");
        Wait(0.5f);
        Assert.Equal("sound fx: off", Text(SettingsPanel + "ToggleSoundButton/Button/text"));
        Assert.Equal("music: off", Text(SettingsPanel + "ToggleMusicButton/Button/text"));
        Assert.False(audioMgr.inst.audio.isPlaying);
        Press(SettingsPanel + "ToggleMusicButton/Button", "ToggleMusicHandler");
        Assert.Equal("music: on", Text(SettingsPanel + "ToggleMusicButton/Button/text"));
        Assert.True(audioMgr.inst.audio.isPlaying);
        Assert.False(Settings.SoundsEnabled);
        AssertNoErrors();
    }

    [Fact]
    public void SettingsInTheEditorOfferTheDebugItems()
    {
        // On the editor platform the settings panel carries the debug items.
        Environment.SetEnvironmentVariable("UNITY_PLATFORM", "WindowsEditor");
        Boot();
        Directory.CreateDirectory(DataFile("levelsLocal"));
        File.WriteAllText(DataFile("levelsLocal/mine.xml"), "<level />");
        Press(Menu + "SettingsButton", "SettingsHandler");
        Wait(0.5f);
        // Points go +1000, +1000, then -1000, for 1000 in all; handler names map to buttons by
        // dropping 'Handler', e.g. UnlockLevels becomes UnlockLevelsButton.
        foreach (string item in new[] { "Add1000PointsHandler", "Add1000PointsHandler", "Subtract1000PointsHandler", "UnlockLevels", "GrantSomeBadgesHandler", "ResetHintCount" })
        {
            Press(SettingsPanel + "debugItems/" + item.Replace("Handler", "") + "Button", item);
        }
        Assert.Equal("1000", Text("tk2dCamera/LowerLeftAnchor/earnings/earningsText"));
        // Unlocking saves a star on level 3 and unlocks chapter 2, badges are granted, and the
        // hint reset leaves chapter 1 with 0 remaining.
        Assert.Equal(1, PlayerPrefs.GetInt("stars_3"));
        Assert.True(PlayerPrefs.HasKey("chapterUnlocked_2"));
        Assert.Contains(BadgeManager.badges.Keys, BadgeManager.GottenYet);
        Assert.Equal(0, listManager.Chapters[0].RemainingHints);

        // The clear items undo all of that: scores, badges, the manifests, and every downloaded
        // and local level file.
        foreach (string item in new[] { "ClearScores", "ClearManifest", "ClearDownloadLevels", "ClearLocalLevels" })
        {
            Press(SettingsPanel + "debugItems/" + item + "Button", item);
        }
        Assert.Equal("0", Text("tk2dCamera/LowerLeftAnchor/earnings/earningsText"));
        Assert.False(PlayerPrefs.HasKey("stars_3") || PlayerPrefs.HasKey("chapterUnlocked_2"));
        Assert.DoesNotContain(BadgeManager.badges.Keys, BadgeManager.GottenYet);
        Assert.False(File.Exists(DataFile("manifest.xml")) || File.Exists(DataFile("levels_1.xml")));
        Assert.Empty(Directory.GetFiles(DataFile("levels")));
        Assert.Empty(Directory.GetFiles(DataFile("levelsLocal")));

        // Thanks and Feedback open their panels, and Exit requests quit.
        foreach (string[] item in new[] { new[] { "Thanks", "ThanksPanel" }, new[] { "Feedback", "FeedbackMenu" } })
        {
            Press(SettingsPanel + "debugItems/" + item[0] + "Button", item[0] + "Handler");
            Wait(0.5f);
            Assert.Equal(item[1], Panel);
            Do("key Escape", "wait 0.5");
        }
        Press(SettingsPanel + "debugItems/ExitButton", "ExitApp");
        Wait(1);
        Assert.True(Engine.QuitRequested);
        AssertNoErrors();
    }

    [Fact]
    public void BadgesListEveryBadgeByPointsWithTheUnearnedDimmedAndLeadToTheLeaderboard()
    {
        // Only this badge is saved as awarded.
        Saved("badgeAwarded_completed5levels", 42);
        Boot();
        Press(Menu + "BadgesButton", "BadgesHandler");
        Wait(0.5f);
        Transform rows = Find(Center + "BadgesPanel/ListBox/slidingPanel").transform;
        // Child 0 of the sliding panel is not a badge row, so the rows are read from index 1.
        Transform[] boxes = Enumerable.Range(1, rows.childCount - 1).Select(i => rows.GetChild(i).FindChild("BadgeBox")).ToArray();
        // Every badge appears once by title, in ascending order of points; NoobaFive, the one
        // earned, is fully opaque and the rest are dimmed to 0.6.
        Assert.Equal(BadgeManager.badges.Values.Select(b => b.DisplayName).OrderBy(n => n), boxes.Select(b => Text(b, "title")).OrderBy(n => n));
        int[] points = boxes.Select(b => int.Parse(Text(b, "points"))).ToArray();
        Assert.Equal(points.OrderBy(p => p), points);
        Assert.All(boxes, b => Assert.Equal(Text(b, "title") == "NoobaFive" ? 1f : 0.6f, b.GetComponent<tk2dSprite>().color.a));

        // From the main menu's badges panel, the leaderboard button switches to the leaderboard
        // panel.
        Press(Center + "BadgesPanel/LeaderboardButton", "GotoLeaderboardHandler");
        Wait(0.5f);
        Assert.Equal("LeaderboardPanel", Panel);
        AssertNoErrors();
    }
}

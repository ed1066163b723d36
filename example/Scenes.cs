/*
 * Builds each scene's object tree in code. Load clears the button-target map, records the screen
 * size, then runs the builder for the named scene, throwing for any other name. Builders compose
 * small helpers: Make takes an object at a path and adds components, giving each sprite the sprite
 * id looked up by the object's own name. Button, Sprite, Text and Label wrap Make with a local
 * position and z offset. RegisterPrefabs registers prefab types with the engine and adds
 * components and placeholder sprites to parts of prefabs. Press serves the press command: it finds
 * a button by path, presses it, then routes an optional message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The scenes mainMenu, play and levelChoice as the engine would load them: the objects the scripts
/// find by name, each script on the object that carries it, and the inspector values they need.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Maps a button to the object that gets its message when no object on the button's own parent
    /// chain receives it. Target fills it, and every Load clears it, so entries only refer to the
    /// current scene.
    /// </summary>
    static readonly Dictionary<GameObject, GameObject> buttonTargets = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Screen size captured at each Load; builders place anchors and backgrounds from it, for
    /// example CenterAnchor at (width / 2, height / 2).
    /// </summary>
    static float width;
    static float height;

    public static void Load(string name)
    {
        // Cleared first so targets from the previous scene never route messages in the new one.
        buttonTargets.Clear();
        // Recorded before the builders run, since Camera, Backgrounds and LoadPlay read these
        // values.
        width = Screen.width;
        height = Screen.height;

        switch (name)
        {
            case "mainMenu":
                LoadMainMenu();
                break;
            case "play":
                LoadPlay();
                break;
            case "levelChoice":
                LoadLevelChoice();
                break;
            default:
                // Any name other than the three scenes throws; Program's loop prints the message
                // when this happens during a command.
                throw new ArgumentException("no scene named " + name);
        }
    }

    public static void RegisterPrefabs()
    {
        // Each prefab name is paired with the script type registered for it.
        Engine.RegisterPrefab("snake", typeof(Snake));
        Engine.RegisterPrefab("ErrorDialog", typeof(errorDialogScript));
        Engine.RegisterPrefab("ConfirmationDialog", typeof(ConfirmationDialog));
        Engine.RegisterPrefab("badgePopUp", typeof(badgePopupScript));
        Engine.RegisterPrefab("AudioManager", typeof(audioMgr));
        Engine.RegisterPrefab("ParticleEngine", typeof(ParticleEngine));
        Engine.RegisterPrefab("LevelBox", typeof(levelBoxScript));
        Engine.RegisterPrefab("map_box", typeof(chapterBoxScript));
        Engine.RegisterPrefab("sprayRock", typeof(sprayRock));
        Engine.RegisterPrefab("KongregateProxy", typeof(kongregateProxy));
        Engine.RegisterPrefab("vcBuyPopup", typeof(vcBuyPopupScript));

        // The press command requires an enabled tk2dButton, so the ErrorDialog's exitButton part
        // is given one.
        Part("ErrorDialog", "exitButton").AddComponent<tk2dButton>();
        for (int i = 1; i <= 3; i++)
        {
            // Gives LevelBox the sprites stars/star1 to stars/star3.
            Part("LevelBox", "stars/star" + i).AddComponent<tk2dSprite>();
        }
        // Prefab sprites whose art the code never names get a placeholder named after their part.
        foreach (string prefab in new[] { "rotator", "enclosedBlock", "cloud", "chapterDottedLine", "rockpile", "direction", "map_box",
            "LevelBox", "Page1", "Page2", "Page3", "Page4" })
        {
            Make(Part(prefab, ""), "", typeof(tk2dSprite));
        }
        // Nested parts get sprites too; each sprite id is looked up by the part's own name, such
        // as box or lock, not by its path.
        Make(Part("map_box", "box"), "", typeof(tk2dSprite));
        // The lock on map_box is animated, unlike the plain lock sprite on LevelBox.
        Make(Part("map_box", "box/lock"), "", typeof(tk2dAnimatedSprite));
        Make(Part("LevelBox", "lock"), "", typeof(tk2dSprite));
        Make(Part("graybox", ""), "", typeof(tk2dSlicedSprite));
        // The feedback part of vcBuyPopup shows its own name as placeholder text, 100 units below
        // the popup.
        Label(Part("vcBuyPopup", ""), "feedback", 0, -100);

        // Each clip is a bare AudioClip carrying only a name. Program.Show prints that name for a
        // playing source, so these names are what the screen listing shows.
        audioMgr audio = Part("AudioManager", "").GetComponent<audioMgr>();
        audio.hitAudioClip = Clip("hitAudioClip");
        audio.wooshClip = Clip("wooshClip");
        audio.bgmClip = Clip("bgmClip");
        audio.buttonClickClip = Clip("buttonClickClip");
        audio.avatarSlideClip = Clip("avatarSlideClip");
        audio.levelCompleteClip = Clip("levelCompleteClip");
        audio.piecePlaceClip = Clip("piecePlaceClip");
        audio.rocksEntryClip = Clip("rocksEntryClip");
        audio.rocksExitClip = Clip("rocksExitClip");
    }

    /// <summary>
    /// A tk2d button press: fires the button's events, then sends the message to the nearest object
    /// up the path with a receiver, else to the button's target in the scene. A path may end in
    /// "#n" for the n-th active child of that name. False, with the reason printed, if nothing was
    /// pressed or received.
    /// </summary>
    public static bool Press(string path, string message = null)
    {
        GameObject go = Find(path);
        // A missing object and a disabled button both end with the same message and false.
        if (go == null || !go.GetComponent<tk2dButton>().enabled)
        {
            Console.WriteLine("host: no active button " + path);
            return false;
        }
        // The button's own press happens before any routing, so it still happens when the message
        // later finds no receiver and false is returned.
        go.GetComponent<tk2dButton>().Press();
        if (message == null)
        {
            return true;
        }
        GameObject receiver = null;
        // Walks from the button up through its parents and stops at the first object
        // Engine.Receives accepts. For hintButtons/endButton that checks endButton, hintButtons,
        // TopCenterAnchor and tk2dCamera in turn.
        for (Transform t = go.transform; t != null && receiver == null; t = t.parent)
        {
            receiver = Engine.Receives(t.gameObject, message) ? t.gameObject : null;
        }
        // The target from Target is used only when nothing on the chain received the message and
        // the target itself receives it. TryGetValue leaves receiver null when the button has no
        // entry.
        if (receiver == null && buttonTargets.TryGetValue(go, out receiver) && !Engine.Receives(receiver, message))
        {
            receiver = null;
        }
        if (receiver == null)
        {
            Console.WriteLine("host: no receiver for " + message);
            return false;
        }
        receiver.SendMessage(message);
        return true;
    }

    static GameObject Find(string path)
    {
        // A plain path is used as it stands when it has no '#' or no '/'.
        int hash = path.LastIndexOf('#');
        int slash = path.LastIndexOf('/');
        if (hash < 0 || slash < 0)
        {
            return GameObject.Find(path);
        }
        GameObject parent = GameObject.Find(path.Substring(0, slash));
        // Splits a/b/name#2 into parent a/b, child name "name" and n = 2.
        string name = path.Substring(slash + 1, hash - slash - 1);
        int n = int.Parse(path.Substring(hash + 1));
        // Counts only the active children with that name, from 1: #2 picks the second such child.
        // The result is null when there are fewer or when the parent is not found.
        return parent == null ? null : Enumerable.Range(0, parent.transform.childCount)
            .Select(i => parent.transform.GetChild(i).gameObject)
            .Where(c => c.name == name && c.activeInHierarchy).ElementAtOrDefault(n - 1);
    }

    static void LoadMainMenu()
    {
        GameObject cam = Camera();
        // The home button sits 60 right and 60 down from the UpperLeftAnchor, which Camera places
        // at the top-left corner (0, height).
        GameObject home = Button(cam, "UpperLeftAnchor/HomeButton", 60, -60);
        // Every panel below is a child of CenterAnchor, so their coordinates are offsets from the
        // screen centre.
        GameObject center = cam.transform.Find("CenterAnchor").gameObject;
        Backgrounds(center);
        Sprite(center, "transitionWash", 0, 0, -4);
        Make(center, "cloudManager", typeof(cloudManager));

        // Each panel carries panelScript plus its own script, through Panel.
        GameObject splash = Panel(center, "SplashScreen", typeof(splashScript));
        Sprite(splash, "loading", 0, -200);

        GameObject plain = Panel(center, "PlainMenu", typeof(plainMenuScript));
        Make(plain, "fox", typeof(tk2dAnimatedSprite));
        Sprite(plain, "gamename_rock", -150, 250);
        Sprite(plain, "gamename_slide", 150, 250);
        Button(plain, "PlayButton", 0, 0);
        Button(plain, "SettingsButton", -300, -250);
        Button(plain, "BadgesButton", 300, -250);
        Button(plain, "CreateButton", 0, -250);
        Button(plain, "NewsButton", -300, -100);
        Button(plain, "CoinsButton", 300, -100);
        Text(plain, "message", 0, -330);
        Make(plain, "blocks/block/sprite", typeof(tk2dSprite));

        GameObject difficulty = Panel(center, "DifficultyChoicePanel", typeof(difficultyChoicePanelScript));
        Text(difficulty, "message", 0, 250);
        DifficultyButton(difficulty, "easyButton", -300);
        // The medium and hard buttons each get a lock sprite just in front of them (z -0.1); easy
        // has none.
        Sprite(DifficultyButton(difficulty, "mediumButton", 0), "lock", 0, 0, -0.1f);
        Sprite(DifficultyButton(difficulty, "hardButton", 300), "lock", 0, 0, -0.1f);
        // The difficulty panel's fox is both an animated sprite and a button, placed below the
        // three difficulty buttons.
        At(Make(difficulty, "fox", typeof(tk2dAnimatedSprite), typeof(tk2dButton)), 0, -355, -0.5f);

        GameObject map = Panel(center, "ChapterMap", typeof(chapterMapScript));
        Make(map, "map");
        Sprite(map, "map_background", 0, 0, 1);
        Text(map, "worldName", 0, 330);
        GameObject info = Sprite(map, "infoPanel", 0, 20000, -1);
        // The info panel's collider is 600 by 400.
        info.AddComponent<BoxCollider>().size = new Vector3(600, 400, 1);
        Text(info, "name", 0, 150);
        Text(info, "levels", 0, 110);
        GameObject locked = Make(info, "locked");
        Text(locked, "status", 0, 40);
        Text(locked, "prevChapNotDone/message", 0, 0);
        // The unlock button and the four savingsNotEnough options below all share the spot (0,
        // -80) in their groups.
        Button(locked, "savingsEnough/unlockButton", 0, -80);
        Text(locked, "savingsNotEnough/feedback", 0, -40);
        foreach (string option in new[] { "review", "twitter", "facebook", "buy" })
        {
            Button(locked, "savingsNotEnough/" + option, 0, -80);
        }
        GameObject unlocked = Make(info, "unlocked");
        Text(unlocked, "percentage", 0, 80);
        Text(unlocked, "statsLeft", -100, 20);
        Text(unlocked, "statsRight", 100, 20);
        Text(Button(unlocked, "playButton", 100, -100), "text", 0, 0);
        Text(Button(unlocked, "levelsButton", -100, -100), "text", 0, 0);

        GameObject levelChoice = Panel(center, "LevelChoice", typeof(levelChoiceScript));
        Text(levelChoice, "chapterName", 0, 340);
        Make(levelChoice, "LevelBoxes");

        GameObject settings = Panel(center, "SettingsMenu", typeof(settingsMenuScript));
        Text(Button(settings, "ToggleSoundButton/Button", 0, 100), "text", 0, 0);
        Text(Button(settings, "ToggleMusicButton/Button", 0, 0), "text", 0, 0);
        Text(settings, "versionText", 0, -330);
        string[] debugItems = { "ClearScores", "UnlockLevels", "ClearManifest", "GrantSomeBadges", "Add1000Points",
            "Subtract1000Points", "ClearDownloadLevels", "ClearLocalLevels", "ResetHintCount", "Thanks", "Feedback", "Exit" };
        // Debug buttons form a column at x 400 that starts at y 330 and steps down 55:
        // UnlockLevels is at 275, and Exit (i = 11) is at 330 - 605 = -275.
        for (int i = 0; i < debugItems.Length; i++)
        {
            Button(settings, "debugItems/" + debugItems[i] + "Button", 400, 330 - 55 * i);
        }

        GameObject badges = Panel(center, "BadgesPanel", typeof(badgesPanelScript));
        Text(badges, "title", 0, 0);
        // The badge list's TargetObject is the panel itself, with no selected-message name.
        List(badges, badges, "ListBoxAddItem", null);
        Button(badges, "LeaderboardButton", 0, -340);

        GameObject leaderboard = Panel(center, "LeaderboardPanel", typeof(leaderboardPanelScript));
        List(leaderboard, leaderboard, "ListBoxAddItem", null);
        Text(Button(leaderboard, "rangeButton", -200, -340), "text", 0, 0);
        Text(Button(leaderboard, "setNameButton", 200, -340), "text", 0, 0);
        Button(leaderboard, "setNamePanel/okButton", 0, -60);

        GameObject news = Panel(center, "NewsPanel", typeof(newsPanelScript));
        Make(news, "ScrollPanel/slidingPanel");
        // The ScrollPanel object on the path made just above carries the ScrollPanel script.
        news.transform.Find("ScrollPanel").gameObject.AddComponent<ScrollPanel>();
        Text(news, "loadingText", 0, 0);

        GameObject feedback = Panel(center, "FeedbackMenu", typeof(feedbackMenuScript));
        // The thank-you text shows its own name as placeholder text, through Label.
        Label(feedback, "thankyouText", 0, 0);
        Button(feedback, "SendButton", 0, -250);

        GameObject thanks = Panel(center, "ThanksPanel", typeof(thanksPanelScript));
        Text(thanks, "panel/thanksText", 0, 0);

        GameObject review = Panel(center, "ReviewPanel", typeof(reviewPanelScript));
        Text(review, "description", 0, 100);
        Label(review, "thankyou", 0, 100);
        Text(review, "resultMessage", 0, 0);
        Sprite(review, "stars", 0, 200);
        Text(Button(review, "okButton", -150, -200), "text", 0, 0);
        Button(review, "laterButton", 150, -200);
        Button(review, "doneButton", 0, -200);

        GameObject done = Panel(center, "ChapterDonePanel", typeof(chapterDoneScript));
        Label(done, "congratsText", 0, 100);

        GameObject create = Panel(center, "CreateMenu", typeof(createMenuScript));
        Button(create, "PlayLocalButton", 0, 100);
        Button(create, "MakeNewButton", 0, -100);

        GameObject demo = Panel(center, "ComingSoonPanel", typeof(demoPanelScript));
        // Sequences 1 and 2 each get a background block sprite and text; the extra parts after the
        // loop belong to one sequence each.
        foreach (string sequence in new[] { "1", "2" })
        {
            Sprite(demo, sequence + "/background/block", 0, 100);
            Text(demo, sequence + "/background/text", 0, 250);
        }
        Sprite(demo, "1/background/part2/twinkle", 100, 100);
        Sprite(demo, "1/background/part2/dude", 0, -150);
        Sprite(demo, "2/background/dude/eyes", 0, 20);
        Text(demo, "2/background/handtext", 0, 0);

        // A message sent with the home button that nothing on its own chain receives goes to
        // PlainMenu.
        Target(home, plain);
        // The mainMenu root object and its script are made last, after every panel exists.
        Make(null, "mainMenu", typeof(mainMenuScript));
    }

    static void LoadPlay()
    {
        GameObject cam = Camera();
        GameObject center = cam.transform.Find("CenterAnchor").gameObject;
        Backgrounds(center);
        Make(center, "cloudManager", typeof(cloudManager));
        // A full-screen wash behind the play area that carries a collider.
        Sprite(center, "BackgroundWash", 0, 0, -1).AddComponent<BoxCollider>();
        // CenterSprite's renderer is disabled, so Program.Show never lists it.
        Sprite(center, "CenterSprite", 0, 0, -0.5f).renderer.enabled = false;
        Sprite(center, "zParticle", 0, 10000);
        At(Make(center, "winEffect", typeof(tk2dAnimatedSprite)), 0, 10000, -1);

        // One root object, View, carries the view, HUD, tutorial and all three input-manager
        // scripts.
        GameObject view = Make(null, "View", typeof(ViewScript), typeof(FileHelper), typeof(HudScript), typeof(tutorialScript),
            typeof(teacherScript), typeof(winnerShowScript), typeof(InputManagerPlay), typeof(InputManagerDesign),
            typeof(InputManagerFileIO), typeof(DebugIndicators));
        // View's enclosedBlocks is given an empty list.
        view.GetComponent<ViewScript>().enclosedBlocks = new List<Transform>();
        Make(view, "Boundary", typeof(tk2dSlicedSprite));
        Sprite(view, "hand/sprite", 0, 0, -3);
        Make(view, "enclosedBlocks");
        Make(view, "dustBall");
        Make(view, "sprayRocks");

        GameObject adude = Make(cam, "LowerLeftAnchor/adude", typeof(tk2dAnimatedSprite), typeof(avatarController));
        // The avatar sits 120 right and 120 up from the lower-left corner.
        At(adude, 120, 120, -1);
        Make(adude, "zzzs", typeof(tk2dAnimatedSprite));
        Sprite(adude, "accessory", 0, 0);

        GameObject top = cam.transform.Find("TopCenterAnchor").gameObject;
        Text(top, "LevelNameText", 0, -120);
        GameObject progress = Make(top, "ProgressIndicator", typeof(progressIndicatorScript));
        At(progress, 0, -50, 0);
        Sprite(progress, "bar", 0, 0);
        Text(Sprite(progress, "moveIndicator", 0, 0, -0.1f), "text", 0, 0);
        // Each star group, 1star, 2stars and 3stars, gets a star sprite 25 above its number text.
        foreach (string stars in new[] { "1star", "2stars", "3stars" })
        {
            Sprite(progress, stars + "/star", 0, 25);
            Text(progress, stars + "/num", 0, 0);
        }
        GameObject hints = Make(top, "hintButtons");
        Text(hints, "showingHintsText", 0, -200);
        Text(hints, "tapPromptText", 0, -250);
        // The end button gets an explicit 120 by 60 collider, and its messages fall back to View.
        Button(hints, "endButton", 300, -250).AddComponent<BoxCollider>().size = new Vector3(120, 60, 1);
        Target(hints.transform.Find("endButton").gameObject, view);

        GameObject lower = cam.transform.Find("LowerCenterAnchor").gameObject;
        Text(lower, "buttonHints/labels", 0, 100);
        Sprite(lower, "HudBar", 0, 40, 1).AddComponent<BoxCollider>();
        string[] hudButtons = { "HudMenuButton", "HudHelpButton", "HudUndoButton", "TryAgainButton", "HudPlayPauseButton", "HudAddButton" };
        for (int i = 0; i < hudButtons.Length; i++)
        {
            // The six HUD buttons run along the bottom at x -250, -150, -50, 50, 150 and 250, at y
            // 40. Each gets an overlay, a pictureButtonScript and View as its fallback target.
            GameObject button = Button(lower, hudButtons[i], -250 + 100 * i, 40);
            Sprite(button, "overlay", 0, 0, -0.1f);
            button.AddComponent<pictureButtonScript>();
            Target(button, view);
        }

        GameObject gameOver = Make(null, "GameOverUI", typeof(GameOverUIScript));
        // A root object, so this is its world position: on an 800 by 600 screen it is (-400, 300,
        // -1).
        At(gameOver, -width / 2, height / 2, -1);
        Make(gameOver, "Character/sprite", typeof(tk2dAnimatedSprite));
        Text(gameOver, "Character/speech/text", 0, 150);
        foreach (string line in new[] { "progressText", "coinsEarnedText", "totalCoinsText" })
        {
            Text(gameOver, "frame/text/" + line, 0, 0);
        }
        GameObject stars3 = Make(gameOver, "frame/stars", typeof(starIndicatorScript));
        for (int i = 0; i < 3; i++)
        {
            // The three result stars sit at x -60, 0 and 60.
            Sprite(stars3, "star" + (i + 1), -60 + 60 * i, 0);
        }
        Button(gameOver, "buttons/MenuButton", -200, -250);
        Button(gameOver, "buttons/MapButton", -70, -250);
        Button(gameOver, "buttons/RetryButton", 70, -250);
        Button(gameOver, "buttons/NextButton", 200, -250);

        // Each dialog is a sized sliced sprite with a matching collider, through Dialog.
        GameObject hint = Dialog(center, "HintDialog", typeof(HintDialogScript), 500, 400);
        Text(hint, "description", 0, 100);
        Text(Button(hint, "SeeHintButton", 0, 0), "text", 0, 0);
        Button(hint, "HowToPlayButton", 0, -80);
        Button(hint, "noMoreHints/BuyMoreVCButton", -100, -40);
        Button(hint, "noMoreHints/BuyMoreIAPButton", 100, -40);
        Text(hint, "message", 0, -150);

        GameObject help = Dialog(center, "HelpDialog", typeof(HelpDialogScript), 600, 500);
        Make(help, "pages");
        Sprite(Button(help, "OKButton", 0, -200), "overlay", 0, 0, -0.1f);

        GameObject itemAdd = Dialog(center, "ItemAddDialog", typeof(ItemAddScript), 500, 600);
        // The item-add list targets its own dialog and has both a set-item and a selected message.
        List(itemAdd, itemAdd, "ChumpySetItem", "ChumpySelected");
        foreach (string box in new[] { "isDudCheckBox", "horizCheckBox", "vertCheckBox" })
        {
            // The three checkboxes share the position (200, 0), and each carries checkboxScript.
            Button(itemAdd, box, 200, 0).AddComponent<checkboxScript>();
        }

        GameObject designer = Dialog(center, "DesignerMenu", typeof(DesignerMenuScript), 300, 400);
        string[] designerItems = { "Save", "Submit", "DeleteLevel", "GotoMainMenu" };
        for (int i = 0; i < designerItems.Length; i++)
        {
            // Designer buttons step down 80 from y 120: Save 120, Submit 40, DeleteLevel -40,
            // GotoMainMenu -120.
            Button(designer, designerItems[i] + "Button", 0, 120 - 80 * i);
        }

        GameObject fileSave = Dialog(center, "FileSaveDialog", typeof(FileSaveScript), 400, 300);
        // The placeholder error text starts hidden with its renderer disabled, so Show skips it.
        Label(fileSave, "ErrorMessageText", 0, 60).renderer.enabled = false;
        Button(fileSave, "SaveButton", 0, -80);

        GameObject submit = Dialog(center, "SubmitDialog", typeof(SubmitScript), 400, 300);
        Text(submit, "ErrorMessageText", 0, 60).renderer.enabled = false;
        Button(submit, "SubmitButton", 0, -80);

        GameObject context = Dialog(center, "ContextMenu", typeof(ContextMenuScript), 200, 150);
        Button(context, "RotateButton", 0, 30);
        Button(context, "DeleteButton", 0, -30);
    }

    static void LoadLevelChoice()
    {
        // This scene's camera also carries sceneScript.
        GameObject cam = Camera(typeof(sceneScript));
        GameObject container = Make(cam, "CenterAnchor/Container", typeof(tk2dSlicedSprite));
        // The list targets the camera object itself, with SetItem and ItemSelected as its message
        // names.
        List(container, cam, "SetItem", "ItemSelected");
    }

    static GameObject Camera(params Type[] scripts)
    {
        // Every scene's camera carries tk2dCamera, cameraScript and DialogManager; any extra
        // scripts passed in are added after them.
        GameObject cam = Make(null, "tk2dCamera", typeof(tk2dCamera), typeof(cameraScript), typeof(DialogManager));
        foreach (Type script in scripts)
        {
            cam.AddComponent(script);
        }
        // The camera sits at z -100 and its anchors at local z 100, so the anchors' world z is 0.
        At(cam, 0, 0, -100);
        // Anchors sit at screen-pixel spots: on a 1024 by 768 screen CenterAnchor is at (512,
        // 384), TopCenterAnchor at (512, 768) and LowerLeftAnchor at (0, 0).
        At(Make(cam, "CenterAnchor"), width / 2, height / 2, 100);
        At(Make(cam, "TopCenterAnchor"), width / 2, height, 100);
        At(Make(cam, "LowerCenterAnchor"), width / 2, 0, 100);
        At(Make(cam, "LowerLeftAnchor"), 0, 0, 100);
        At(Make(cam, "UpperLeftAnchor"), 0, height, 100);
        // The earnings text sits 80 right and 40 up from the lower-left corner in every scene.
        Text(cam, "LowerLeftAnchor/earnings/earningsText", 80, 40);
        return cam;
    }

    static void Backgrounds(GameObject center)
    {
        // The background sits at z 5 and both overlays at z 4, with the overlays on the top and
        // bottom screen edges relative to the centre.
        Sprite(center, "background", 0, 0, 5);
        Sprite(center, "backgroundTopOverlay", 0, height / 2, 4);
        Sprite(center, "backgroundBottomOverlay", 0, -height / 2, 4);
    }

    static GameObject Panel(GameObject center, string name, Type script)
    {
        // panelScript is added before the panel's own script.
        return Make(center, name, typeof(panelScript), script);
    }

    static GameObject Dialog(GameObject center, string name, Type script, float w, float h)
    {
        GameObject dialog = Make(center, name, typeof(tk2dSlicedSprite), typeof(BoxCollider), script);
        // The sprite size and the collider size both come from w and h; the collider is 1 deep.
        dialog.GetComponent<tk2dSlicedSprite>().dimensions = new Vector2(w, h);
        dialog.GetComponent<BoxCollider>().size = new Vector3(w, h, 1);
        // Dialogs sit at local z -2 relative to CenterAnchor.
        At(dialog, 0, 0, -2);
        return dialog;
    }

    static GameObject DifficultyButton(GameObject panel, string name, float x)
    {
        GameObject button = Button(panel, name, x, 0);
        // The text sits 60 above the button's centre and the stats 60 below it.
        Text(button, "text", 0, 60);
        Text(button, "stats", 0, -60);
        return button;
    }

    static void List(GameObject parent, GameObject target, string setItemMessage, string selectedMessage)
    {
        // The list object is always named ListBox and has a slidingPanel child.
        GameObject list = Make(parent, "ListBox", typeof(ListBox));
        Make(list, "slidingPanel");
        ListBox listBox = list.GetComponent<ListBox>();
        listBox.TargetObject = target;
        listBox.SetItemMessageName = setItemMessage;
        // A null name is stored as given; the badge and leaderboard lists pass null here.
        listBox.SelectedMessageName = selectedMessage;
    }

    static GameObject Button(GameObject parent, string path, float x, float y)
    {
        GameObject button = Make(parent, path, typeof(tk2dSprite), typeof(tk2dButton));
        // Buttons sit at local z -0.1, text at -0.2 and sprites at 0 unless a z is given, so text
        // lies at -0.2 relative to its parent.
        At(button, x, y, -0.1f);
        return button;
    }

    static GameObject Sprite(GameObject parent, string path, float x, float y, float z = 0)
    {
        GameObject sprite = Make(parent, path, typeof(tk2dSprite));
        At(sprite, x, y, z);
        return sprite;
    }

    static GameObject Text(GameObject parent, string path, float x, float y)
    {
        GameObject text = Make(parent, path, typeof(tk2dTextMesh));
        At(text, x, y, -0.2f);
        return text;
    }

    // A label whose text the scene holds and the code only shows or hides: a placeholder text.
    static GameObject Label(GameObject parent, string path, float x, float y)
    {
        GameObject label = Text(parent, path, x, y);
        // The shown text is the object's last path part, for example thankyouText.
        label.GetComponent<tk2dTextMesh>().text = label.name;
        return label;
    }

    // A sprite gets a placeholder named after its part, until the code names its own.
    static GameObject Make(GameObject parent, string path, params Type[] scripts)
    {
        // A null parent gives a new root object named by path. Otherwise the object is the one
        // Transform.Find returns for path under parent.
        GameObject go = parent == null ? new GameObject(path) : parent.transform.Find(path).gameObject;
        foreach (Type script in scripts)
        {
            // Only sprite components, those that are tk2dBaseSprite, get a sprite id; other
            // scripts are just added.
            tk2dBaseSprite sprite = go.AddComponent(script) as tk2dBaseSprite;
            if (sprite != null)
            {
                // The id is looked up by the object's name, so a PlayButton object gets the id of
                // the sprite named PlayButton.
                sprite.spriteId = sprite.GetSpriteIdByName(go.name);
            }
        }
        return go;
    }

    static void At(GameObject go, float x, float y, float z)
    {
        // The position is local, so it is relative to the parent, and world space for root
        // objects.
        go.transform.localPosition = new Vector3(x, y, z);
    }

    static void Target(GameObject button, GameObject target)
    {
        // A second call for the same button replaces its target.
        buttonTargets[button] = target;
    }

    static GameObject Part(string prefab, string path)
    {
        // Loads the prefab by name through Resources.Load and returns the part at path under it.
        return ((GameObject)Resources.Load(prefab)).transform.Find(path).gameObject;
    }

    static AudioClip Clip(string name)
    {
        // A clip carrying only a name, which Program.Show prints for a playing source.
        return new AudioClip { name = name };
    }
}

/*
 * Boots the game when the menu scene loads and handles the Escape key. On first launch, Start
 * shows the splash and begins a callback chain: the global manifest is downloaded and merged into
 * Settings, then, unless it set KillSwitch, the chapter list is downloaded and parsed into
 * listManager.Chapters. WaitForSplash then shows the main menu once minSplashDisplayTime seconds
 * have passed since startTime. On later loads, HasSplashBeenShown skips the chain and PlainMenu,
 * or the panel in Settings.PanelToJumpTo, is shown. On both paths the bundled designer start level
 * is written to local storage.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using UnityEngine;

public class mainMenuScript : MonoBehaviourEx {
    /// <summary>
    /// Seconds, compared against Time.time.
    /// </summary>
    private double minSplashDisplayTime = 2;
    private double startTime; // the time the game was loaded

    private GameObject homeButton;

    private void Awake() {
        // Awake runs before Start, so Settings is ready for everything below.
        Settings.Init();

        GameObject wash = GameObject.Find("transitionWash");
        // The transition wash is enabled at load; panelScript's wash transition fades it and
        // disables it again.
        wash.renderer.enabled = true;

        homeButton = GameObject.Find("HomeButton");
    }

    private void Start() {
        homeButton.SetActive(false);
        
        if (Settings.HasSplashBeenShown) {
            string panelName = "PlainMenu";

            // A one-shot request: it is cleared after reading, so the next return to the menu
            // shows PlainMenu.
            if (!string.IsNullOrEmpty(Settings.PanelToJumpTo)) {
                panelName = Settings.PanelToJumpTo;
                Settings.PanelToJumpTo = null;
            }

            panelScript.DeactivateOtherPanels("PlainMenu");

            // Deferred by 0.1 s; panels add themselves to Panels in their own Start.
            ExecuteAfter(.1f, () => {
                homeButton.SetActive(true);
                panelScript.Panels[panelName].Show2(false);
            });
            
            ExecuteAfter(1f, () => {
                GameObject.Find("cloudManager").GetComponent<cloudManager>().Reveal();
            });
            
            Settings.TurnOnAdvertising(true);
        }
        else {
            Settings.TurnOnAdvertising(false);
            
            startTime = Time.time;
            panelScript.Panels["SplashScreen"].Show2();
            panelScript.DeactivateOtherPanels("SplashScreen");
            
            // Starts the asynchronous boot chain; Start returns before the chain finishes.
            Step1_GetGlobalManifest();
            DoBootMetrics();
            Util.SetupGlobalErrorHandler();

            DoCustomExternalInitializations();
            CopyBakedInLevelsLocal();
        }
        
        // Runs on both paths, so the local designer start file is rewritten from resources on
        // every load.
        TextAsset ta = Resources.Load("levels/" + Settings.DesignerLevelStartFilenameNoExt) as TextAsset;
        FileHelper.SaveFileToLocalStorage(ta.text, Path.Combine(FileHelper.GetLocalStorageDirectoryName(), Settings.DesignerLevelStartFilenameNoExt + ".xml"));
    }

    /// <summary>
    /// Sends one metrics event carrying the page URL in a web player, or otherwise the platform
    /// name.
    /// </summary>
    private void DoBootMetrics() {
        string url = "unkonwn";
        if (Application.isWebPlayer) {
            url = Application.absoluteURL;
        }
        else {
            url = Application.platform.ToString();
        }

        Metrics.CustomEvent(url);
    }

    private void DoCustomExternalInitializations() {
        if (Settings.IsKongregate) {
            GameObject go = Instantiate(Resources.Load("external/KongregateProxy")) as GameObject;
            go.name = "KongregateProxy";
        }
        
        if (Settings.IsKindle) {
            GameCircleManager.serviceReadyEvent += () => {};
            Debug.Log("Initializing GameCircle");
            GameCircle.init(false, true, false, false);
        }
    }

    private void Step1_GetGlobalManifest() {
        string url = string.Format("{0}/startup?version={1}&format=xml",
            Settings.GetVal<string>("WebAppLocation"),
            Settings.GetVal<string>("AppVersion"));

        print(url);
        NetUtil.DownloadFileWithFallback(url, Settings.GetVal<string>("globalManifestName"), Step1_GotGlobalManifest);
    }

    /// <summary>
    /// Empty or null contents end the boot with a fatal dialog. A manifest that sets KillSwitch
    /// stops the chain after its settings are applied, so this path never reaches the menu.
    /// </summary>
    private void Step1_GotGlobalManifest(string manifest) {
        if (string.IsNullOrEmpty(manifest)) {
            Util.ShowFatalErrorDialog("Fatal error: Unable to contact required services", true);
        }
        else {
            UpdateSettingsFromManifest(manifest);

            if (!Settings.HasVal("KillSwitch")) {
                Step2_GetChapterList();
            }
        }
    }

    private void Step2_GetChapterList() {
        string chapterManifestName = Settings.GetVal<string>("chaptersManifestName");
        string chapterUrl = Settings.cdnFolder + chapterManifestName;

        NetUtil.DownloadFileWithFallback(chapterUrl, chapterManifestName, Step2_GotChapterList);
    }

    private void Step2_GotChapterList(string fileContents) {
        if (string.IsNullOrEmpty(fileContents)) {
            string chapterManifestName = Settings.GetVal<string>("chaptersManifestName");
            string chapterUrl = Settings.cdnFolder + chapterManifestName;
            
            Metrics.CustomEvent("DEBUG: chapter list DL error: " + chapterUrl);
            Util.ShowFatalErrorDialog("Fatal error: Unable to contact required services (3)", true);
        } else {
            ParseChapterInfo(fileContents);
            BadgeManager.SetupBadgesTable();
 
            StartCoroutine(WaitForSplash());
        }
    }

    private IEnumerator WaitForSplash() {
        // Polls every half second, so the menu can appear up to 0.5 s after the minimum; if the
        // downloads took longer than 2 s, it shows at once.
        while (Time.time - startTime < minSplashDisplayTime) {
            yield return new WaitForSeconds(.5f);
        }

        Settings.HasSplashBeenShown = true;
        panelScript.Panels["PlainMenu"].Show2();
    }
    
    private void UpdateSettingsFromManifest(string fileContents) {
        XmlDocument doc = new XmlDocument();
        // A null resolver stops external DTDs and entities from being fetched during parsing.
        doc.XmlResolver = null;
        doc.LoadXml(fileContents);

		print(fileContents);

        foreach (XmlNode node in doc.DocumentElement.GetElementsByTagName("setting")) {
            string key = node.Attributes["key"].Value;
            string val = node.Attributes["val"].Value;
            string type = node.Attributes["type"].Value;

            // Keys beginning with message are not stored as settings; each one is inserted at the
            // front of Settings.messages, so later entries in the file come first.
            if (key.StartsWith("message")) {
                Settings.messages.Insert(0, val);
            }
            else {
                Settings.UpdateValFromString(key, val, type);
            }
        }
    }

    /// <summary>
    /// Outside the web player, copies every bundled level XML into the download folder. Files that
    /// already exist are not overwritten, so locally stored copies are kept.
    /// </summary>
    private void CopyBakedInLevelsLocal() {
        if (!Settings.IsWebPlayer) {
            FileHelper.EnsureFolderExists(Settings.LevelsDownloadFolder);

            UnityEngine.Object[] allLevels = Resources.LoadAll("levels");
            foreach (UnityEngine.Object obj in allLevels) {
                TextAsset txtAsset = obj as TextAsset;

                string fileName = string.Format("{0}/{1}.xml", Settings.LevelsDownloadFolder, txtAsset.name);

                // The designer start file is written separately in Start.
                if (fileName.Contains(Settings.DesignerLevelStartFilenameNoExt))
                    continue;

                // Any name containing levels_1 is saved as a bare levels_1.xml rather than under
                // the folder path.
                if (fileName.Contains("levels_1"))
                    fileName = "levels_1.xml";

                string content = txtAsset.text;
                if (!FileHelper.LocalFileExists(fileName)) {
                    FileHelper.SaveFileToLocalStorage(content, fileName);
                }
            }
        }
    }

    private void ParseChapterInfo(string fileContents) {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;

		
        doc.LoadXml(fileContents);

        // Cleared first so a repeated parse does not duplicate chapters; a missing attribute or a
        // non-numeric id, totalLevels or difficulty throws.
        listManager.Chapters.Clear();
        foreach (XmlNode node in doc.DocumentElement.GetElementsByTagName("chapter")) {
            ChapterInfo ci = new ChapterInfo();
            ci.Id = int.Parse(node.Attributes["id"].Value);
            ci.Name = node.Attributes["name"].Value;
            ci.Sprite = node.Attributes["sprite"].Value;
            ci.TotalLevels = int.Parse(node.Attributes["totalLevels"].Value);
            ci.Difficulty = int.Parse(node.Attributes["difficulty"].Value);
            listManager.Chapters.Add(ci);
        }
    }

    /// <summary>
    /// Quits half a second later outside the web player; inside it, nothing happens.
    /// </summary>
    public void ExitApp() {
        if (!Settings.IsWebPlayer) {
            ExecuteAfter(.5f, () => {
                Application.Quit();
            });
        }
    }

    private void Update() {
        // Escape, which Unity also raises for the Android back key, quits from the main menu and
        // otherwise returns to the previous panel.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            if (panelScript.CurrentPanelName == "PlainMenu") {
                ExitApp();
            }
            else {
                panelScript.currentPanel.GoBack();
            }
        }
    }
}

/*
 * Drives the game from a script read on standard input. Main points Engine.LoadScene at
 * Scenes.Load and registers prefabs before the first scene loads. It then loads mainMenu, runs one
 * frame, sends OnApplicationFocus and reads commands until a quit command, end of input or
 * Engine.QuitRequested. Each command is echoed and passed to Run, which turns it into simulated
 * input followed by fixed 1/30 s frames. A failing command prints its error and reading goes on.
 * The screen command walks the live object tree and prints what is visible.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start of the game: loads mainMenu, runs frames at a fixed step and takes commands, one a
/// line, from standard input.
/// </summary>
public static class Program
{
    /// <summary>
    /// Fixed frame time used for every frame; wait converts seconds to frames with it, so 0.5 s is
    /// 15 frames.
    /// </summary>
    const float Step = 1f / 30f;

    public static void Main()
    {
        // The scene loader and the prefabs are both set up before the first scene is loaded.
        Engine.LoadScene = Scenes.Load;
        Scenes.RegisterPrefabs();
        Application.LoadLevel("mainMenu");
        Engine.Frame(Step);
        Engine.Broadcast("OnApplicationFocus", true);

        string line;
        // QuitRequested is checked before each read; a null from ReadLine means end of input and
        // also ends the loop.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines whose first word starts with # are skipped without being
            // echoed.
            if (words.Length == 0 || words[0].StartsWith("#"))
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            // The echo is printed before the command runs, so any output the command causes
            // follows its line.
            Console.WriteLine("> " + line.Trim());
            // Any exception, such as a missing argument word or an unparsable number or key name,
            // is printed as "host: " plus its message, and the next line is read.
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("host: " + e.Message);
            }
        }
    }

    public static void Run(string line)
    {
        // Main passes only lines with at least one word, so words[0] exists. rest is everything
        // after the command word with outer whitespace trimmed and inner spacing kept, which is
        // the text the type and gui commands receive.
        string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Trim().Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait":
                // Seconds become frames, rounded, with at least one frame: wait 0.5 gives 15
                // frames, while wait 0.01 gives 0.3, which rounds to 0 and is raised to 1.
                Frames((int)Math.Max(1, Math.Round(Number(words[1]) / Step)));
                break;
            case "press":
                // The optional third word is the message that Scenes.Press routes after pressing
                // the button.
                Scenes.Press(words[1], words.Length > 2 ? words[2] : null);
                break;
            case "mouse":
                // Form is mouse move|down|up x y. The position is set first; any second word other
                // than move sets button 0, pressing it for down and releasing it for anything
                // else. One frame then runs.
                Input.SetMousePosition(new Vector3(Number(words[2]), Number(words[3]), 0));
                if (words[1] != "move")
                {
                    Input.SetMouseButton(0, words[1] == "down");
                }
                Frames(1);
                break;
            case "drag":
                Drag(Number(words[1]), Number(words[2]), Number(words[3]), Number(words[4]));
                break;
            case "key":
                // Form is key A+LeftShift. Names are parsed case-insensitively into KeyCode; all
                // keys are held for one frame, then all are released for one frame.
                KeyCode[] keys = words[1].Split('+').Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
                foreach (KeyCode key in keys)
                {
                    Input.SetKey(key, true);
                }
                Frames(1);
                foreach (KeyCode key in keys)
                {
                    Input.SetKey(key, false);
                }
                Frames(1);
                break;
            case "type":
                GUI.Type(rest);
                break;
            case "gui":
                GUI.Click(rest);
                break;
            case "focus":
                Engine.Broadcast("OnApplicationFocus", true);
                break;
            case "screen":
                // Only parentless objects start a walk, so each active subtree is printed once.
                foreach (GameObject root in Engine.Objects.Where(o => o.transform.parent == null))
                {
                    Show(root, 0);
                }
                break;
            default:
                Console.WriteLine("host: unknown command " + words[0]);
                break;
        }
    }

    static void Frames(int count)
    {
        // Stops early once the engine requests quit, so no frame runs after that.
        for (int i = 0; i < count && !Engine.QuitRequested; i++)
        {
            Engine.Frame(Step);
        }
    }

    /// <summary>
    /// Takes seven frames: a press at the start, four evenly spaced moves at 1/5 to 4/5 of the way,
    /// arrival at the end, then the release. drag 0 0 100 50 passes (20, 10), (40, 20), (60, 30)
    /// and (80, 40).
    /// </summary>
    static void Drag(float x1, float y1, float x2, float y2)
    {
        Input.SetMousePosition(new Vector3(x1, y1, 0));
        Input.SetMouseButton(0, true);
        Frames(1);
        for (int i = 1; i <= 4; i++)
        {
            Input.SetMousePosition(new Vector3(x1 + (x2 - x1) * i / 5, y1 + (y2 - y1) * i / 5, 0));
            Frames(1);
        }
        Input.SetMousePosition(new Vector3(x2, y2, 0));
        Frames(1);
        Input.SetMouseButton(0, false);
        Frames(1);
    }

    static void Show(GameObject go, int depth)
    {
        // An inactive object ends the walk for its whole subtree.
        if (!go.activeInHierarchy)
        {
            return;
        }
        List<string> shown = new List<string>();
        tk2dTextMesh text = go.GetComponents<tk2dTextMesh>().FirstOrDefault();
        if (text != null && !string.IsNullOrEmpty(text.text))
        {
            shown.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
        }
        tk2dBaseSprite sprite = go.GetComponents<tk2dBaseSprite>().FirstOrDefault(b => b.CurrentSpriteName != null);
        tk2dAnimatedSprite animated = go.GetComponents<tk2dAnimatedSprite>().FirstOrDefault(a => a.ClipName != null);
        // An animated clip name wins over a sprite name; the text, button and playing-sound tags
        // are added alongside it.
        if (animated != null)
        {
            shown.Add("<" + animated.ClipName + ">");
        }
        else if (sprite != null)
        {
            shown.Add("[" + sprite.CurrentSpriteName + "]");
        }
        if (go.GetComponents<tk2dButton>().Any(b => b.enabled))
        {
            shown.Add("(button)");
        }
        AudioSource playing = go.GetComponents<AudioSource>().FirstOrDefault(a => a.isPlaying);
        if (playing != null)
        {
            shown.Add("(plays " + playing.clip.name + ")");
        }
        Vector3 p = go.transform.position;
        // Without a tk2dCamera instance, the world position is used as the screen position.
        Vector3 pixel = tk2dCamera.inst ? tk2dCamera.inst.camera.WorldToScreenPoint(p) : p;
        // The object must lie within the screen rectangle and must not be flattened to zero scale
        // on x or y.
        bool onScreen = pixel.x >= 0 && pixel.x <= Screen.width && pixel.y >= 0 && pixel.y <= Screen.height
            && go.transform.lossyScale.x != 0 && go.transform.lossyScale.y != 0;
        // A line is printed only when there is something to show, the object is on screen and
        // every renderer is enabled. The children below are still visited when the object itself
        // is not printed. Indent is two spaces per depth, and coordinates are rounded to whole
        // units.
        if (shown.Count > 0 && onScreen && !go.GetComponents<Renderer>().Any(r => !r.enabled))
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2} world ({3:0}, {4:0}) screen ({5:0}, {6:0})",
                new string(' ', 2 * depth), Path(go.transform), string.Join(" ", shown), p.x, p.y, pixel.x, pixel.y));
        }
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Show(go.transform.GetChild(i).gameObject, depth + 1);
        }
    }

    static string Path(Transform t)
    {
        // Builds the name path from the root, for example
        // tk2dCamera/CenterAnchor/PlainMenu/PlayButton.
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }

    static float Number(string s)
    {
        // Invariant culture, so decimals always use a dot, as in 0.5.
        return float.Parse(s, CultureInfo.InvariantCulture);
    }
}

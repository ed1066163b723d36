/*
 * Static helpers for an error dialog, assertions, and switching buttons, renderers and GUI
 * elements on a transform's children. Each text helper sets fields on a tk2dTextMesh and then
 * calls Commit. SetupGlobalErrorHandler hooks Unity's log callback so that each distinct exception
 * or error message is uploaded once and recorded as a metric.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using UnityEngine;

public class Util {
    public static void ShowFatalErrorDialog(string message, bool requireExit) {
        // Loads the dialog prefab from a Resources path and shows the message on a new instance.
        var dialogPrefab = Resources.Load("controls/ErrorDialog");
        var dialog = UnityEngine.Object.Instantiate(dialogPrefab) as GameObject;
        dialog.GetComponent<errorDialogScript>().ShowMessage(message, requireExit);
    }

    public static void Assert(bool condition) {
        Assert(condition, string.Empty);
    }

    public static void Assert(bool condition, string message) {
        if (!condition) {
            // A failed check throws ApplicationException with the message, which is empty for the
            // one-argument overload.
            throw new System.ApplicationException(message);
        }
    }

    public static void SetChildButtonEnablement(GameObject obj, bool state) {
        // Checks direct children only, and leaves children that have no tk2dButton untouched.
        for (int i=0; i<obj.transform.GetChildCount(); i++) {
            var button = obj.transform.GetChild(i).GetComponent<tk2dButton>();
            if (button != null) {
                button.enabled = state;
            }
        }
    }

    public static void ToggleVisibility(GameObject obj, bool state) {
        ToggleVisibility(obj.transform, state);
    }

    /// <summary>
    /// Sets this transform's renderer and each child's, then recurses into any child that has
    /// children of its own.
    /// </summary>
    public static void ToggleVisibility(Transform obj, bool state) {
        if (obj.renderer != null) {
            obj.renderer.enabled = state;
        }
        for (int i=0; i<obj.GetChildCount(); i++) {
            if (obj.GetChild(i).renderer != null) {
                obj.GetChild(i).renderer.enabled = state;
            }
            if (obj.GetChild(i).GetChildCount() > 0) {
                ToggleVisibility(obj.GetChild(i), state);
            }
        }
    }
	
	/// <summary>
	/// Switches GUITexture and GUIText on direct children only; deeper levels go through
	/// ToggleVisibility, which switches renderers instead.
	/// </summary>
	public static void ToggleVisibility2(Transform obj, bool state) {
        for (int i=0; i<obj.GetChildCount(); i++) {
            if (obj.GetChild(i).guiTexture != null) {
                obj.GetChild(i).guiTexture.enabled = state;
            }
            if (obj.GetChild(i).guiText != null) {
                obj.GetChild(i).guiText.enabled = state;
            }
            if (obj.GetChild(i).GetChildCount() > 0) {
                ToggleVisibility(obj.GetChild(i), state);
            }
        }
    }

    public static void DestroyChildren(Transform transform) {
        var childCount = transform.GetChildCount();
        // Walks from the last index down to zero; Unity defers Destroy until the end of the frame,
        // so the count read first stays valid.
        for (int i = childCount - 1; i >= 0; i--) {
            GameObject child = transform.GetChild(i).gameObject;
            UnityEngine.Object.Destroy(child);
        }
    }

    public static void UpdateText(Transform t, string textString) {
        tk2dTextMesh textMesh = t.GetComponent<tk2dTextMesh>();
        UpdateText(textMesh, textString);
    }

    public static void UpdateText(tk2dTextMesh textMesh, string textString) {
        textMesh.text = textString;
        textMesh.Commit();
    }

    public static void UpdateText(tk2dTextMesh textMesh, string textString, float scale) {
        textMesh.text = textString;
        textMesh.scale = Vector3.one * scale;
        textMesh.Commit();
    }

    public static void UpdateText(tk2dTextMesh textMesh, string textString, Color color) {
        textMesh.text = textString;
        textMesh.color = color;
        textMesh.Commit();
    }

    public static void UpdateTextColor(tk2dTextMesh textMesh, Color color) {
        textMesh.color = color;
        textMesh.Commit();
    }
	
	public static string GetStackTrace() {
		var stackTrace = new StackTrace();
		var stackFrames = stackTrace.GetFrames();
		var strings = new List<string>();
		foreach (var f in stackFrames) {
			strings.Add( f.GetMethod().Name );
		}
		// Frames run from the innermost call outward, so GetStackTrace itself comes first, and
		// each name after it is prefixed by a newline and a plus sign.
		return string.Join("\n+", strings.ToArray());
	}
	
	/// <summary>
	/// Holds messages already reported; a message found here is not uploaded again.
	/// </summary>
	static List<string> SentExceptions;
	public static void SetupGlobalErrorHandler() {
		// Does nothing on Windows, and the list is created only once.
		if (!Settings.IsWindows) {
			if (SentExceptions == null) {
				SentExceptions = new List<string>();
			}
			Application.RegisterLogCallback(delegate(string logString, string stackTrace, LogType logType) {
				if (logType == LogType.Exception || logType == LogType.Error) {
					if (!SentExceptions.Contains(logString)) {
						// The upload runs as a coroutine on the tk2dCamera instance and posts the
						// message with its stack trace to the configured web app's user_feedback
						// endpoint.
						var url = string.Format("{0}/user_feedback?subj=error%20report", Settings.GetVal<string>("WebAppLocation"));
						var data = logString + "\n\n" + stackTrace;
						tk2dCamera.inst.StartCoroutine(NetUtil.coUploadFile(url, data));
						Metrics.CustomEvent("Exception: " + logString);
					}
					SentExceptions.Add(logString);
				}
			});
		}
	}
}

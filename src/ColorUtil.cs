/*
 * Holds a static name-to-color map, filled once by the static constructor, and parses colors from
 * hex or comma-separated decimal strings. The getters only index the shared map, so an unknown
 * name throws KeyNotFoundException. Dic is public and writable, so any change to it is seen by
 * every caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class ColorUtil : MonoBehaviour {
	public static Dictionary<string, Color> Dic;
	
	/// <summary>
	/// Runs once before ColorUtil is first used, so Dic is full before any getter reads it.
	/// </summary>
	static ColorUtil() {
		Dic = new Dictionary<string, Color> ();
		Dic ["primaryText"] = ColorFromHex("ffa800");
		Dic["background"] = ColorFromHex("d99c4d");
		Dic["edge"] = ColorFromHex("cccccc");
		Dic["green"] = ColorFromHex("56ff5c");
		Dic["yellow"] = ColorFromHex("f80dff");
		Dic["red"] = ColorFromHex("ff7a48");
		Dic["blue"] = ColorFromHex("80daff");
		Dic["gray"] = ColorFromHex("dddddd");
		Dic["buttonBackground"] = ColorFromHex("e7d5b8");
		Dic["buttonForegroundUp"] = ColorFromHex("ffcc00");
		Dic["buttonForegroundDown"] = ColorFromHex("c24b4b");
		Dic["progressIndicatorTab"] = ColorFromHex("4e90d5");
		Dic["tutorialText"] = ColorFromHex("ff7231");
		Dic["levelBox"] = ColorFromHex("b3c2d5");
		Dic["buttonForegroundUp"] = ColorFromHex("525050");
		Dic["buttonBackgroundHighlight"] = Color.red;
		Dic["dialogBackground"] = Color.white;
	}
	
	public static Color PrimaryText() {
		return Dic["primaryText"];
	}
	public static Color GetBackgroundColor() { // get specific color
		return Dic["background"];
	}
	public static Color GetEdgeColor() { // get specific color
		return Dic["edge"];
	}
	/// <summary>
	/// Accepts any key of Dic; winnerShowScript reads "blue", "green", "red" and "yellow" through
	/// it.
	/// </summary>
	public static Color GetSnakeColor(string s) { // get specific color
		return Dic[s];
	}
	
	// parses a string written like "255,0,0"
	public static Color ColorFromDecRgb(string s) {
		// Each part is divided by 255 and alpha defaults to 1, so "255,128,0" gives (1, 0.502, 0,
		// 1). Input with fewer than three parts throws.
		var parts = s.Split (',');
		float r = int.Parse (parts [0]) / 255f;
		float g = int.Parse (parts [1]) / 255f;
		float b = int.Parse (parts [2]) / 255f;
		return new Color(r,g,b);
	}
	
	// parses a string written like "ff0000"
	public static Color ColorFromHex(string hex) {
		// Expects six or eight hex digits with no leading '#'. For "ff8000" this gives (1, 0.502,
		// 0) with alpha 1; an eight-digit string takes its alpha from the last pair.
		float r = int.Parse(hex.Substring (0,2), NumberStyles.HexNumber) / 255f;
		float g = int.Parse (hex.Substring (2, 2), NumberStyles.HexNumber) / 255f;
		float b = int.Parse (hex.Substring (4, 2), NumberStyles.HexNumber) / 255f;
		float a = hex.Length < 7 ? 1 : (int.Parse (hex.Substring (6, 2), NumberStyles.HexNumber) / 255f);
		return new Color(r,g,b,a);
	}

}

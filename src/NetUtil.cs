/*
 * Downloads, uploads and hashes text using Unity's WWW class inside coroutines. A download counts
 * only if there is no error and the body parses as XML. The fallback path retries once, uses a
 * stored local copy when the server fails and refreshes that copy on success, all outside the web
 * player. Static entry points start their coroutines on tk2dCamera.inst, since a static method has
 * no MonoBehaviour of its own. Download results reach the caller through a callback, which can
 * receive null.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml;

public class NetUtil : MonoBehaviour {
	public static void DownloadFileWithFallback(string absoluteUrl, string localFilename,Action<string> callback) {
		tk2dCamera.inst.StartCoroutine(coDownloadFileWithFallback(absoluteUrl,localFilename,callback)); 
	}
	/// <summary>
	/// Two attempts at most; the loop stops at the first response with no error that parses as XML.
	/// If both fail and no local copy is used, the callback gets null.
	/// </summary>
	static IEnumerator coDownloadFileWithFallback(string url,string fileDownloadLocalPath, Action<string> callback) {
		string contents = null;
		for(int i = 0; i < 2; i++) {
			
			print(string.Format("DL #{0} of {1}",i+1,url));
			WWW w = new WWW(url);
			yield return w;
			if(w.error == null && IsValidXml(w.text)) {
				contents = w.text;
				break;
			}
		}
		// if server fails, get local one out of storage
		if(string.IsNullOrEmpty(contents)) {
			if(!Settings.IsWebPlayer && FileHelper.LocalFileExists(fileDownloadLocalPath)) {
				contents = FileHelper.ReadLocalFile(fileDownloadLocalPath);
			}
		} else if(!Settings.IsWebPlayer && !string.IsNullOrEmpty(contents)) {
			FileHelper.SaveFileToLocalStorage(contents,fileDownloadLocalPath);
		}
		callback(contents);
	}
	public static IEnumerator coDownloadFile(string url,  Action<string> callback) {
		string contents = null;
		for(int i = 0; i < 2; i++) {
			WWW w = new WWW(url);
			yield return w;
			if(w.error == null && IsValidXml(w.text)) {
				contents = w.text;
				break;
			}
		}
		callback(contents);
		
	}
	/// <summary>
	/// If a local copy's root version attribute equals requiredVersion, the callback runs
	/// synchronously with that text and nothing is downloaded. Otherwise filename serves both as
	/// the path under the CDN folder and as the local path for fallback and saving.
	/// </summary>
	public static void GetLatestFileVersion(string filename, string requiredVersion,  Action<string> callback) {
		// check local
		if(!Settings.IsWebPlayer && FileHelper.LocalFileExists(filename)) {
			string levelText = FileHelper.ReadLocalFile(filename);
			XmlDocument doc = new XmlDocument ();
			// A null XmlResolver stops XmlDocument from fetching external resources such as DTDs
			// while parsing.
			doc.XmlResolver = null;
			doc.LoadXml (levelText);
			var attr = doc.DocumentElement.Attributes ["version"];
			string version = attr.Value;
			if(version == requiredVersion) {
				callback(levelText);
				return;
			}
		}
		var url = Path.Combine(Settings.cdnFolder,filename);
		tk2dCamera.inst.StartCoroutine(coDownloadFileWithFallback(url,filename,callback));
	}
	/// <summary>
	/// One attempt with no retry and no local fallback; on failure the error is printed and null is
	/// passed on.
	/// </summary>
	public static IEnumerator coDownloadXmlFile(string url,  Action<string> callback) {
		WWW w = new WWW(url);
		yield return w;
		if(w.error == null && IsValidXml(w.text)) {
			callback(w.text);
			yield break;
		}
		print(w.error);
		callback(null);
	}
	/// <summary>
	/// A successful parse is the only test, and any exception yields false.
	/// </summary>
	static bool IsValidXml(string s) {
		try {
			XmlDocument doc = new XmlDocument ();
			doc.XmlResolver = null;
			doc.LoadXml (s);
			return true;
		} catch {
			print ("invalid xml detected");
			return false;
		}
	}
	// does no verification of success
	public static IEnumerator coUploadFile(string url, string text) {
		// Passes a null callback, so the three-argument version only logs the outcome.
		return coUploadFile(url,text,null);
	}
	public static IEnumerator coUploadFile(string url, string text,Action callback) {
		WWWForm form = new WWWForm();
		var headers = form.headers;
		// Only text starting with '<' is labelled as UTF-8 XML; other text keeps the form's
		// default headers.
		if(text[0] == '<') {
			headers["Content-Type"] = "text/xml; charset=utf-8"; // to set content type
		}
		byte[] rawData = System.Text.Encoding.UTF8.GetBytes(text);
		// Giving post data makes WWW send a POST with the raw UTF-8 bytes as the body.
		WWW w = new WWW(url,rawData,headers);
		yield return w;
		if(w.error == null) {
			print ("upload success");
			if(callback != null) {
				callback();
			}
		} else {
			Debug.LogError("upload failed"+w.error);
		}
	}
	
	/// <summary>
	/// Tries to reach a network address to see if there is an internet connection.
	/// </summary>
	/// <returns>true if there is a connection</returns>
	public static IEnumerator HasInternet(Action<bool> callback) { 
		// Connectivity is judged only by whether a request to the networkTestUrl setting finishes
		// without error.
		string url = Settings.GetVal<string>("networkTestUrl");
		WWW w = new WWW(url);
		yield return w;
		callback(w.error == null);
	}
	public static string GetHash(int val) {
		// The integer setting SKey is added to val, and the sum, written with the invariant
		// culture, is hashed with SHA-1. For SKey 10 and val 5, the hashed text is "15".
		byte[] textBytes = UTF8Encoding.UTF8.GetBytes ((Settings.GetVal<int> ("SKey") + val).ToString (Settings.InvariantCulture));
		var sha1 = new SHA1Managed ();
		byte[] hash = sha1.ComputeHash (textBytes);
		return ByteArrayToString (hash);
	}
	public static string GetHashNoSalt(string val) {
		byte[] textBytes = UTF8Encoding.UTF8.GetBytes (val);
		var sha1 = new SHA1Managed ();
		byte[] hash = sha1.ComputeHash (textBytes);
		return ByteArrayToString (hash);
	}
	/// <summary>
	/// Writes each byte as two lowercase hex digits, so a 20-byte SHA-1 hash becomes 40 characters
	/// and 0x0a becomes "0a".
	/// </summary>
	public static string ByteArrayToString(byte[] ba) {
		StringBuilder hex = new StringBuilder(ba.Length * 2);
		foreach (byte b in ba)
			hex.AppendFormat("{0:x2}", b);
		return hex.ToString();
	}
}

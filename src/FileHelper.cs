/*
 * Wraps System.IO for files under Application.persistentDataPath. Relative names pass through
 * GetLocalStorageFilename, so every local check, read, write and delete resolves against the same
 * folder. LoadCurrentFileAsync is the only instance method: it loads the current level's XML from
 * the CDN or from disk and hands the text to a callback in both cases.
 */
using System.Collections.Generic;
using System.IO;
using System;
using UnityEngine;
public class FileHelper : MonoBehaviour {
	public static bool LocalFileExists(string filename)
	{
		string filepath = GetLocalStorageFilename(filename);
		return (File.Exists(filepath));
	}
	
	public static string GetLocalStorageDirectoryName() {
		return string.Format ("{0}/", Application.persistentDataPath);
	}
	
	public static string GetLocalStorageFilename(string filename) {
		return Path.Combine(GetLocalStorageDirectoryName(), filename);
	}
	
	/// <summary>
	/// Directory.CreateDirectory also creates any missing parent folders.
	/// </summary>
	public static void EnsureFolderExists(string foldername) {
		String foldernamePath = Path.Combine (FileHelper.GetLocalStorageDirectoryName (), foldername);
		
		// make sure folder exists
		if (!Directory.Exists (foldernamePath)) {
			Directory.CreateDirectory (foldernamePath);
		}
	}
	public static string ReadLocalFile(string relativePath) {
		return ReadFile (GetLocalStorageFilename (relativePath));
	}
	
	public static string ReadFile(string fullPathToFile) {
		return File.ReadAllText(fullPathToFile);
	}
	
	public static void SaveFileToLocalStorage(string text, string filename)
	{
		string filepath = GetLocalStorageFilename(filename);
		File.WriteAllText(filepath, text);
	}
	/// <summary>
	/// A missing file is skipped, so the call does nothing.
	/// </summary>
	public static void DeleteFileFromLocalStorage(string filename)
	{
		string filepath = GetLocalStorageFilename(filename);
		if(File.Exists(filepath)) {
			File.Delete(filepath);
		}
	}
	/// <summary>
	/// On the web player the callback runs later, when the download coroutine ends, and gets null
	/// if both attempts fail. Elsewhere the file is read synchronously and the callback runs before
	/// this method returns; a missing file throws instead.
	/// </summary>
	public void LoadCurrentFileAsync(Action<string> callback) {
		if(Settings.IsWebPlayer) {
			var url = string.Format("{0}{1}/{2}.xml",Settings.cdnFolder,listManager.CurrentLevel.Folder,listManager.CurrentLevel.Filename);
			StartCoroutine(NetUtil.coDownloadFile(url,callback));
		} else {
			var path = string.Format("{0}/{1}/{2}",Application.persistentDataPath,listManager.CurrentLevel.Folder,listManager.CurrentLevel.Filename);
			path += ".xml";
			callback(ReadFile(path));
		} 
	}
	/// <summary>
	/// Directory.GetFiles returns full paths, and only for files directly inside folderPath, not
	/// its subfolders.
	/// </summary>
	public static List<string> GetFileList(string folderPath) {
		List<string> fileList = new List<string>();
		fileList.AddRange(Directory.GetFiles(folderPath));
		
		return fileList;
	}
}

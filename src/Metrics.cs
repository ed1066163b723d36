using UnityEngine;


public static class Metrics
{
	public static bool isLogging;
	public static string ver;
	
	static Metrics()
	{
		isLogging = !Settings.GetVal<bool>("DisableMetrics");
		ver = Settings.GetVal<string>("AppVersion");
	}
	
	static string PrependVer(string s)
	{
		return string.Format("{0}: {1}", ver, s);
	}

	public static void CustomEvent(string s) {
		if(Metrics.isLogging) {
			#if UNITY_ANDROID				
			Lumos.Event(PrependVer(s));		
			#endif
		}
	}

	static string GetLabelWithLevel(string s)
	{
		return string.Format("{0} - [level_{1}]", s, listManager.CurrentLevel.Id);
	}

	public static void LevelEvent(string s)
	{
		if(listManager.CurrentChapter != null && Metrics.isLogging) {	
			#if UNITY_ANDROID
			Lumos.Event(PrependVer(GetLabelWithLevel(s)));
			#endif
		}
	}

	public static void LevelEvent(string s, int i)
	{
		if(listManager.CurrentChapter != null && Metrics.isLogging) {
			#if UNITY_ANDROID
			Lumos.Event(PrependVer(GetLabelWithLevel(s)), i);
			#endif
		}
	}
	
	public static void ChapterEvent(string s)
	{
		if(listManager.CurrentChapter != null && Metrics.isLogging) {	
			#if UNITY_ANDROID
			Lumos.Event(PrependVer(GetLabelWithChapter(s)));
			#endif
		}
	}
	
	public static void ChapterEvent(string s, int i)
	{
		if(listManager.CurrentChapter != null && Metrics.isLogging) {
			#if UNITY_ANDROID
			Lumos.Event(PrependVer(GetLabelWithChapter(s)), i);
			#endif
		}
	}
		
	static string GetLabelWithChapter(string s)
	{
		return string.Format("{0} - [chapter {1}]", s, listManager.CurrentChapter.Id);
	}
}

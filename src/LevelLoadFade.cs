using System.Collections;
using UnityEngine;

/// <summary>
/// Changes scene behind a fade: the screen fades to the colour over half the time, the scene loads,
/// and it fades back over the other half. The fading object outlives the load and then goes away.
/// </summary>
public class LevelLoadFade : MonoBehaviour
{
	public Color FadeColor;
	// 0 shows the scene, 1 covers it with FadeColor.
	public float Alpha;

	public static void FadeAndLoadLevel(string levelName, Color fadeColor, float fadeLength)
	{
		GameObject go = new GameObject("LevelLoadFade");
		DontDestroyOnLoad(go);

		LevelLoadFade fade = go.AddComponent<LevelLoadFade>();
		fade.FadeColor = fadeColor;
		fade.StartCoroutine(fade.coFadeAndLoad(levelName, fadeLength * 0.5f));
	}

	IEnumerator coFadeAndLoad(string levelName, float halfLength)
	{
		yield return StartCoroutine(coFade(0, 1, halfLength));

		Application.LoadLevel(levelName);
		// The load happens at the end of this frame.
		yield return null;

		yield return StartCoroutine(coFade(1, 0, halfLength));

		Destroy(gameObject);
	}

	IEnumerator coFade(float from, float to, float length)
	{
		float t = 0;

		while (t < length)
		{
			Alpha = Mathf.Lerp(from, to, t / length);
			yield return null;
			t += Time.deltaTime;
		}

		Alpha = to;
	}
}

// Stand-in for the plugins' native side, which hands their events to the game on a later frame, never inside the call that asked.
using System;
using UnityEngine;

internal class PluginEvents : MonoBehaviour
{
	Action raise;

	internal static void Later(Action raise)
	{
		GameObject go = new GameObject("PluginEvents");
		DontDestroyOnLoad(go);
		go.AddComponent<PluginEvents>().raise = raise;
	}

	void Update()
	{
		Destroy(gameObject);
		raise();
	}
}

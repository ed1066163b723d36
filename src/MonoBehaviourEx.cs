/*
 * Component base that runs a callback after a delay, either through a coroutine that keeps each
 * action in a dictionary under a random float key, or through Invoke with a single stored
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public class MonoBehaviourEx : MonoBehaviour {
	
	Action callbackForExecuteAfter;
	Dictionary<float, Action> pendingActions = new Dictionary<float, Action>();
	public void ExecuteAfter(float seconds, Action action) {
		float key = UnityEngine.Random.value;
		pendingActions[key] = action;
		StartCoroutine( coWait( seconds, key) );
	}
	private IEnumerator coWait(float seconds, float key) {
		yield return new WaitForSeconds(seconds);
		pendingActions[key]();
		pendingActions.Remove(key);
	}

	void ExecuteAction2() {
		callbackForExecuteAfter();
	}
	
	public void ExecuteAfter_depr(float seconds, Action action) {
		callbackForExecuteAfter = action;
		// Invoke finds ExecuteAction by name, and a second call before it fires replaces the
		// stored callback.
		Invoke("ExecuteAction", seconds);
	}
	
	void ExecuteAction() {
		callbackForExecuteAfter();
	}
}

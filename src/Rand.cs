/*
 * Gives a random boolean that is true when Random.value exceeds 0.5.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;
public static class Rand {
	public static bool Bool {
		get {
			return (UnityEngine.Random.value > 0.5f);
		}
	}
}

/*
 * Holds a level id as a public, per-object settable field.
 */
using UnityEngine;

public class levelBoxScript : MonoBehaviour
{
	public int LevelId;
	
}

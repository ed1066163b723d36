/*
 * Declares an emitter kind enum whose only member, Point, is the zero value.
 */
using UnityEngine;

[ExecuteInEditMode]
public enum EmitterType {
    Point, // = 0
}

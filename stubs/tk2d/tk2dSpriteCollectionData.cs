// Stand-in for 2D Toolkit's tk2dSpriteCollectionData (tk2d 1.x), a sprite collection; no members are used.
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
}

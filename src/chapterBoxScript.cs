/*
 * Holds, for one chapter box, the chapter's data, whether the previous chapter is completed, and
 * the box's position in the list.
 */
using UnityEngine;

public class chapterBoxScript : MonoBehaviour 
{
	public ChapterInfo chapterInfo;
	public bool isPreviousChapterCompleted;
	public int indexInList;
}

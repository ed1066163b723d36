// Stand-in for 2D Toolkit's tk2dAnimatedSprite (tk2d 1.x): plays and stops clips by name or id, showing no frames.
public class tk2dAnimatedSprite : tk2dSprite
{
	// Shared by every animated sprite, since the stand-in has no clip library.
	static readonly NameIds clipIds = new NameIds();

	int clipId = -1;

	// Host-facing: the name of the clip last set to play; null before any is set.
	public string ClipName
	{
		get { return clipIds.Name(clipId); }
	}

	public void Play()
	{
		Play(clipId);
	}

	public void Play(string name)
	{
		Play(GetClipIdByName(name));
	}

	public void Play(int clipId)
	{
		this.clipId = clipId;
	}

	public void Stop()
	{
	}

	public int GetClipIdByName(string name)
	{
		return clipIds.Id(name);
	}
}

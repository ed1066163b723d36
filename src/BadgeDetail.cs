/// <summary>
/// Groups four plain fields for a badge: two display strings, a sprite name and integer bonus
/// points.
/// </summary>
public struct BadgeDetail {
	public string DisplayName;
	public string DisplayText;
	public string SpriteName;
	public int BonusPoints;
}

/// <summary>
/// Enumerates three values, with none as the zero default.
/// </summary>
public enum TryAgainType {
	none,
	fromGameOver,
	fromPlayScreen,
}

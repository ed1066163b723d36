/// <summary>
/// Enumerates four states, with playing as the zero default.
/// </summary>
public enum GameState {
	playing,
	notPlaying,
	designing,
	teaching,
}

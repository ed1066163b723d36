/// <summary>
/// Easing curve choices: linear, or one of seven named ease-out and ease-in-out curves.
/// </summary>
public enum EaseType
{
	linear,
	easeOutQuad,
	easeOutCubic,
	easeOutQuint,
	easeOutExpo,
	easeOutBack,
	easeInOutBack,
	easeInOutBounce,
}

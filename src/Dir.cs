/// <summary>
/// Four compass directions in clockwise order, with n as the zero default.
/// </summary>
public enum Dir {
	n,
	e,
	s,
	w,
}

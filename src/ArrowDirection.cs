/// <summary>
/// Arrow directions with fixed values; None is 5 rather than last, so integer casts must use these
/// numbers.
/// </summary>
public enum ArrowDirection
{
	Up = 0,
	Down = 1,
	RightUp = 2,
	RightDown = 3,
	Left = 4,
	None = 5,
	LeftUp = 6,
	LeftDown = 7
}

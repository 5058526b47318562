/// <summary>
/// Sort order; Ascending is the zero default.
/// </summary>
public enum SortingDirection {
	Ascending = 0,
	Descending = 1,
}

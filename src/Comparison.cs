using UnityEngine;

/// <summary>
/// Five relational comparisons, including equality, as symbolic values.
/// </summary>
public enum Comparison {
	LARGER_THAN,
	LARGER_THAN_OR_EQUAL,
	SMALLER_THAN,
	SMALLER_THAN_OR_EQUAL,
	EQUAL_TO
}

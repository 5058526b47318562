/// <summary>
/// Event difficulty from easy (1) to impossible (6); no member is 0.
/// </summary>
public enum SpecialEventDifficulty {
	easy = 1,
	normal = 2,
	hard = 3,
	veryhard = 4,
	extreme = 5,
	impossible = 6,
}

/// <summary>
/// Unit animation states, from Initial (0) to Win (10).
/// </summary>
public enum UnitAnimationStates {
	Initial = 0,
	Idle = 1,
	Running = 2,
	Attack = 3,
	SpecialAttack = 4,
	Dash = 5,
	Cast = 6,
	Collect = 7,
	GetHit = 8,
	Dead = 9,
	Win = 10,
}

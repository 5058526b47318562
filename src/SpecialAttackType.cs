/// <summary>
/// Special attack type: melee or ranged.
/// </summary>
public enum SpecialAttackType {
	MeleeAttack = 0,
	RangeAttack = 1,
}

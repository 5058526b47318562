/// <summary>
/// Passive ability kinds, numbered from zero in declaration order.
/// </summary>
public enum PassiveAbilityTypes {
	ShieldBreaker = 0,
	SpikeShieldBreaker = 1,
	RockIgnoring = 2,
	WarCry = 3,
	RaiseDead = 4,
}

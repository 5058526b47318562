/// <summary>
/// Unit kinds: Empty is zero, then opponents, health regen and grave.
/// </summary>
public enum UnitTypeEnum {
	Empty = 0,
	NormalOpponent = 1,
	BossOpponent = 2,
	HealthRegen = 3,
	Grave = 4,
}

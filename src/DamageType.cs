/// <summary>
/// Kind of damage dealt: None is zero, otherwise physical or magical.
/// </summary>
public enum DamageType {
	None = 0,
	Physical = 1,
	Magical = 2,
}

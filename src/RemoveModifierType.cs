/// <summary>
/// How a modifier is removed: by dispel or by cleanse.
/// </summary>
public enum RemoveModifierType {
	Dispel = 0,
	Cleanse = 1,
}

/// <summary>
/// Character list sort keys: the equipment keys plus element.
/// </summary>
public enum CharacterSortingOptions {
	sort_level = 0,
	sort_star = 1,
	sort_acquired_date = 2,
	sort_attack = 3,
	sort_defense = 4,
	sort_health = 5,
	sort_element = 6,
}

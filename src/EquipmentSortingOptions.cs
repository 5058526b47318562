/// <summary>
/// Equipment sort keys, matching the first six character sorting values.
/// </summary>
public enum EquipmentSortingOptions {
	sort_level = 0,
	sort_star = 1,
	sort_acquired_date = 2,
	sort_attack = 3,
	sort_defense = 4,
	sort_health = 5,
}

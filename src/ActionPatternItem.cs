/// <summary>
/// Serializable data for one enemy action, which defaults to a single attack on turn 1. Only damage
/// can change after construction.
/// </summary>
[System.Serializable]
public class ActionPatternItem {
	public readonly PassiveAbilityTypes ability;
	public readonly FightActionType type = FightActionType.Attack;
	public readonly int turn = 1, repeat = 1, amount = 1;
	public int damage = 1;
	public readonly float damage_multiplier = 1;
	public readonly int duration = 1;
	public readonly string summon_unit_id = string.Empty;
	public readonly string grave_id = string.Empty;
}

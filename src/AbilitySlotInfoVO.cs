/// <summary>
/// Ability slot description: base slot id, default state and position, plus an ability type.
/// </summary>
public class AbilitySlotInfoVO : CharacterSlotInfoVO
{
    public AbilityVO.AbilityType ability_type;
}

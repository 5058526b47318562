/// <summary>
/// Base slot description: numeric id, default state and position string, used in lookups by id or
/// position.
/// </summary>
public class CharacterSlotInfoVO
{
    public CharacterSlotRO.SlotState default_state;
    public int id;
    public string slot_position;
}

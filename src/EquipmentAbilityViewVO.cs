/// <summary>
/// Carries one ability's icon source and texts from the controller to the view.
/// </summary>
public class EquipmentAbilityViewVO
{
	public string abilitySrc;
	public string abilityTitle;
	public string abilityName;
	public string abilityDescription;
}

/// <summary>
/// Ability kinds; None is 0, the default for an unset field.
/// </summary>
public enum AbilityType
{
	
	None,
	HitGreen
	
}

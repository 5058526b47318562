/// This script contains Enum for ability types
public enum ActiveAbilityTypes {
    
    /// <summary>
    /// MultipliedAttack is 0, so it is the default for an uninitialized field.
    /// </summary>
    MultipliedAttack,
    Heal,
	VerticalProjectile

}

/// <summary>
/// One row of the CMS ability_logic table.
/// </summary>
public class AbilityLogicVO
{
}

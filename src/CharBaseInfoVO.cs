/// <summary>
/// A character's base information: its look and element, and what evolving it takes.
/// </summary>
public class CharBaseInfoVO
{
	public string id;
	public string src;
	public ElementalTypes element_type;
	public int max_level;
	public int grade_required_for_evolution;
	public int sc1_required_for_evolution;
	public string next_evolution;
}

/// <summary>
/// A user level from the CMS (user_level): the experience it needs and the stamina bar it gives.
/// </summary>
public class UserLevelVO
{
	public int user_level;
	public int exp_required;
	public int max_stamina;
}

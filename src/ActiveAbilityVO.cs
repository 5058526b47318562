/// <summary>
/// An active ability the player charges and fires: where it acts, how many turns it charges and
/// how strong it is (multiplier; bool_param1 above 0 switches its option on).
/// </summary>
public class ActiveAbilityVO
{
	public string id;
	public string src;
	public AbilityActivationLocations activate_location;
	public int turns_to_charge;
	public double multiplier;
	public int bool_param1;
}

/// <summary>
/// Shared read-only animation trigger names for units, so callers refer to fields; the attack field
/// maps to "attack1".
/// </summary>
public class UnitAnimationTrigger
{
	public static readonly string idle = "idle";
	public static readonly string run = "run";
	public static readonly string attack = "attack1";
	public static readonly string specialAttack = "special_attack";
	public static readonly string dash = "dash";
	public static readonly string cast = "cast";
	public static readonly string getHit = "getHit";
	public static readonly string dead = "dead";
	public static readonly string win = "win";
}

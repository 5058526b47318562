/// <summary>
/// Two activation points: ahead of an obstacle or ahead of the opponent.
/// </summary>
public enum AbilityActivationLocations{

	BeforeObstacle,
	BeforeOpponent

}

using System.Collections.Generic;

/// <summary>
/// One of the player's teams as the backend keeps it in user.teams.
/// </summary>
public class TeamRO
{
	public int id;
	public List<TeamCharacterRO> characters = new List<TeamCharacterRO>();
}

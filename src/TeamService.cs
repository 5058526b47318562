using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The player's teams: which characters stand in which position of each team. They live in the
/// player's user record, are kept on the device as they change and sent to the backend when the
/// player is done editing.
/// </summary>
public class TeamService : CSharpSingleton<TeamService>
{
	private const string localTeamsFile = "Teams";

	/// <summary>
	/// Positions in a team: the team slots the player has unlocked.
	/// </summary>
	public int TeamCapacity
	{
		get
		{
			PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
			int slots = player != null && player.user != null ? player.user.team_slots : 0;
			return slots > 0 ? slots : 1;
		}
	}

	private List<TeamRO> Teams
	{
		get
		{
			PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
			if (player == null || player.user == null)
			{
				return new List<TeamRO>();
			}

			if (player.user.teams == null)
			{
				player.user.teams = LoadTeamsFromLocal(player) ?? new List<TeamRO>();
			}
			return player.user.teams;
		}
	}

	public TeamRO GetTeamObject(int teamId)
	{
		List<TeamRO> teams = Teams;
		TeamRO team = teams.Find(t => t.id == teamId);
		if (team == null)
		{
			team = new TeamRO();
			team.id = teamId;
			teams.Add(team);
		}
		if (team.characters == null)
		{
			team.characters = new List<TeamCharacterRO>();
		}
		return team;
	}

	/// <summary>
	/// The team's members; the list is the team's own, so it shows later changes.
	/// </summary>
	public List<TeamCharacterRO> GetTeamCharacters(int teamId)
	{
		return GetTeamObject(teamId).characters;
	}

	/// <summary>
	/// The team's characters from the inventory, in position order; members no longer owned are
	/// left out.
	/// </summary>
	public List<PlayerCharacterRO> GetTeamCharacterROs(TeamRO team)
	{
		List<PlayerCharacterRO> result = new List<PlayerCharacterRO>();
		foreach (TeamCharacterRO member in team.characters.OrderBy(c => c.position))
		{
			PlayerCharacterRO character = CSharpSingleton<InventoryService>.Instance.GetItem(member.iuid) as PlayerCharacterRO;
			if (character != null)
			{
				result.Add(character);
			}
		}
		return result;
	}

	public bool IsInTeam(int teamId, string iuid)
	{
		return GetTeamCharacters(teamId).Exists(c => c.iuid == iuid);
	}

	public bool IsInAnyTeam(string iuid)
	{
		foreach (TeamRO team in Teams)
		{
			if (team.characters != null && team.characters.Exists(c => c.iuid == iuid))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Without a position the character takes the first free one and null means the team is full.
	/// With a position it replaces whoever stands there; a character already in the team swaps
	/// places with that one.
	/// </summary>
	public TeamCharacterRO AddToTeam(int teamId, string iuid, int? position)
	{
		List<TeamCharacterRO> members = GetTeamCharacters(teamId);
		TeamCharacterRO current = members.Find(c => c.iuid == iuid);

		if (position == null)
		{
			if (current != null)
			{
				return null;
			}

			for (int free = 0; free < TeamCapacity; free++)
			{
				if (!members.Exists(c => c.position == free))
				{
					return AddMember(members, iuid, free);
				}
			}
			return null;
		}

		int target = position.Value;
		if (target < 0 || target >= TeamCapacity)
		{
			return null;
		}

		TeamCharacterRO occupant = members.Find(c => c.position == target);
		if (current != null)
		{
			if (occupant != null && occupant != current)
			{
				occupant.position = current.position;
			}
			current.position = target;
			return current;
		}

		if (occupant != null)
		{
			members.Remove(occupant);
		}
		return AddMember(members, iuid, target);
	}

	private TeamCharacterRO AddMember(List<TeamCharacterRO> members, string iuid, int position)
	{
		TeamCharacterRO member = new TeamCharacterRO();
		member.iuid = iuid;
		member.position = position;
		members.Add(member);
		return member;
	}

	public void SaveTeamsToLocal()
	{
		PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
		if (player == null || player.user == null)
		{
			return;
		}
		Singleton<LocalDataService>.Instance.SaveSerializableToFile(Teams, LocalTeamsFile(player));
	}

	public void SaveTeamsToBackend()
	{
		PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
		if (player == null || player.user == null)
		{
			return;
		}

		APISaveTeams request = new APISaveTeams(Teams, (result, resultData, apiRequest) =>
		{
			if (result == APIRequestClass.BackendResult.Success)
			{
				ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(PlayerRO.Parse(resultData));
			}
			else
			{
				ConsoleLog.LogWarningFormat("TeamService >> SaveTeamsToBackend >> {0} >> {1}", result, resultData);
			}
		});
		Singleton<NetworkManager>.Instance.Send(request, true);
	}

	private List<TeamRO> LoadTeamsFromLocal(PlayerRO player)
	{
		try
		{
			return Singleton<LocalDataService>.Instance.LoadSerializableFromFile<List<TeamRO>>(LocalTeamsFile(player));
		}
		catch (LitJson.JsonException e)
		{
			ConsoleLog.LogWarning("TeamService >> LoadTeamsFromLocal >> " + e.Message);
			return null;
		}
	}

	private static string LocalTeamsFile(PlayerRO player)
	{
		return localTeamsFile + player.user.uuid;
	}
}

using System.Collections.Generic;

/// <summary>
/// A clan as the backend sends it (clan_info, clans) and as the client sends it to create or edit
/// one. Members are kept by uuid once clan_members is set.
/// </summary>
public class ClanVO
{
	public string id;
	public string clan_name;
	public string clan_description;
	public string clan_logo;
	public ClanType clan_type_enum;
	/// <summary>
	/// The trophies a player needs to join, as the chosen step ("0", "100", ...).
	/// </summary>
	public string clan_trophies_requirement;
	public string clan_location;
	public string clan_points;
	public int member_count;

	public Dictionary<string, ClanMemberVO> clanMemberDictionary = new Dictionary<string, ClanMemberVO>();

	public int clan_type
	{
		get { return (int)clan_type_enum; }
		set { clan_type_enum = (ClanType)value; }
	}

	public int clan_trophy_requirement_number
	{
		get
		{
			int requirement;
			if (int.TryParse(clan_trophies_requirement, out requirement))
			{
				return requirement;
			}
			return 0;
		}
	}

	public List<ClanMemberVO> clan_members
	{
		set
		{
			clanMemberDictionary = new Dictionary<string, ClanMemberVO>();
			if (value == null)
			{
				return;
			}
			foreach (ClanMemberVO member in value)
			{
				if (member != null)
				{
					clanMemberDictionary[member.uuid.ToString()] = member;
				}
			}
		}
	}

	public int GetTotalTrophyPoints()
	{
		int total = 0;
		foreach (ClanMemberVO member in clanMemberDictionary.Values)
		{
			total += member.trophies;
		}
		return total;
	}

	/// <summary>
	/// The members loaded with the clan, or the count the clan list carries when they are not.
	/// </summary>
	public string GetMemberNumber()
	{
		int count = clanMemberDictionary.Count > 0 ? clanMemberDictionary.Count : member_count;
		return count.ToString();
	}

	/// <summary>
	/// Takes the editable information of an edited copy; the id and members stay.
	/// </summary>
	public void UpdateClanInfo(ClanVO editedClan)
	{
		if (editedClan == null)
		{
			return;
		}
		clan_name = editedClan.clan_name;
		clan_description = editedClan.clan_description;
		clan_logo = editedClan.clan_logo;
		clan_type_enum = editedClan.clan_type_enum;
		clan_trophies_requirement = editedClan.clan_trophies_requirement;
		clan_location = editedClan.clan_location;
	}
}

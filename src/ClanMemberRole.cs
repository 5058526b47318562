/// <summary>
/// A clan member's rank and what it allows over other members. Lower role ids rank higher.
/// </summary>
public class ClanMemberRole
{
	public enum ROLE_ID
	{
		Leader = 1,
		Coleader = 2,
		Elder = 3,
		Member = 4
	}

	public ROLE_ID roleID;

	public ClanMemberRole(ROLE_ID roleID)
	{
		this.roleID = roleID;
	}

	public bool GetEditPermissions()
	{
		return roleID <= ROLE_ID.Coleader;
	}

	public bool GetAcceptJoinRequestPermission()
	{
		return roleID <= ROLE_ID.Elder;
	}

	/// <summary>
	/// The leader may promote anyone below, handing over leadership when the target is a
	/// co-leader; others may promote only up to the rank below their own.
	/// </summary>
	public bool GetPromotePermission(ClanMemberRole target)
	{
		if (target == null || target.roleID <= roleID)
		{
			return false;
		}
		return roleID == ROLE_ID.Leader || target.roleID - 1 > roleID;
	}

	public bool GetDemotePermission(ClanMemberRole target)
	{
		return target != null && roleID <= ROLE_ID.Coleader && target.roleID > roleID && target.roleID < ROLE_ID.Member;
	}

	public bool GetKickOutPermission(ClanMemberRole target)
	{
		return target != null && roleID <= ROLE_ID.Elder && target.roleID > roleID;
	}
}

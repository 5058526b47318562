/// <summary>
/// One clan member as the backend lists it in clan_members; the role id gives memberRole.
/// </summary>
public class ClanMemberVO
{
	public int uuid;
	public string username;
	public int trophies;
	public int exp;

	private int roleId = (int)ClanMemberRole.ROLE_ID.Member;
	private ClanMemberRole memberRoleObject = new ClanMemberRole(ClanMemberRole.ROLE_ID.Member);

	public int role
	{
		get { return roleId; }
		set
		{
			roleId = value;
			memberRoleObject = new ClanMemberRole((ClanMemberRole.ROLE_ID)value);
		}
	}

	public ClanMemberRole memberRole
	{
		get { return memberRoleObject; }
	}
}

using UnityEngine;

/// <summary>
/// Clan roles are numbered from 1 for Leader, so 0 matches no role.
/// </summary>
public enum ClanRoleIDs {
	Leader = 1,
	Coleader = 2,
	Elder = 3,
	Member = 4
}

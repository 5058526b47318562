using System;

/// <summary>
/// Picks the character that represents the player to others: the strongest one becomes leader.
/// </summary>
public static class PlayerHelperService
{
	/// <summary>
	/// callbacks[0] runs when the leader is set (or there is no character to set), [1] on failure.
	/// </summary>
	public static void SetLeader(Action[] callbacks)
	{
		PlayerCharacterRO leader = UserService.Instance.GetLeader();
		if (leader == null)
		{
			ConsoleLog.LogWarning("PlayerHelperService >> SetLeader >> the player has no character");
			Run(callbacks, 0);
			return;
		}

		ApiHandleService<SetLeaderService>.Instance.SetLeader(leader.IUID, updatedPlayer =>
		{
			ApiHandleService<PlayerService>.Instance.player.UpdatePlayer(updatedPlayer);
			Run(callbacks, 0);
		}, message =>
		{
			ConsoleLog.LogError("PlayerHelperService >> SetLeader >> " + message);
			Run(callbacks, 1);
		});
	}

	private static void Run(Action[] callbacks, int index)
	{
		if (callbacks != null && callbacks.Length > index && callbacks[index] != null)
		{
			callbacks[index]();
		}
	}
}

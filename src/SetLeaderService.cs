using System;

/// <summary>
/// Makes a character the player's leader, the one other players see.
/// </summary>
public class SetLeaderService : ApiHandleService<SetLeaderService>
{
	/// <summary>
	/// onSuccess gets the changed player to merge; onFail the message to show.
	/// </summary>
	public void SetLeader(string iuid, Action<PlayerRO> onSuccess, Action<string> onFail)
	{
		APISetLeader request = new APISetLeader(iuid, (result, resultData, apiRequest) =>
		{
			PlayerRO updatedPlayer = null;
			ProcessBackendResponse(result, resultData, () =>
			{
				updatedPlayer = PlayerRO.Parse(resultData);
			}, null, Util.GetWord("set_leader_error", "Cannot set the leader"));

			if (result == APIRequestClass.BackendResult.Success)
			{
				if (onSuccess != null)
				{
					onSuccess(updatedPlayer);
				}
			}
			else if (onFail != null)
			{
				onFail(currentErrorMessage);
			}
		});
		Singleton<NetworkManager>.Instance.Send(request);
	}

	public static bool IsLeader(SelectableItemTO selectable)
	{
		if (selectable == null)
		{
			return false;
		}

		PlayerCharacterRO character = selectable.item as PlayerCharacterRO;
		return character != null && character.IsLeader();
	}
}

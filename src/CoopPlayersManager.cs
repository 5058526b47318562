/*
 * Keeps the list of connected network players, matched by uuid. A lookup by uuid logs a message
 * and returns null when no player matches. GetCurrentPlayer returns the entry whose uuid equals
 * the signed-in user's uuid.
 */
using UnityEngine;
using System.Collections.Generic;

public class CoopPlayersManager : MonoBehaviour
{
	[SerializeField]
	public List<NetworkPlayer> players = new List<NetworkPlayer>();

	public void OverrideCharacters(int uuid, List<string> iuid)
	{
		var player = GetPlayer(uuid);
		if (player != null)
		{
			player.charactersIds.Clear();
			player.charactersIds.AddRange(iuid);
		}
	}

	/// <summary>
	/// Keeps uuids unique in the list: a second player with a known uuid is not added, and the
	/// stored player is returned instead.
	/// </summary>
	public NetworkPlayer AddPlayer(NetworkPlayer player)
	{
		NetworkPlayer existPlayer = players.Find(p => p.uuid == player.uuid);
		if (existPlayer != null)
		{
			return existPlayer;
		}

		players.Add(player);
		return player;
	}

	/// <summary>
	/// Matching by uuid lets a different instance with the same uuid remove the stored entry; an
	/// unknown uuid leaves the list unchanged.
	/// </summary>
	public void RemovePlayer(NetworkPlayer player)
	{
		NetworkPlayer existPlayer = players.Find(p => p.uuid == player.uuid);
		players.Remove(existPlayer);
	}

	public NetworkPlayer GetPlayer(int uuid)
	{
		NetworkPlayer player = players.Find(p => p.uuid == uuid);
		if (player == null)
		{
			ConsoleLog.Log("[CoopPlayersManager] player does not found as a network player, id " + uuid);
		}

		return player;
	}

	public NetworkPlayer GetCurrentPlayer()
	{
		NetworkPlayer player = players.Find(p => p.uuid == ApiHandleService<PlayerService>.Instance.player.user.uuid);
		if (player == null)
			ConsoleLog.Log("[CoopPlayersManager] current player does not found as a network player, id " + ApiHandleService<PlayerService>.Instance.player.user.uuid);
		return player;
	}
}

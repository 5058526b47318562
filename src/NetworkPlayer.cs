/*
 * Serializable record of one co-op participant identified by uuid. IsLocalPlayer compares that
 * uuid with the signed-in user's uuid, and the constructor starts with an empty list of character
 * ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[System.Serializable]
public class NetworkPlayer
{
	public int uuid;
	public bool isServer;
	public List<PlayerCharacterRO> characters;
	public List<string> charactersIds;

	public NetworkPlayer(int uuid)
	{
		this.uuid = uuid;
		this.charactersIds = new List<string>();
	}

	public bool IsLocalPlayer
	{
		get { return ApiHandleService<PlayerService>.Instance.player.user.uuid == uuid; }
	}
}

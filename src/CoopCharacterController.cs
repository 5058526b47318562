using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Co-op owner of a player's characters: which player owns them, whether that player is ready to
/// attack, and the units it controls keyed by iuid.
/// </summary>
public class CoopCharacterController : MonoBehaviour
{
	public Dictionary<string, PlayerCharacterUnit> myUnits = new Dictionary<string, PlayerCharacterUnit>();

	private int ownerID;
	private bool isReadyToAttack;

	public int OwnerID
	{
		get { return ownerID; }
	}

	public bool IsReadyToAttack
	{
		get { return isReadyToAttack; }
	}

	public void Init(int ownerID)
	{
		this.ownerID = ownerID;
	}

	public void SetReadyToAttack(bool ready)
	{
		isReadyToAttack = ready;
	}

	/// <summary>
	/// An ability picked on a co-op button goes through its owner: only the owner's own pick counts,
	/// and it reaches every player (the owner too) through the owner's network object.
	/// </summary>
	public void AbilitySelected(ActiveAbilityButton abilityButton)
	{
		if (isReadyToAttack)
		{
			return;
		}

		CoopPlayerControllerUNET localPlayer = LobbyManager.Instance.GetLocalPlayer();
		foreach (KeyValuePair<string, PlayerCharacterUnit> unit in myUnits)
		{
			if (localPlayer != null && localPlayer.OwnerID == ownerID && unit.Value != null && unit.Value.AbilityButton == abilityButton)
			{
				localPlayer.CallCmdSelectAbility(unit.Key);
			}
		}
	}

	/// <summary>
	/// The owner's pick, on every player: the button is activated without going back through the
	/// co-op redirect.
	/// </summary>
	public void ActivateAbility(string iuid)
	{
		PlayerCharacterUnit unit;
		if (!isReadyToAttack && myUnits.TryGetValue(iuid, out unit) && unit != null)
		{
			unit.AbilityButton.Activate(true);
		}
	}
}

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
	/// An ability picked on a co-op button is activated on that button without going back through
	/// the co-op redirect.
	/// </summary>
	public void AbilitySelected(ActiveAbilityButton abilityButton)
	{
		if (isReadyToAttack)
		{
			return;
		}

		abilityButton.Activate(true);
	}
}

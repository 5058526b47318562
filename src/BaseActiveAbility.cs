/// <summary>
/// Wraps an ability's data record and tracks its charge, which starts full. Activation spends the
/// charge, and ChargeUp refills it one turn at a time, capped at TurnsToCharge.
/// </summary>
public abstract class BaseActiveAbility
{
	protected ActiveAbilityVO abilityVO;
	int currentCharge;

	public BaseActiveAbility (ActiveAbilityVO abilityVO)
	{
		this.abilityVO = abilityVO;
		this.currentCharge = this.TurnsToCharge;
	}

	public string Id
	{
		get{ return abilityVO.id; }
	}

	public string Src
	{
		get{ return abilityVO.src; }
	}

	public AbilityActivationLocations ActivationLocation
	{
		get{ return abilityVO.activate_location; }
	}

	public int TurnsToCharge
	{
		get{ return abilityVO.turns_to_charge; }
	}

	public int CurrentCharge
	{
		get{ return this.currentCharge; }
	}

	public bool IsCharged
	{
		get{ return this.currentCharge >= this.TurnsToCharge; }
	}

	public virtual bool ActivateAbility (BaseCharacterUnit caster)
	{
		bool isActivationSuccessful = false;

		if (this.IsCharged)
		{
			// Setting -1 instead of 0 means the next ChargeUp only brings it back to 0. With
			// TurnsToCharge 3, it takes four calls to charge again.
			this.currentCharge = -1;

			isActivationSuccessful = true;
		}

		return isActivationSuccessful;
	}

	public void ChargeUp ()
	{
		this.currentCharge++;

		if (this.currentCharge > this.TurnsToCharge)
		{
			this.currentCharge = this.TurnsToCharge;
		}
	}
}

/// <summary>
/// Tracks how many updates an attack modifier has lived and reports it expired once that count
/// reaches LifeTime.
/// </summary>
public abstract class AttackModifier
{
	int age;

	/**
	 * Called each time the attack happens. Return a new power value to modify 
	 * the attack.
	 */
	public abstract int GetModifiedAttackPower (int attackPower, IAttackable attacker, IDestructible defender, bool isDirectHit);

	public virtual int LifeTime
	{
		get { return 1; }
	}

	public void UpdateExpiration ()
	{
		age++;
	}

	public virtual bool IsExpired ()
	{
		return age >= LifeTime;
	}

	/// <summary>
	/// Adds to age instead of replacing it, so a negative value gives more updates before expiry.
	/// </summary>
	public void SetAgeOffset (int value)
	{
		age += value;
	}
}

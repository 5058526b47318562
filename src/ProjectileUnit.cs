using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A projectile fired by a hero ability: it flies forward up the board and strikes every opponent
/// it passes with the caster's attack scaled by the damage multiplier. An obstacle stops it unless
/// it penetrates obstacles; it also stops after maxHits strikes (a negative count means no limit)
/// or once it has flown its range.
/// </summary>
public class ProjectileUnit : BaseGameUnit
{
	public float speed = 20f;
	public float range = 40f;

	private BaseCharacterUnit caster;
	private float damageMultiplier = 1f;
	private bool isObstaclePenetrate;
	private int maxHits = -1;
	private float travelled;
	private List<BaseGameUnit> hitUnits = new List<BaseGameUnit>();

	public override bool IsWaveMember
	{
		get { return false; }
	}

	public void Init(BaseCharacterUnit caster, float damageMultiplier, bool isObstaclePenetrate, int maxHits)
	{
		this.caster = caster;
		this.damageMultiplier = damageMultiplier;
		this.isObstaclePenetrate = isObstaclePenetrate;
		this.maxHits = maxHits;
	}

	void Update()
	{
		float step = speed * Time.deltaTime;
		transform.position += Vector3.forward * step;
		travelled += step;

		if (travelled >= range)
		{
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter(Collider other)
	{
		BaseGameUnit otherUnit = other.gameObject.GetComponent<BaseGameUnit>();
		if (otherUnit == null || caster == null || hitUnits.Contains(otherUnit))
		{
			return;
		}

		OpponentUnit opponent = otherUnit as OpponentUnit;
		if (opponent != null && !opponent.IsDead)
		{
			hitUnits.Add(otherUnit);

			AttackInfo attackInfo = new AttackInfo();
			int damage = Mathf.CeilToInt(caster.GetAttackPower(opponent, ref attackInfo, true) * damageMultiplier);
			opponent.TakeDamage(caster, damage, caster.Element, attackInfo, true);

			if (maxHits >= 0 && hitUnits.Count >= maxHits)
			{
				Destroy(gameObject);
			}
		}
		else if (otherUnit is IObstacle && !isObstaclePenetrate)
		{
			hitUnits.Add(otherUnit);

			IDestructible obstacle = otherUnit as IDestructible;
			if (obstacle != null)
			{
				obstacle.TakeDamage(caster, 0, caster.Element, new AttackInfo(), true);
			}

			Destroy(gameObject);
		}
	}
}

using System.Collections.Generic;

/// <summary>
/// An enemy from the CMS (enemies): its look, element, tribe, fighting habits and base stats.
/// </summary>
public class EnemyInfoVO
{
	public string id;
	public string src;
	public ElementalTypes element_type;
	public EnemyTribe enemy_tribe;
	public DamageType damage_type;
	public int attack_order;
	/// <summary>
	/// JSON with an attack_sequence, read by ActionPattern.
	/// </summary>
	public string attack_patterns;
	public int slots;
	public int witch_heal_normal;
	public int witch_heal_boss;
	public string element_ability;
	/// <summary>
	/// Comma-separated ability ids the enemy has unless its unit names others.
	/// </summary>
	public string abilities;
	public int hitpoints;
	public int physical_attack;
	public int magical_attack;
	public int physical_defense;
	public int magical_defense;

	private ElementAbilityVO elementAbility;

	public ElementAbilityVO ElementAbility
	{
		get
		{
			if (elementAbility == null && !string.IsNullOrEmpty(element_ability))
			{
				elementAbility = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.element_abilities.Find(x => x.id == element_ability);
			}
			return elementAbility;
		}
	}

	public Stats BaseStats
	{
		get { return new Stats(hitpoints, physical_attack, magical_attack, physical_defense, magical_defense, damage_type); }
	}

	/// <summary>
	/// The enemy as a fighter of a level: its stats scaled field by field by the level's
	/// multiplier. Null when the CMS has no such enemy.
	/// </summary>
	public static OpponentCharacter GetEnemyCharacter(string id, StatsModifier statsModifier)
	{
		EnemyInfoVO enemyInfo = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.enemies.Find(enemy => enemy.id == id);
		if (enemyInfo == null)
		{
			ConsoleLog.LogErrorFormat("EnemyInfoVO.GetEnemyCharacter : enemy {0} is not found.", id);
			return null;
		}

		OpponentCharacter character = new OpponentCharacter();
		character.enemyInfoVO = enemyInfo;
		character.abilities = enemyInfo.abilities;
		Stats stats = enemyInfo.BaseStats;
		if (statsModifier != null)
		{
			stats = stats * statsModifier;
		}
		stats.damageType = enemyInfo.damage_type;
		character.stats = stats;
		return character;
	}

	/// <summary>
	/// The enemies of the ids the CMS knows, in the order given.
	/// </summary>
	public static List<OpponentCharacter> GetEnemyCharacterList(List<string> ids, StatsModifier statsModifier)
	{
		List<OpponentCharacter> result = new List<OpponentCharacter>();
		if (ids == null)
		{
			return result;
		}
		foreach (string id in ids)
		{
			OpponentCharacter character = GetEnemyCharacter(id, statsModifier);
			if (character != null)
			{
				result.Add(character);
			}
		}
		return result;
	}
}

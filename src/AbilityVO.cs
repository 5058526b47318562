/*
 * Holds one ability as the CMS defines it and derives behaviour flags from it. Role sorts every
 * ActionType into one of five roles, and the Is and Can checks read Role or short action lists.
 * GetAOEParts and SideEffects parse their string fields on first use and keep the result. Name and
 * Description look up localized words by this ability's id, and GetAbilityList resolves
 * comma-separated ids against the loaded CMS abilities.
 */
using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// An ability from the CMS (abilities): what it does (action), to whom (target, target_pattern),
/// when and how long. Field names match the CMS keys; enums come as their numbers.
/// </summary>
public class AbilityVO
{
	public enum AbilityType
	{
		None,
		Active,
		Passive
	}

	/// <summary>
	/// Enums come from the CMS as numbers, so a member inserted in the middle renumbers every later
	/// one. A new member also falls to Attack in Role and to false in the other switches until it
	/// is listed there.
	/// </summary>
	public enum ActionType
	{
		None,
		AreaAttack,
		HPAddition,
		HPReduction,
		MaxHPAddition,
		MaxHPReduction,
		AttackAddition,
		AttackReduction,
		MaxAttackAddition,
		MaxAttackReduction,
		DefenseAddition,
		DefenseReduction,
		MaxDefenseAddition,
		MaxDefenseReduction,
		DamageOutputAddition,
		DamageOutputReduction,
		DamageInputAddition,
		DamageInputReduction,
		CriticalChanceAddition,
		CriticalChanceReduction,
		CriticalDamageAddition,
		CriticalDamageReduction,
		BlockChanceAddition,
		BlockChanceReduction,
		BlockDamageAddition,
		BlockDamageReduction,
		PoisonDamageAddition,
		BurnDamageAddition,
		HealPotencyAddition,
		HealPotencyReduction,
		TargetWeightAddition,
		TargetWeightReduction,
		DefenseIgnore,
		Taunt,
		Revive,
		Dispel,
		Cleanse,
		Stun,
		Freeze,
		Silence,
		Blind,
		Poison,
		Burn,
		Disease,
		StunImmunity,
		FreezeImmunity,
		SilenceImmunity,
		BlindImmunity,
		PoisonImmunity,
		BurnImmunity,
		DiseaseImmunity,
		AttackReductionImmunity,
		DefenseReductionImmunity,
		DispelImmunity,
		DebuffImmunity
	}

	public enum DamageType
	{
		None,
		Physical,
		Magical,
		AOE,
		SingleTarget,
		Fire,
		Water,
		Wood,
		Any
	}

	public enum TargetType
	{
		None,
		AlliesSelf,
		AlliesArea,
		AlliesRandom,
		AlliesLowestHP,
		EnemiesArea,
		EnemyLocked,
		EnemyRandom,
		EnemiesHit
	}

	public enum AnimationType
	{
		Cast,
		Passive,
		StrongAttack
	}

	public enum WhenToApply
	{
		BeforeHit,
		OnHit
	}

	public enum ActionValueType
	{
		Numeric,
		Percentage,
		PercentFromOriginal
	}

	public enum AbilityRole
	{
		Attack,
		Debuff,
		DefenseBuff,
		Heal,
		OffenseBuff
	}

	public string id;
	public AbilityType type;
	public ActionType action;
	public ActionValueType action_value_type;
	public float actionValue;
	public DamageType damage_type;
	public TargetType target;
	/// <summary>
	/// JSON array of AOEPart, read by GetAOEParts; null when the ability has no area.
	/// </summary>
	public string target_pattern;
	public WhenToApply when_to_apply;
	public AnimationType animation_type;
	public int turn_duration;
	public float successChance;
	public int ai_decision_weight;
	public int cooldown;
	public string ability_src;
	public string buff_src;
	/// <summary>
	/// Comma-separated ids of the abilities applied along with this one.
	/// </summary>
	public string side_effects;

	private AOEPart[] aoeParts;
	private List<AbilityVO> sideEffects;

	public string Name
	{
		// Falls back to the id when the CMS has no name word for this ability.
		get { return GetWord(CSharpSingleton<CMSinfoService>.Instance.cmsInfo.abilities_name, id); }
	}

	public string Title
	{
		// For an Active ability this looks up the key "ability_type_active", with "Active" as the
		// fallback.
		get { return Util.GetWord("ability_type_" + type.ToString().ToLower(), type.ToString()); }
	}

	public string Description
	{
		// Falls back to an empty string when no description word matches this id.
		get { return GetWord(CSharpSingleton<CMSinfoService>.Instance.cmsInfo.abilities_description, string.Empty); }
	}

	private string GetWord(List<WordVO> words, string defaultWord)
	{
		if (words == null)
		{
			return defaultWord;
		}
		// Matches on this ability's id, and the first match wins. The word is taken in the game's
		// current locale.
		WordVO word = words.Find(w => w.id == id);
		return word != null ? word.GetWord(ClientSetting.Instance.GetGameLocale()) : defaultWord;
	}

	public string GetAbilitySrc()
	{
		return ability_src;
	}

	public string GetBuffSrc()
	{
		return buff_src;
	}

	public AOEPart[] GetAOEParts()
	{
		// Parsed at most once, after which the cached array is returned. When target_pattern is
		// null or empty nothing is parsed and null comes back.
		if (aoeParts == null && !string.IsNullOrEmpty(target_pattern))
		{
			aoeParts = JsonMapper.ToObject<AOEPart[]>(target_pattern);
		}
		return aoeParts;
	}

	public List<AbilityVO> SideEffects
	{
		get
		{
			if (sideEffects == null)
			{
				// GetAbilityList never returns null, so the first read fixes the list. A read made
				// before the CMS abilities are loaded caches an empty list.
				sideEffects = GetAbilityList(side_effects);
			}
			return sideEffects;
		}
	}

	public AbilityRole Role
	{
		get
		{
			// Only None and AreaAttack reach the default Attack. DamageInputAddition counts as
			// Debuff and DamageInputReduction as DefenseBuff, the reverse of the other
			// Addition/Reduction pairs.
			switch (action)
			{
			case ActionType.HPAddition:
			case ActionType.MaxHPAddition:
			case ActionType.HealPotencyAddition:
			case ActionType.Revive:
			case ActionType.Cleanse:
				return AbilityRole.Heal;

			case ActionType.AttackAddition:
			case ActionType.MaxAttackAddition:
			case ActionType.DamageOutputAddition:
			case ActionType.CriticalChanceAddition:
			case ActionType.CriticalDamageAddition:
			case ActionType.PoisonDamageAddition:
			case ActionType.BurnDamageAddition:
			case ActionType.DefenseIgnore:
				return AbilityRole.OffenseBuff;

			case ActionType.DefenseAddition:
			case ActionType.MaxDefenseAddition:
			case ActionType.DamageInputReduction:
			case ActionType.BlockChanceAddition:
			case ActionType.BlockDamageAddition:
			case ActionType.TargetWeightAddition:
			// Both TargetWeight actions, addition and reduction, count as DefenseBuff.
			case ActionType.TargetWeightReduction:
			case ActionType.Taunt:
			case ActionType.StunImmunity:
			case ActionType.FreezeImmunity:
			case ActionType.SilenceImmunity:
			case ActionType.BlindImmunity:
			case ActionType.PoisonImmunity:
			case ActionType.BurnImmunity:
			case ActionType.DiseaseImmunity:
			case ActionType.AttackReductionImmunity:
			case ActionType.DefenseReductionImmunity:
			case ActionType.DispelImmunity:
			case ActionType.DebuffImmunity:
				return AbilityRole.DefenseBuff;

			case ActionType.HPReduction:
			case ActionType.MaxHPReduction:
			case ActionType.AttackReduction:
			case ActionType.MaxAttackReduction:
			case ActionType.DefenseReduction:
			case ActionType.MaxDefenseReduction:
			case ActionType.DamageOutputReduction:
			case ActionType.DamageInputAddition:
			case ActionType.CriticalChanceReduction:
			case ActionType.CriticalDamageReduction:
			case ActionType.BlockChanceReduction:
			case ActionType.BlockDamageReduction:
			case ActionType.HealPotencyReduction:
			case ActionType.Dispel:
			case ActionType.Stun:
			case ActionType.Freeze:
			case ActionType.Silence:
			case ActionType.Blind:
			case ActionType.Poison:
			case ActionType.Burn:
			case ActionType.Disease:
				return AbilityRole.Debuff;
			}
			return AbilityRole.Attack;
		}
	}

	public bool IsHeal()
	{
		return Role == AbilityRole.Heal;
	}

	public bool IsOffenseBuff()
	{
		return Role == AbilityRole.OffenseBuff;
	}

	public bool IsDefenseBuff()
	{
		return Role == AbilityRole.DefenseBuff;
	}

	public bool IsDebuff()
	{
		return Role == AbilityRole.Debuff;
	}

	/// <summary>
	/// Helps its target: heals and both kinds of buff. Stat changes of other abilities count down.
	/// </summary>
	public bool IsBuff()
	{
		// Read once into a local, since Role runs its switch on every access.
		AbilityRole role = Role;
		// None and AreaAttack map to Attack, so they are neither buffs nor debuffs.
		return role == AbilityRole.Heal || role == AbilityRole.OffenseBuff || role == AbilityRole.DefenseBuff;
	}

	/// <summary>
	/// Changes a maximum stat once, when the level starts.
	/// </summary>
	public bool IsOneTimeAbility()
	{
		// True only for the six Max stat actions, additions and reductions alike.
		switch (action)
		{
		case ActionType.MaxHPAddition:
		case ActionType.MaxHPReduction:
		case ActionType.MaxAttackAddition:
		case ActionType.MaxAttackReduction:
		case ActionType.MaxDefenseAddition:
		case ActionType.MaxDefenseReduction:
			return true;
		}
		return false;
	}

	public bool IsStatusEffect()
	{
		switch (action)
		{
		case ActionType.Stun:
		case ActionType.Freeze:
		case ActionType.Silence:
		case ActionType.Blind:
		case ActionType.Poison:
		case ActionType.Burn:
		case ActionType.Disease:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Its effect keeps playing on the unit for as long as it lasts.
	/// </summary>
	public bool IsEffectLoop()
	{
		// Poison with turn_duration 3 loops, and the same with 0 does not. Taunt with 2 loops
		// although it is not a status effect.
		return (IsStatusEffect() || action == ActionType.Taunt) && turn_duration > 0;
	}

	public bool ShouldShowFeedback()
	{
		// Any non-empty buff_src counts; its value is not checked here.
		return !string.IsNullOrEmpty(buff_src);
	}

	public bool CanBeDispelled()
	{
		// Together with CanBeCleansed, this means an ability with the Attack role can be neither
		// dispelled nor cleansed.
		return IsBuff();
	}

	public bool CanBeCleansed()
	{
		return IsDebuff();
	}

	/// <summary>
	/// The CMS abilities named by a comma-separated list of ids, in that order; unknown ids are
	/// left out.
	/// </summary>
	public static List<AbilityVO> GetAbilityList(string abilityIds)
	{
		List<AbilityVO> result = new List<AbilityVO>();
		// Null or empty input gives an empty list and logs no warning.
		if (string.IsNullOrEmpty(abilityIds))
		{
			return result;
		}

		CMSinfoVO cmsInfo = CSharpSingleton<CMSinfoService>.Instance.cmsInfo;
		// Without loaded CMS abilities the result is empty and nothing is logged.
		if (cmsInfo == null || cmsInfo.abilities == null)
		{
			return result;
		}

		// "a1, a2,,a3" splits into "a1", " a2" and "a3": the empty piece between the commas is
		// dropped, and Trim below turns " a2" into "a2". A piece of only spaces survives the split
		// and is looked up after trimming.
		foreach (string abilityId in abilityIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string trimmedId = abilityId.Trim();
			// Each id is looked up on its own, so a repeated id adds the same ability twice. The
			// first match in the CMS list is used.
			AbilityVO ability = cmsInfo.abilities.Find(a => a.id == trimmedId);
			if (ability != null)
			{
				result.Add(ability);
			}
			else
			{
				// A missing id is logged and skipped, so the result can be shorter than the id
				// list.
				ConsoleLog.LogWarningFormat("AbilityVO.GetAbilityList : ability {0} is not found.", trimmedId);
			}
		}
		return result;
	}
}

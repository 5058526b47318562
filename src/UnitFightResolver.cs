using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Carries out one unit's action in a fight turn. The action type is chosen before the turn (by
/// SkillSelectAI for opponents and auto-combat, or in Prepare from the ability button for heroes),
/// and DoResolve plays it: an attack on the locked target and the slots its element ability or area
/// attack reaches, a cast of the active abilities, a special attack scene, or collecting an item.
/// Damage lands when the unit's feedback reports its hit. Every DoResolve ends by reporting the unit
/// to the FightResolver, which moves the fight on once every unit has reported.
/// </summary>
public class UnitFightResolver : MonoBehaviour
{
	public int elementalAbilitiesUsed;

	/// <summary>
	/// A feedback that never reports its end is given up after this many seconds, so one broken
	/// animation cannot stall the fight.
	/// </summary>
	public float maxActionDuration = 15f;

	private BaseCharacterUnit unit;
	private FightActionType currentActionType = FightActionType.Idle;
	private bool actionPerformed;

	private FightResolver fightResolver;
	private TeamBoardController targetBoard;
	private CastAbilityView castAbilityView;

	private SelfDestroy pickupFx;
	private Transform fxContainer;
	private GameplaySoundController soundController;

	public FightActionType actionType
	{
		get { return currentActionType; }
	}

	/// <summary>
	/// True when the unit has nothing to do, or did nothing in the turn just resolved.
	/// </summary>
	public bool IsIdle
	{
		get { return currentActionType == FightActionType.Idle; }
	}

	/// <summary>
	/// A unit that casts its active ability this turn takes the role of that ability; every other
	/// unit is an attacker.
	/// </summary>
	public AbilityVO.AbilityRole PositioningRole
	{
		get
		{
			if ((currentActionType == FightActionType.Ability || currentActionType == FightActionType.Cast) && unit.HasActiveAbility())
			{
				AbilityVO ability = unit.GetActiveAbilities()[0].AbilityInfo;
				if (ability.IsHeal())
				{
					return AbilityVO.AbilityRole.Heal;
				}
				if (ability.IsDebuff())
				{
					return AbilityVO.AbilityRole.Debuff;
				}
				if (ability.IsDefenseBuff())
				{
					return AbilityVO.AbilityRole.DefenseBuff;
				}
				if (ability.IsOffenseBuff())
				{
					return AbilityVO.AbilityRole.OffenseBuff;
				}
			}

			return AbilityVO.AbilityRole.Attack;
		}
	}

	void Awake()
	{
		unit = GetComponent<BaseCharacterUnit>();
	}

	/// <summary>
	/// Heroes get the pickup effect shown where they collect an item.
	/// </summary>
	public void Init(SelfDestroy pickupFx, Transform fxContainer)
	{
		this.pickupFx = pickupFx;
		this.fxContainer = fxContainer;
	}

	/// <summary>
	/// Opponents get the sound controller for the sounds of their summons.
	/// </summary>
	public void SetSoundController(GameplaySoundController soundController)
	{
		this.soundController = soundController;
	}

	/// <summary>
	/// Called for every unit at the start of its side's action: targetBoard is the board it acts
	/// against and ownBoard its own. Heroes decide their action here; opponents keep the one
	/// SkillSelectAI set, except that their special attack is the special-attack step of their
	/// pattern: an attack on that step once it is ready is a special attack, and any other is a
	/// plain attack.
	/// </summary>
	public void Prepare(FightResolver fightResolver, TeamBoardController targetBoard, TeamBoardController ownBoard, CastAbilityView castAbilityView)
	{
		this.fightResolver = fightResolver;
		this.targetBoard = targetBoard;
		this.castAbilityView = castAbilityView;

		PlayerCharacterUnit player = unit as PlayerCharacterUnit;
		if (player != null)
		{
			DecidePlayerAction(player);
		}
		else if (currentActionType == FightActionType.Attack || currentActionType == FightActionType.SpecialAttack)
		{
			SetActionType(unit.CanAttack() && unit.GetPendingAction().type == FightActionType.SpecialAttack ? FightActionType.SpecialAttack : FightActionType.Attack);
		}
	}

	public void SetActionType(FightActionType actionType)
	{
		currentActionType = actionType;
	}

	/// <summary>
	/// Picks the action of the unit's first active ability: a strong attack plays the special
	/// attack scene, a cast ability is an Ability for heroes and a Cast for opponents, anything else
	/// is a plain attack.
	/// </summary>
	public void SetAbilityActiontype()
	{
		List<AbilityGameplayTO> abilities = unit.GetActiveAbilities();
		if (abilities.IsNullOrEmpty())
		{
			SetActionType(FightActionType.Attack);
			return;
		}

		AbilityGameplayTO ability = abilities[0];
		if (ability.IsSpecialAttack())
		{
			SetActionType(FightActionType.SpecialAttack);
		}
		else if (ability.IsCastType())
		{
			SetActionType(unit is PlayerCharacterUnit ? FightActionType.Ability : FightActionType.Cast);
		}
		else
		{
			SetActionType(FightActionType.Attack);
		}
	}

	public IEnumerator DoResolve()
	{
		actionPerformed = false;

		if (unit.IsDead)
		{
			currentActionType = FightActionType.Idle;
		}

		switch (currentActionType)
		{
			case FightActionType.Attack:
				yield return StartCoroutine(DoAttackAction());
				break;
			case FightActionType.Ability:
			case FightActionType.Cast:
				yield return StartCoroutine(DoCastAction());
				break;
			case FightActionType.SpecialAttack:
				yield return StartCoroutine(DoSpecialAttackAction());
				break;
			case FightActionType.Collect:
				yield return StartCoroutine(DoCollectAction());
				break;
		}

		if (!actionPerformed)
		{
			currentActionType = FightActionType.Idle;
		}

		fightResolver.ReportUnitFightResolved(unit);
	}

	void DecidePlayerAction(PlayerCharacterUnit player)
	{
		if (player.IsDead || player.IsStunned() || player.IsFrozen())
		{
			SetActionType(FightActionType.Idle);
		}
		else if (player.AbilityButton != null && player.AbilityButton.isActivated && player.HasActiveAbility() && !player.IsUnableToCast())
		{
			SetAbilityActiontype();
		}
		else if (player.LockedTargetUnit is ICollectible)
		{
			SetActionType(FightActionType.Collect);
		}
		else
		{
			SetActionType(FightActionType.Attack);
		}
	}

	#region Attack

	/// <summary>
	/// An opponent acts once, when its attack pattern is ready; its pattern may make it cast a war
	/// cry or summon instead. A hero attacks once per move it has left, so extra moves give extra
	/// attacks while a target remains.
	/// </summary>
	IEnumerator DoAttackAction()
	{
		OpponentUnit opponent = unit as OpponentUnit;
		if (opponent != null)
		{
			if (!opponent.CanAttack())
			{
				yield break;
			}

			ActionPatternItem patternAction = opponent.GetPendingAction();
			if (patternAction != null && patternAction.type == FightActionType.Cast)
			{
				yield return StartCoroutine(PlayAction(unit.animationController.PlayCast, () => ApplyPatternAction(opponent, patternAction)));
				actionPerformed = true;
				yield break;
			}

			if (HasAttackTarget())
			{
				yield return StartCoroutine(PlayAction(unit.animationController.PlayDash, ApplyAttack));
				actionPerformed = true;
			}
			yield break;
		}

		while (unit.CanAttack() && HasAttackTarget())
		{
			int movesLeft = unit.MovesLeft;
			yield return StartCoroutine(PlayAction(unit.animationController.PlayDash, ApplyAttack));
			actionPerformed = true;

			// A feedback that never reported a hit spent no move; stop rather than repeat forever.
			if (unit.MovesLeft >= movesLeft)
			{
				break;
			}
		}
	}

	bool HasAttackTarget()
	{
		UnitSlot targetSlot = unit.LockedTargetSlot;
		if (targetSlot == null)
		{
			return false;
		}

		if (IsAliveTarget(targetSlot.ContentUnit))
		{
			return true;
		}

		foreach (UnitSlot slot in GetAffectedSlots(targetSlot))
		{
			if (IsAliveTarget(slot.ContentUnit))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// One hit of the unit's attack: the unit in the locked slot takes a direct hit, every other unit
	/// in the slots reached by the area attack or element ability takes an indirect one, each unit
	/// once however many slots it fills. An element ability hitting a unit of the attacker's element
	/// is an element combo and strengthens the indirect hits by the ability's multiplier. Spends one
	/// move.
	/// </summary>
	void ApplyAttack()
	{
		UnitSlot targetSlot = unit.LockedTargetSlot;
		if (targetSlot == null)
		{
			return;
		}

		PlayerCharacterUnit player = unit as PlayerCharacterUnit;
		int damageBefore = player != null ? player.totalDamage : 0;

		List<UnitSlot> affectedSlots = GetAffectedSlots(targetSlot);
		bool usesElementAbility = !unit.HasAreaAttackAbility() && unit.ElementAbility != null;

		if (usesElementAbility)
		{
			ApplyElementComboMultiplier(targetSlot);
		}

		List<IDestructible> hitUnits = new List<IDestructible>();

		BaseGameUnit directTarget = targetSlot.ContentUnit;
		if (IsAliveTarget(directTarget))
		{
			IDestructible destructible = (IDestructible)directTarget;
			Hit(destructible, true, false);
			hitUnits.Add(destructible);
		}

		foreach (UnitSlot slot in affectedSlots)
		{
			BaseGameUnit slotUnit = slot.ContentUnit;
			if (!IsAliveTarget(slotUnit))
			{
				continue;
			}

			IDestructible destructible = (IDestructible)slotUnit;
			if (hitUnits.Contains(destructible))
			{
				continue;
			}

			Hit(destructible, false, usesElementAbility);
			hitUnits.Add(destructible);
		}

		if (usesElementAbility && affectedSlots.Count > 0)
		{
			elementalAbilitiesUsed++;
			unit.RaiseOnElementAbility(targetSlot, affectedSlots);
		}

		unit.SpendMove();

		if (player != null)
		{
			fightResolver.damage += player.totalDamage - damageBefore;
		}
	}

	/// <summary>
	/// Characters take the unit's full attack; graves and rocks, which have no stats to defend with,
	/// take its plain attack stat.
	/// </summary>
	void Hit(IDestructible target, bool isDirectHit, bool isElementalAbility)
	{
		if (target is BaseCharacterUnit)
		{
			unit.DoAttack(target, isDirectHit, isElementalAbility);
			return;
		}

		Stats stats = unit.UnitStats;
		int damage = unit.DamageType == DamageType.Magical ? stats.magicalAttack : stats.physicalAttack;
		target.TakeDamage(unit, damage, unit.Element, new AttackInfo(), isDirectHit);
	}

	void ApplyElementComboMultiplier(UnitSlot targetSlot)
	{
		float multiplier = unit.ElementAbility.GetAttackMultiplier(targetBoard, targetSlot.Position, unit);
		if (multiplier != 1f)
		{
			AttackIncreaseModifier modifier = new AttackIncreaseModifier();
			modifier.SetDamageMultiplier(multiplier);
			unit.AddElementAbilityModifier(modifier);
		}
	}

	List<UnitSlot> GetAffectedSlots(UnitSlot targetSlot)
	{
		return fightResolver.matchmaker.GetAffectedSlots(unit, targetSlot);
	}

	static bool IsAliveTarget(BaseGameUnit target)
	{
		if (!(target is IDestructible))
		{
			return false;
		}

		BaseCharacterUnit character = target as BaseCharacterUnit;
		if (character != null)
		{
			return !character.IsDead;
		}

		GraveUnit grave = target as GraveUnit;
		if (grave != null)
		{
			return !grave.IsDead;
		}

		return true;
	}

	#endregion

	#region Opponent pattern

	/// <summary>
	/// A pattern step with a summon id calls that many minions onto free slots of the wave; a war
	/// cry step gives every living opponent of the wave the war cry for the step's duration. Either
	/// spends the opponent's move.
	/// </summary>
	void ApplyPatternAction(OpponentUnit opponent, ActionPatternItem patternAction)
	{
		BaseWave wave = fightResolver.waveController.GetCurrentWave();

		if (!string.IsNullOrEmpty(patternAction.summon_unit_id))
		{
			for (int i = 0; i < Mathf.Max(1, patternAction.amount) && wave.board.HasEmptySlot(); i++)
			{
				wave.SpawnUnit(patternAction.summon_unit_id, null, opponent);
			}

			if (soundController != null)
			{
				soundController.PlaySpawnSkeleton();
			}
		}

		if (patternAction.ability == PassiveAbilityTypes.WarCry)
		{
			foreach (OpponentUnit ally in wave.GetOpponentUnits())
			{
				if (ally.IsDead)
				{
					continue;
				}

				ally.SetWarCry(true, patternAction.damage_multiplier, patternAction.duration);
				WarCryAttackModifier modifier = new WarCryAttackModifier();
				modifier.init(ally);
				ally.AddElementAbilityModifier(modifier);
			}
		}

		unit.SpendMove();
	}

	#endregion

	#region Abilities

	/// <summary>
	/// Plays the cast view; when the unit's model has no cast feedback to apply the abilities during
	/// the view, they are applied here. The ability then goes on cooldown.
	/// </summary>
	IEnumerator DoCastAction()
	{
		if (!unit.HasActiveAbility() || unit.IsUnableToCast())
		{
			yield break;
		}

		bool hasCastFeedback = unit.animationController.castFeedback != null;

		yield return StartCoroutine(castAbilityView.Init(unit));

		if (!hasCastFeedback)
		{
			yield return StartCoroutine(ApplyActiveAbilities());
		}

		unit.CooldownController.EnableCooldown();
		actionPerformed = true;
	}

	/// <summary>
	/// The hit of the special attack scene strikes the locked target and the area of the unit's
	/// area attack, and applies its other active abilities.
	/// </summary>
	IEnumerator DoSpecialAttackAction()
	{
		if (!unit.HasActiveAbility() || unit.LockedTargetSlot == null || fightResolver.specialAttackScene == null)
		{
			SetActionType(FightActionType.Attack);
			yield return StartCoroutine(DoAttackAction());
			yield break;
		}

		yield return StartCoroutine(fightResolver.specialAttackScene.PerformSpecialAttack(unit, OnSpecialAttackHit, null));

		unit.CooldownController.EnableCooldown();
		actionPerformed = true;
	}

	void OnSpecialAttackHit()
	{
		ApplyAttack();
		StartCoroutine(ApplyActiveAbilities());
	}

	/// <summary>
	/// Gives every unit that an active ability reaches a copy of that ability and applies them, as a
	/// cast feedback does. Area attacks, on-hit and one-time abilities are left out: they act through
	/// the attack itself or at team setup.
	/// </summary>
	IEnumerator ApplyActiveAbilities()
	{
		AbilityController abilityController = castAbilityView.abilityController;
		List<BaseCharacterUnit> receivers = new List<BaseCharacterUnit>();

		foreach (AbilityGameplayTO ability in unit.GetActiveAbilities())
		{
			if (ability.AbilityInfo.IsOneTimeAbility() || ability.IsOnHitType() || ability.AbilityInfo.action == AbilityVO.ActionType.AreaAttack)
			{
				continue;
			}

			List<UnitSlot> affectedSlots = abilityController.GetAffectedSlots(unit, ability);
			foreach (BaseCharacterUnit receiver in abilityController.GetAffectedUnits(affectedSlots, ability, true))
			{
				if (!receivers.Contains(receiver))
				{
					receiver.BuffController.buffs.Clear();
					receiver.BuffController.feedbackBuffs.Clear();
					receivers.Add(receiver);
				}

				receiver.BuffController.AddBuff(ability);
			}
		}

		if (receivers.Count == 0)
		{
			yield break;
		}

		abilityController.ApplyAbilities(receivers);
		yield return StartCoroutine(abilityController.ApplyFeedbacks(receivers));
	}

	#endregion

	#region Collect

	IEnumerator DoCollectAction()
	{
		ICollectible collectible = unit.LockedTargetUnit as ICollectible;
		if (collectible == null || collectible.IsCollected())
		{
			SetActionType(FightActionType.Attack);
			yield return StartCoroutine(DoAttackAction());
			yield break;
		}

		yield return StartCoroutine(PlayAction(unit.animationController.PlayCollect, Collect));
		unit.SpendMove();
		actionPerformed = true;
	}

	void Collect()
	{
		BaseGameUnit target = unit.LockedTargetUnit;
		ICollectible collectible = target as ICollectible;
		if (collectible == null || collectible.IsCollected())
		{
			return;
		}

		Vector3 position = target.transform.position;
		collectible.AddToCharacter(unit);

		if (pickupFx != null)
		{
			SelfDestroy fx = Util.CreatePrefab<SelfDestroy>(pickupFx, fxContainer, true);
			fx.transform.position = position;
		}
	}

	#endregion

	/// <summary>
	/// Starts an animation whose feedback reports hits and an end, runs onHit on every hit, and
	/// waits for the end. The unit is put back to idle afterwards, so the next action starts from a
	/// fresh state.
	/// </summary>
	IEnumerator PlayAction(System.Action play, System.Action onHit)
	{
		UnitAnimationController animationController = unit.animationController;
		bool ended = false;

		UnitAnimationController.OnAttackHitHandler hitHandler = delegate (UnitAnimationController sender)
		{
			onHit();
		};
		UnitAnimationController.OnActionEndedHandler endHandler = delegate (UnitAnimationController sender, UnitAnimationStates endedState)
		{
			ended = true;
		};

		animationController.OnActionHit += hitHandler;
		animationController.OnActionEnded += endHandler;

		play();

		float waited = 0f;
		while (!ended && waited < maxActionDuration)
		{
			waited += Time.deltaTime;
			yield return null;
		}

		if (!ended)
		{
			ConsoleLog.LogWarning("[UnitFightResolver] " + unit.name + " action did not end in time");
		}

		animationController.OnActionHit -= hitHandler;
		animationController.OnActionEnded -= endHandler;

		if (!unit.IsDead)
		{
			animationController.PlayIdle();
		}
	}
}

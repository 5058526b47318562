/*
 * Runs one enemy unit in a wave, from setup through attacks, death and revival. Init copies the
 * enemy info, slot size and damage type, and feeds the attack patterns into actionPattern. The
 * action pattern then supplies the attack damage, the countdown and the attack readiness, and
 * EndTurn moves it on. When the unit dies, it kills its minions, destroys its magic orbs and
 * clears its buff icons. A death by damage also puts the unit on the waves controller's dead list,
 * which Revive uses to respawn it on the current wave's board. actionPattern and
 * BuffIconController must be assigned before Init, death or buff calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///  OpponentUnit
/// </summary>
public class OpponentUnit : BaseCharacterUnit, IHealthChanged
{
    /// <summary>
    /// Created on the first AddChest call, so it can be null until then.
    /// </summary>
    public List<ChestReward> chests;
    private EnemyInfoVO enemyInfoVO;
    private UnitInfoVO unitInfo;
    private WavesController wavesController;
    private int attackCountDown;
    private bool isBerserk;
    private bool hasWarCry;
    private float warCryAttackModifier = 1;
    private int warCryDuration;
    private int magicBallCount;
    /// <summary>
    /// The cap for magicBallCount: after the third summon, each further call still spawns three
    /// orbs.
    /// </summary>
    private int maxMagicBallCount = 3;
    /// <summary>
    /// Units added through AddMinion, which are killed whenever this unit dies.
    /// </summary>
    private List<OpponentUnit> minions = new List<OpponentUnit>();
    /// <summary>
    /// Orb clones spawned by SummonMagicBall; they are destroyed and the list is cleared on death.
    /// </summary>
    public List<GameObject> magicBalls = new List<GameObject>();
    private BuffIconController buffIconController;

    public BuffIconController BuffIconController
    {
        set
        {
            buffIconController = value;
        }
        get
        {
            return buffIconController;
        }
    }

    /// <summary>
    /// The current pattern action's damage replaces the base attack power; the base value is used
    /// only when there is no current action.
    /// </summary>
    protected override int? PatternAttackPower
    {
        get
        {
            ActionPatternItem action = actionPattern.GetCurrentAction();
            if (action != null)
            {
                return action.damage;
            }

            return base.PatternAttackPower;
        }
    }

    public ActionPattern actionPattern;

    public EnemyTribe OpponentTribe
    {
        get
        {
            return enemyInfoVO.enemy_tribe;
        }
    }

    public int WitchHealNormal
    {
        get
        {
            return enemyInfoVO.witch_heal_normal;
        }
    }

    public int WitchHealBoss
    {
        get
        {
            return enemyInfoVO.witch_heal_boss;
        }
    }

    public int AttackOrder
    {
        get
        {
            return enemyInfoVO.attack_order;
        }
    }

    public UnitInfoVO UnitInfo
    {
        get
        {
            return unitInfo;
        }
    }

    /// <summary>
    /// Reads the action pattern's countdown.
    /// </summary>
    public int AttackCountDown
    {
        get
        {
            return actionPattern.ActionCountdown;
        }
    }

    public bool IsBerserk
    {
        get
        {
            return isBerserk;
        }
    }

    public float WarCryAttackModifier
    {
        get
        {
            return warCryAttackModifier;
        }
    }

    public int WarCryDuration
    {
        get
        {
            return warCryDuration;
        }
    }

    public bool HasWarCry
    {
        get
        {
            return hasWarCry;
        }
    }

    /// <summary>
    /// If an opponent is collectible, this forces the pickup handler to collect it only when it is
    /// the collector's locked target.
    /// </summary>
    public override bool IsWaveMember
    {
        get
        {
            return true;
        }
    }

    public int MagicBallCount
    {
        get
        {
            return magicBallCount;
        }
    }

    public void Init(
        OpponentCharacter character,
        UnitInfoVO unitInfo,
        ElementalTypes unitElement,
        WavesController wavesController,
        BaseElementAbility elementAbility,
        RendererController rendererController,
        AbilityController abilityController,
        CastAbilityView castAbilityView,
        SpecialAttackSceneController specialAttackSceneController,
        List<PlayerAbilityClusterRO> abilities
    )
    {
        // Passive abilities are passed as null, so an enemy never gets any.
        Init(character.stats, unitElement, null, elementAbility,
            rendererController, abilityController, castAbilityView, specialAttackSceneController, abilities);
        this.unitInfo = unitInfo;
        this.wavesController = wavesController;
        enemyInfoVO = character.enemyInfoVO;

        // A unit always fills at least one slot: slots 0 gives 1, and slots 2 gives 2.
        slotTake = Mathf.Max(1, character.enemyInfoVO.slots);

        // actionPattern is a public field, so it must already be assigned when Init runs.
        actionPattern.Init(this, enemyInfoVO.attack_patterns);
        // Only Physical and Magical are copied, so any other damage type leaves DamageType
        // unchanged.
        if (character.enemyInfoVO.damage_type == DamageType.Physical)
        {
            DamageType = DamageType.Physical;
        }
        else if (character.enemyInfoVO.damage_type == DamageType.Magical)
        {
            DamageType = DamageType.Magical;
        }
    }

    public void AddMinion(OpponentUnit unit)
    {
        minions.Add(unit);
    }

    /// <summary>
    /// The list is not emptied, so a second death call runs InstantDead on the same minions again.
    /// </summary>
    private void KillMinions()
    {
        foreach (var unit in minions)
        {
            unit.InstantDead();
        }
    }

    private void DestroyMagicBalls()
    {
        foreach (var magicBall in magicBalls)
        {
            GameObject.Destroy(magicBall);
        }
        // Clearing the list means a later call does not destroy the same objects again.
        magicBalls.Clear();
    }

    public void SetBerserk(bool value)
    {
        isBerserk = value;
    }

    /// <summary>
    /// Calling it with only false also resets the modifier to 1 and the duration to 0.
    /// </summary>
    public void SetWarCry(bool value, float attackModifier = 1, int duration = 0)
    {
        hasWarCry = value;
        warCryAttackModifier = attackModifier;
        warCryDuration = duration;
    }

    /// <summary>
    /// Each call spawns magicBallCount new orbs without removing earlier ones, so three calls spawn
    /// 1, 2 and 3 orbs, six in all. The counter rises even when the prefab is null, and
    /// magicBallData needs at least magicBallCount entries.
    /// </summary>
    public void SummonMagicBall(GameObject magicBall, List<MagicBallData> magicBallData)
    {
        magicBallCount++;
        if (magicBall == null)
        {
            ConsoleLog.LogWarning("[UnitAttackProjectileFeedback] missing prefab or parent");
            return;
        }
        

        if (magicBallCount > maxMagicBallCount)
        {
            magicBallCount = maxMagicBallCount;
        }

        for (int i = 0; i < magicBallCount; i++)
        {
            // An orb without a MagicBallController is still kept, but it receives no data.
            GameObject clone = GameObject.Instantiate(magicBall, Util.GetDefaultSpawnPosition(), Quaternion.identity) as GameObject;
            MagicBallController magicBallController = clone.GetComponent<MagicBallController>();
            if (magicBallController != null)
            {
                magicBallController.Init(magicBallData[i]);
            }
            magicBalls.Add(clone);
        }
    }

    public void AddChest(ChestReward chest)
    {
        if (chests == null)
        {
            chests = new List<ChestReward>();
        }
        // Contains uses ChestReward's equality, so a repeated chest is ignored.
        if (!chests.Contains(chest))
        {
            chests.Add(chest);
        }
    }

    public void DecreaseAttackCountDown()
    {
        actionPattern.DoCountdown();
    }

    /// <summary>
    /// Attack power is computed with this unit's modifiers, and the target then applies its own
    /// damage handling.
    /// </summary>
    public override void DoAttack(IDestructible target, bool isDirectHit, bool isElementalAbility = false)
    {
        if (CanAttack())
        {
            AttackInfo attackInfo = new AttackInfo();
            int attackDamage = GetAttackPower(target, ref attackInfo, isDirectHit);
            // A special-attack step's hits are scaled by its damage multiplier.
            ActionPatternItem action = GetPendingAction();
            if (action.type == FightActionType.SpecialAttack)
            {
                attackDamage = (int)(attackDamage * action.damage_multiplier);
            }
            target.TakeDamage(this, attackDamage, Element, attackInfo, isDirectHit);
        }
    }

    public override bool CanAttack()
    {
        // A DarkElf may attack with no moves left; every unit must be alive and have a ready
        // pattern action.
        return (MovesLeft > 0 || OpponentTribe == EnemyTribe.DarkElf) && !IsDead && actionPattern.IsActionReady();
    }

    public override void TakeDamage(IAttackable attacker, int damageAmount, ElementalTypes damageElement, AttackInfo attackSpec, bool isDirectHit)
    {
        base.TakeDamage(attacker, damageAmount, damageElement, attackSpec, isDirectHit);

        // Only a death caused here adds the unit to the dead list that Revive relies on.
        if (IsDead)
        {
            KillMinions();
            DestroyMagicBalls();
            wavesController.AddUnitToDeadList(this);
            buffIconController.RemoveBuffs();
        }
    }

    /// <summary>
    /// Predicts damage after equipment without applying it. With returnMinDamage set, the result is
    /// capped at the remaining HP: 50 HP and 80 damage gives 50.
    /// </summary>
    public int TestDamage(IAttackable attacker, int damageAmount, ElementalTypes damageElement, AttackInfo attackSpec, bool isDirectHit, bool returnMinDamage = true)
    {
        damageAmount = EquipmentTakeDamage(attacker, damageAmount, damageElement);

        if (returnMinDamage)
        {
            return Mathf.Min(CurrentHP, damageAmount);
        }

        return damageAmount;
    }

    /// <summary>
    /// Does the same cleanup as a death by damage, but does not add the unit to the dead list.
    /// </summary>
    public override void InstantDead()
    {
        base.InstantDead();

        KillMinions();
        DestroyMagicBalls();
        buffIconController.RemoveBuffs();
    }

    public override void EndTurn()
    {
        // The current action ends only once its countdown is below 1: a countdown of 0 moves on,
        // while 2 keeps the action.
        if (actionPattern.ActionCountdown < 1)
        {
            actionPattern.EndCurrentAction();
        }
        base.EndTurn();
    }

    public override ActionPatternItem GetPendingAction()
    {
        ActionPatternItem action = null;
        if (actionPattern != null)
        {
            action = actionPattern.GetCurrentAction();
        }
        return action;
    }

    public override void RemoveModifiersByAbility(AbilityGameplayTO ability)
    {
        base.RemoveModifiersByAbility(ability);

        RemoveModifierType removeModifierType = RemoveModifierType.Dispel;
        // A Cleanse ability clears icons in Cleanse mode; every other ability uses Dispel.
        if (ability.AbilityInfo.action == AbilityVO.ActionType.Cleanse)
        {
            removeModifierType = RemoveModifierType.Cleanse;
        }
        buffIconController.RemoveBuffsByAbility(removeModifierType);
    }

    public override void Revive(AbilityGameplayTO ability)
    {
        TeamBoardController board = wavesController.GetCurrentWave().board;
        // A null position means the board has no free spot, so the unit stays on the dead list.
        IntVector2? position = board.GetRandomPosition(this);
        if (position != null)
        {
            wavesController.deadUnitsInWave.Remove(this);
            UnitSlot slot = board.GetSlot(position.Value);
            // The unit is respawned by its enemy id into the chosen slot of the current wave.
            wavesController.GetCurrentWave().SpawnUnit(enemyInfoVO.id, slot, null, ability);
        }
        else
        {
            ConsoleLog.LogWarning("Slot does NOT exist");
        }
    }

    public override string GetSrc()
    {
        return enemyInfoVO.src;
    }

    public override bool HasAreaAttackAbility()
    {
        // Area attacks count only while the resolver is running a special attack.
        return base.HasAreaAttackAbility() && resolver.actionType == FightActionType.SpecialAttack;
    }

    public override void AddBuffIcon(AbilityGameplayTO ability)
    {
        // An ability without buff_src gets no icon.
        if (!ability.AbilityInfo.buff_src.IsNullOrEmpty())
        {
            buffIconController.AddBuff(ability);
        }
    }

    public override void RemoveBuffIcon(AbilityGameplayTO ability)
    {
        buffIconController.RemoveBuff(ability);
    }

    public override void RemoveBuffIcons()
    {
        buffIconController.RemoveBuffs();
    }
}

/*
 * Holds a battle character's health, moves, locked target and every timed modifier, and turns an
 * attack into a damage number. Abilities reach the unit through the Add methods. These file each
 * AbilityGameplayTO into one list per effect kind, usually keep only the stronger of two like
 * effects, and tell the ability controller to show feedback and side effects. GetAttackPower reads
 * those lists on both attacker and defender in a fixed order: attack, defence, damage modifiers,
 * break ice, critical, block, luck, then on-hit abilities. EndTurn ages every list, drops what has
 * expired and rebuilds the snapshot that GetExistingAbilities returns. TakeDamage, HealthRegen and
 * InstantDead change HP and raise the HP-changed and death events.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses must call Init after Awake has run and must supply the abstract source, revive,
/// attack and buff-icon members. Buff state lives only in the lists below. A new effect kind
/// therefore needs an Add method, an expiry call in RemoveExpiredBuffs, and entries in
/// UpdateExistingAbilities, RemoveBuffs and RemoveModifiersByAbility to behave like the others.
/// </summary>
public abstract class BaseCharacterUnit : BaseGameUnit, IAttackable, IDestructible, IHealthChanged
{
    public delegate void OnDeadHandler(BaseCharacterUnit sender);
    public delegate void OnDieAnimationFinishedHandler(BaseCharacterUnit sender);
    public delegate void OnElementAbilityHandler(BaseCharacterUnit sender, UnitSlot target, List<UnitSlot> affectedSlots);
    public delegate void OnStatusChangedHandler(BaseCharacterUnit unit);

    /// <summary>
    /// Raised by TakeDamage, InstantDead and HealthRegen with new HP, old HP, max HP and a signed
    /// delta; assigning CurrentHP directly does not raise it.
    /// </summary>
    public event HPChangedHandler OnHPChanged;
    public event OnStatusChangedHandler OnStatusChanged;
    public event OnDeadHandler OnDead;
    public event OnHPSetHandler OnHPSet;
    /// <summary>
    /// Reuses the death handler signature; raised only from RemoveExpiredElementModifier, and only
    /// when this unit is an OpponentUnit whose war cry modifier has just expired.
    /// </summary>
    public event OnDeadHandler OnWarCryExpired;
    public event OnDieAnimationFinishedHandler OnDieAnimationFinished;
    public event OnElementAbilityHandler OnElementAbility;

    /// <summary>
    /// TakeDamage and HealthRegen keep this between 0 and MaxHP; IsDead treats 0 or less as dead.
    /// </summary>
    private int currentHP;
    private BaseElementAbility elementAbility;
    private BuffController buffController;
    private StatusEffectController statusEffectController;
    private CooldownController cooldownController;
    private RendererController rendererController;
    protected AbilityController abilityController;
    /// <summary>
    /// Flat snapshot of all buff lists, rebuilt by UpdateExistingAbilities at each EndTurn;
    /// modifiers added mid-turn appear only after the next rebuild.
    /// </summary>
    private List<AbilityGameplayTO> existingBuffs = new List<AbilityGameplayTO>();
    public DamageType DamageType;
    public ElementAbilityIndicator elementAbilityIndicator;
    /// <summary>
    /// Changed through the MagicalShield property so that status listeners are told.
    /// </summary>
    private bool magicalShield;
    private UnitStats unitStats;

    /// <summary>
    /// Holds at most one modifier per concrete class (see AddElementAbilityModifier). These run
    /// last in CalculateDamage and are aged in RemoveExpiredElementModifier rather than with the
    /// buff lists.
    /// </summary>
    protected List<AttackModifier> elementAbilityModifiers = new List<AttackModifier>();
    /// <summary>
    /// Filled by AddDamageTakingModifier and aged at turn end alongside the element modifiers.
    /// </summary>
    protected List<AttackModifier> damageTakingModifiers = new List<AttackModifier>();
    /// <summary>
    /// Heal modifiers are appended every time; they do not go through the one-per-kind rule that
    /// AddMoreBeneficial applies to the lists below.
    /// </summary>
    protected List<AbilityGameplayTO> healModifiers = new List<AbilityGameplayTO>();
    /// <summary>
    /// Each of these lists keeps at most one entry per pair of action and damage_type, enforced by
    /// AddMoreBeneficial. Defence, damage input, block chance and block damage are read from the
    /// target during another unit's attack; the rest are read from this unit as attacker.
    /// </summary>
    protected List<AbilityGameplayTO> defenseModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> attackModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> damageOutputModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> damageInputModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> criticalChanceModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> criticalDamageModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> blockChanceModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> blockDamageModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> defenseIgnoreModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> targetWeightModifiers = new List<AbilityGameplayTO>();
    protected List<AbilityGameplayTO> healPotencyModifiers = new List<AbilityGameplayTO>();
    /// <summary>
    /// Read by GetChance on the defending unit; each immunity type sums only the entries whose
    /// action matches it.
    /// </summary>
    public List<AbilityGameplayTO> statusImmunities = new List<AbilityGameplayTO>();
    public List<AbilityGameplayTO> poisonDamageModifiers = new List<AbilityGameplayTO>();
    public List<AbilityGameplayTO> burnDamageModifiers = new List<AbilityGameplayTO>();
    /// <summary>
    /// One entry per action, because AddStatusEffect ignores repeats. Poison and burn entries here
    /// deal their stored damage in ApplyStatusEffects.
    /// </summary>
    protected List<AbilityGameplayTO> statusEffects = new List<AbilityGameplayTO>();
    public List<AbilityGameplayTO> abilities;
    /// <summary>
    /// Single slot rather than a list: the latest taunt replaces any earlier one, and it is aged by
    /// RemoveExpiredTauntModifier.
    /// </summary>
    private AbilityGameplayTO taunt;
    protected List<IEquipment> equipments = new List<IEquipment>();

    /// <summary>
    /// Enum flags passed to Init, kept apart from the passive entries in abilities;
    /// HasPassiveAbility(PassiveAbilityTypes) reads only this list.
    /// </summary>
    protected List<PassiveAbilityTypes> passiveAbilities;
    /// <summary>
    /// Reset to 0 in EndTurn. AddExtraMove lowers it, possibly below 0, which lifts MovesLeft above
    /// MovesPerTurn.
    /// </summary>
    protected int movesUsed;
    /// <summary>
    /// Set by SetLockedTargetSlot; the locked-target properties and SkyDivePosition read it.
    /// </summary>
    protected UnitSlot lockedTargetSlot;
    protected UnitFightResolver resolver;
    public UnitAnimationController animationController;

    private ElementalTypes element;

    public RendererController RendererController
    {
        get { return rendererController; }
    }

    public BuffController BuffController
    {
        get { return buffController; }
    }

    public StatusEffectController StatusEffectController
    {
        get { return statusEffectController; }
    }

    public CooldownController CooldownController
    {
        get { return cooldownController; }
    }

    protected virtual int? PatternAttackPower
    {
        get { return null; }
    }

    public BaseElementAbility ElementAbility
    {
        get { return elementAbility; }
    }

    /// <summary>
    /// Assigning here changes HP without raising OnHPChanged or OnDead and without clamping;
    /// TakeDamage, HealthRegen and InstantDead are the paths that notify listeners.
    /// </summary>
    public int CurrentHP
    {
        get { return currentHP; }
        set
        {
            currentHP = value;
        }
    }

    /// <summary>
    /// Scans the unit's own ability list for an AreaAttack action; GetAreaAttackAbility returns the
    /// first such entry.
    /// </summary>
    public virtual bool HasAreaAttackAbility()
    {
        return abilities.Find((x) => x.AbilityInfo.action == AbilityVO.ActionType.AreaAttack) != null;
    }

    public AbilityGameplayTO GetAreaAttackAbility()
    {
        return abilities.Find((x) => x.AbilityInfo.action == AbilityVO.ActionType.AreaAttack);
    }

    /// <summary>
    /// Every assignment raises OnStatusChanged, even when the value does not change.
    /// </summary>
    public bool MagicalShield
    {
        get
        {
            return magicalShield;
        }
        set
        {
            magicalShield = value;
            RaiseStatusChanged();
        }
    }

    private void RaiseStatusChanged()
    {
        if (OnStatusChanged != null)
        {
            OnStatusChanged(this);
        }
    }

    /// <summary>
    /// Virtual so subclasses can widen the death test; the base version is true at 0 HP or below.
    /// </summary>
    public virtual bool IsDead
    {
        get
        {
            return currentHP <= 0;
        }
    }

    /// <summary>
    /// Split by AbilityInfo.type over the list unpacked in Init; both methods return new lists.
    /// </summary>
    public List<AbilityGameplayTO> GetActiveAbilities()
    {
        return abilities.FindAll((x) => x.AbilityInfo.type == AbilityVO.AbilityType.Active);
    }

    public List<AbilityGameplayTO> GetPassiveAbilities()
    {
        return abilities.FindAll((x) => x.AbilityInfo.type == AbilityVO.AbilityType.Passive);
    }

    /// <summary>
    /// Only the first active ability's AI weight counts; a unit with no active ability scores 0.
    /// </summary>
    public int GetActiveAbilityWeight()
    {
        int weight = 0;
        if (HasActiveAbility())
        {
            weight = GetActiveAbilities()[0].AbilityInfo.ai_decision_weight;
        }
        return weight;
    }

    public bool HasActiveAbility()
    {
        return abilities.Find((x) => x.AbilityInfo.type == AbilityVO.AbilityType.Active) != null;
    }

    public bool HasPassiveAbility()
    {
        return abilities.Find((x) => x.AbilityInfo.type == AbilityVO.AbilityType.Passive) != null;
    }

    public bool HasReviveAbility()
    {
        return abilities.Find((x) => x.AbilityInfo.action == AbilityVO.ActionType.Revive) != null;
    }

    public UnitFightResolver Resolver
    {
        get
        {
            return resolver;
        }
    }

    /// <summary>
    /// Null when no slot is locked or the locked slot is empty. The occupant is read on every
    /// access, so it reflects whatever unit sits in the slot now.
    /// </summary>
    public BaseGameUnit LockedTargetUnit
    {
        get
        {
            BaseGameUnit targetUnit = null;

            if (lockedTargetSlot != null)
            {
                targetUnit = lockedTargetSlot.ContentUnit;
            }

            return targetUnit;
        }
    }

    /// <summary>
    /// Also null when the occupant is not a BaseCharacterUnit.
    /// </summary>
    public BaseCharacterUnit LockedTargetCharacterUnit
    {
        get
        {
            BaseCharacterUnit targetUnit = null;

            if (lockedTargetSlot != null)
            {
                targetUnit = lockedTargetSlot.ContentUnit as BaseCharacterUnit;
            }

            return targetUnit;
        }
    }

    public UnitSlot LockedTargetSlot
    {
        get
        {
            return lockedTargetSlot;
        }
    }

    /// <summary>
    /// Five units straight above the locked slot; LockedTargetSlot must be set before this is read.
    /// </summary>
    public Vector3 SkyDivePosition
    {
        get
        {
            return LockedTargetSlot.transform.position + new Vector3(0, 5, 0);
        }
    }

    /// <summary>
    /// Subclasses override this to act more than once per turn; MovesLeft and CanAttack follow it.
    /// </summary>
    public virtual int MovesPerTurn
    {
        get
        {
            return 1;
        }
    }

    /// <summary>
    /// Example: MovesPerTurn 1 with one AddExtraMove(1) makes movesUsed -1, so MovesLeft is 2 until
    /// SpendMove calls or EndTurn.
    /// </summary>
    public int MovesLeft
    {
        get
        {
            return MovesPerTurn - movesUsed;
        }
    }

    public ElementalTypes Element
    {
        get
        {
            return element;
        }
    }

    /// <summary>
    /// Calls GetStats on the UnitStats component at every access, so MaxHP and the attack and
    /// defence calculations always see its current values.
    /// </summary>
    public Stats UnitStats
    {
        get
        {
            return unitStats.GetStats();
        }
    }

    /// <summary>
    /// Follows the current hitPoint stat; HealthRegen clamps to it, while TakeDamage only floors at
    /// 0.
    /// </summary>
    public int MaxHP {
        get
        {
            return UnitStats.hitPoint;
        }
    }

    /// <summary>
    /// Makes sure UnitStats and UnitAnimationController exist before Init calls unitStats.Init,
    /// adding them when the object lacks them.
    /// </summary>
    protected void Awake()
    {
        unitStats = gameObject.GetComponent<UnitStats>();
        if (unitStats == null)
        {
            unitStats = gameObject.AddComponent<UnitStats>();
        }

        animationController = GetComponent<UnitAnimationController>();
        if (animationController == null)
        {
            animationController = gameObject.AddComponent<UnitAnimationController>();
        }
    }

    /// <summary>
    /// Fetches the animation controller again, picking up whatever component is present once Awake
    /// has added or found one.
    /// </summary>
    protected virtual void Start()
    {
        animationController = GetComponent<UnitAnimationController>();
    }

    /// <summary>
    /// The resolver stays null until this runs. ActionMatchAbilityType reads resolver.actionType,
    /// so on-hit abilities in GetAttackPower depend on it.
    /// </summary>
    public void InitResolver()
    {
        resolver = GetComponent<UnitFightResolver>();
    }

    /// <summary>
    /// Fills HP to the stat maximum, builds the buff and status controllers, and stores element,
    /// passives and controllers. Only when an ability list is passed does it unpack it; the
    /// cooldown controller is built in either case.
    /// </summary>
    protected void Init(Stats baseStats,
        ElementalTypes element,
        List<PassiveAbilityTypes> passiveAbilities,
        BaseElementAbility elementAbility,
        RendererController rendererController,
        AbilityController abilityController,
        CastAbilityView castAbilityView,
        SpecialAttackSceneController specialAttackSceneController,
        List<PlayerAbilityClusterRO> abilities = null)
    {
        unitStats.Init(baseStats);
        currentHP = UnitStats.hitPoint;
        buffController = new BuffController(this);
        statusEffectController = new StatusEffectController(this, castAbilityView, specialAttackSceneController);
        this.element = element;
        this.passiveAbilities = passiveAbilities;
        this.elementAbility = elementAbility;
        this.rendererController = rendererController;
        this.abilityController = abilityController;
        this.abilities = new List<AbilityGameplayTO>();

        // With no abilities nothing is unpacked, leaving the unit's ability list empty.
        if (abilities != null)
        {
            foreach(PlayerAbilityClusterRO ability in abilities)
                this.abilities.AddRange(UnPackAbility(ability));
        }

        // Built after the abilities are unpacked and uses the ability controller's gameplay data.
        cooldownController = new CooldownController(this, abilityController.gameplay);
    }

    /// <summary>
    /// Flattens one cluster: each nested PlayerAbilityClusterRO becomes its own AbilityGameplayTO
    /// with this unit as caster. A cluster with three entries therefore adds three abilities.
    /// </summary>
    private List<AbilityGameplayTO> UnPackAbility(PlayerAbilityClusterRO ability)
    {
        List<AbilityGameplayTO> abilities = new List<AbilityGameplayTO>();
        foreach (PlayerAbilityClusterRO abilityRO in ability.Abilities)
        {
            abilities.Add(new AbilityGameplayTO(abilityRO, this));
        }
        return abilities;
    }

    public void SetLockedTargetSlot(UnitSlot targetSlot)
    {
        lockedTargetSlot = targetSlot;
    }

    /// <summary>
    /// Keeps one modifier per concrete class. A second modifier of the same class replaces the
    /// first instead of stacking, and the newest always wins regardless of strength.
    /// </summary>
    public void AddElementAbilityModifier(AttackModifier modifier)
    {
        bool exist = false;
        AttackModifier existingMod = null;
        foreach (AttackModifier mod in elementAbilityModifiers)
        {
            if (mod.GetType() == modifier.GetType())
            {
                exist = true;
                existingMod = mod;
                break;
            }
        }

        if (exist && existingMod != null)
        {
            elementAbilityModifiers.Remove(existingMod);
        }

        elementAbilityModifiers.Add(modifier);
    }

    /// <summary>
    /// Stores the modifier and shows it, then applies its HP change at once instead of waiting for
    /// a turn.
    /// </summary>
    public void AddHealModifier(AbilityGameplayTO modifier)
    {
        healModifiers.Add(modifier);
        abilityController.AddToFeedbackList(this, modifier);
        abilityController.ApplySideEffects(this, modifier);

        // Disease blocks the immediate HP gain, yet the modifier stays stored and its feedback
        // still shows; HPReduction applies whether or not the unit is diseased.
        if (modifier.AbilityInfo.action == AbilityVO.ActionType.HPAddition && !IsDiseased())
        {
            StatModifierAbility.HPAdd(modifier, this);
        }
        else if (modifier.AbilityInfo.action == AbilityVO.ActionType.HPReduction)
        {
            StatModifierAbility.HPReduce(modifier, this);
        }
    }

    public void AddDefenseModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(defenseModifiers, modifier);
    }

    public void AddAttackModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(attackModifiers, modifier);
    }

    public void AddDamageOutputModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(damageOutputModifiers, modifier);
    }

    public void AddDamageInputModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(damageInputModifiers, modifier);
    }

    public void AddCriticalChanceModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(criticalChanceModifiers, modifier);
    }

    public void AddCriticalDamageModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(criticalDamageModifiers, modifier);
    }

    public void AddBlockChanceModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(blockChanceModifiers, modifier);
    }

    public void AddBlockDamageModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(blockDamageModifiers, modifier);
    }

    public void AddDefenseIgnoreModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(defenseIgnoreModifiers, modifier);
    }

    /// <summary>
    /// Overwrites any current taunt without comparing strength, unlike the AddMoreBeneficial lists.
    /// </summary>
    public void AddTauntModifier(AbilityGameplayTO modifier)
    {
        taunt = modifier;
        abilityController.AddToFeedbackList(this, modifier);
        abilityController.ApplySideEffects(this, modifier);
    }

    public void AddTargetWeightModifiers(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(targetWeightModifiers, modifier);
    }

    public void AddHealPotencyModifiers(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(healPotencyModifiers, modifier);
    }

    public void AddStatusImmunities(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(statusImmunities, modifier);
    }

    public void AddPoisonDamageModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(poisonDamageModifiers, modifier);
    }

    public void AddBurnDamageModifier(AbilityGameplayTO modifier)
    {
        AddMoreBeneficial(burnDamageModifiers, modifier);
    }

    /// <summary>
    /// Matched by action only. A second poison while one is active is ignored and does not refresh
    /// duration or damage.
    /// </summary>
    public void AddStatusEffect(AbilityGameplayTO modifier)
    {
        AbilityGameplayTO status = statusEffects.Find(x => x.AbilityInfo.action == modifier.AbilityInfo.action);

        if (status == null)
        {
            statusEffects.Add(modifier);

            // A freeze stops animations here; they restart when the freeze expires in
            // RemoveExpiredModifiers, is removed in RemoveModifiers or is broken in CalculateBreakIce.
            if (modifier.AbilityInfo.action == AbilityVO.ActionType.Freeze)
            {
                animationController.DisableAnimations();
            }

            abilityController.AddToFeedbackList(this, modifier);
            abilityController.ApplySideEffects(this, modifier);
        }
    }

    /// <summary>
    /// Keeps one entry per pair of action and damage_type in the given list. The new ability is
    /// added when no match exists and replaces the match when StatModifierAbility judges it more
    /// beneficial against current stats. Otherwise it is dropped with no feedback or side effects.
    /// </summary>
    public void AddMoreBeneficial(List<AbilityGameplayTO> existingAbilities, AbilityGameplayTO recentAbility)
    {
        AbilityGameplayTO ability = existingAbilities.Find(x => x.AbilityInfo.action == recentAbility.AbilityInfo.action && x.AbilityInfo.damage_type == recentAbility.AbilityInfo.damage_type);

        if (ability == null)
        {
            existingAbilities.Add(recentAbility);
            abilityController.ApplySideEffects(this, recentAbility);
            abilityController.AddToFeedbackList(this, recentAbility);
        }
        else if (StatModifierAbility.IsMoreBeneficial(recentAbility, ability, UnitStats))
        {
            // Remove then Add moves the replacement to the end of the list, which changes the
            // order later loops apply modifiers in.
            existingAbilities.Remove(ability);
            existingAbilities.Add(recentAbility);
            abilityController.ApplySideEffects(this, recentAbility);
            abilityController.AddToFeedbackList(this, recentAbility);
        }
    }

    /// <summary>
    /// Skips a modifier already held by reference; a different instance of the same kind is still
    /// added.
    /// </summary>
    public void AddDamageTakingModifier(AttackModifier modifier)
    {
        ConsoleLog.Log("Collectible Collected");
        if (!damageTakingModifiers.Contains(modifier))
        {
            damageTakingModifiers.Add(modifier);
        }
    }

    /// <summary>
    /// Passes damage through each equipped item in turn, newest first, with each item's result
    /// feeding the next. Example: 100 through items that halve and then subtract 10 gives 40 in
    /// that order.
    /// </summary>
    protected int EquipmentTakeDamage(IAttackable attacker, int damageAmount, ElementalTypes damageElement)
    {
        for (int i = equipments.Count - 1; i >= 0; --i)
        {
            IEquipment equipment = equipments[i];
            damageAmount = equipment.OnTakeDamage(attacker, damageAmount, damageElement);
        }

        return damageAmount;
    }

    /// <summary>
    /// Ignores an item already equipped; otherwise records this unit as owner.
    /// </summary>
    public void Equip(IEquipment equipment)
    {
        if (!equipments.Contains(equipment))
        {
            equipments.Add(equipment);
            equipment.SetOwner(this);
            MonoBehaviour eMB = equipment as MonoBehaviour;
            if (eMB != null && eMB.gameObject != null)
            {
                // Passing false keeps the item's local transform, so it takes its position
                // relative to this unit rather than keeping its old world position.
                eMB.transform.SetParent(gameObject.transform, false);
            }
        }
    }

    /// <summary>
    /// Only drops the item from the damage chain; the owner and parent set by Equip stay as they
    /// were.
    /// </summary>
    public void UnEquip(IEquipment equipment)
    {
        if (equipments.Contains(equipment))
        {
            equipments.Remove(equipment);
        }
    }

    public abstract string GetSrc();

    public abstract void Revive(AbilityGameplayTO ability);

    public abstract void DoAttack(IDestructible target, bool isDirectHit, bool isElementalAbility = false);

    /// <summary>
    /// Computes the damage this unit would deal to defender and records critical and block results
    /// in attackSpec. The steps run in a fixed order: attack stat, defence, output, input and
    /// element modifiers, break ice, critical, block, luck, then on-hit abilities. Critical, block
    /// and luck roll random numbers on every call, so two calls for the same pair can differ.
    /// </summary>
    public int GetAttackPower(IDestructible defender, ref AttackInfo attackSpec, bool isDirectHit, bool isForAutoCombatCalculation = false)
    {
        // Cleared first, so a reused AttackInfo never carries flags over from an earlier attack.
        attackSpec.isCritical = false;
        attackSpec.isBlocked = false;

        // A blind attacker deals exactly 0; the MinDamage floors further down are never reached.
        if (IsBlind())
        {
            return 0;
        }

        BaseCharacterUnit defenderUnit = defender as BaseCharacterUnit;
        int attackPower = 0;
        Stats attackerStats = CalculateAttack();
        // Picks the stat matching the unit's DamageType; any other damage type leaves attack power
        // at 0.
        if (DamageType == DamageType.Physical)
        {
            attackPower = attackerStats.physicalAttack;
        }
        if (DamageType == DamageType.Magical)
        {
            attackPower = attackerStats.magicalAttack;
        }

        int damageTaken = 0;
        // Defence and the MinDamage floor in ApplyTargetDefense apply only when the target is a
        // BaseCharacterUnit.
        if (defenderUnit != null)
        {
            Stats defenderStats = CalculateTargetDefense(defenderUnit);
            damageTaken = ApplyTargetDefense(attackPower, DamageType, defenderStats);
        }

        // Output, input and element modifiers run before break ice, critical and block, so those
        // later steps scale an already-modified value.
        damageTaken = CalculateDamage(damageTaken, defenderUnit, isDirectHit);

        // A frozen defender takes the break-ice bonus. Outside auto-combat estimates, the hit also
        // thaws it.
        if (defenderUnit != null && defenderUnit.IsFrozen())
        {
            damageTaken = CalculateBreakIce(damageTaken, isDirectHit, defenderUnit, isForAutoCombatCalculation);
        }

        // Critical chance comes from this attacker's modifiers and block chance from the
        // defender's, so an attack can be both critical and blocked.
        if (GetChance(ChanceTypes.CriticalHit, defenderUnit))
        {
            attackSpec.isCritical = true;
            damageTaken = GetModifiedCriticalDamage(damageTaken);
        }

        if (defenderUnit != null && GetChance(ChanceTypes.Block, defenderUnit))
        {
            attackSpec.isBlocked = true;
            damageTaken = GetModifiedBlockDamage(defenderUnit, damageTaken);
        }

        // Luck scales the final figure, so it also scales critical and block results.
        damageTaken = ApplyLuckDamageMultiplier(damageTaken);

        // Auto-combat estimates skip on-hit abilities, which would apply effects to the defender.
        if (!isForAutoCombatCalculation && defenderUnit != null)
        {
            damageTaken = ApplyOnHitAbilities(damageTaken, defenderUnit);
        }

        return damageTaken;
    }

    /// <summary>
    /// Goes through this unit's abilities that act on the enemy when hitting and that fit the
    /// current action type. Each one the defender is not immune to is applied as a fresh copy, and
    /// any poison or burn damage it carries is added to this hit.
    /// </summary>
    private int ApplyOnHitAbilities(int damagePoint, BaseCharacterUnit defenderUnit)
    {
        int damage = damagePoint;
        foreach (AbilityGameplayTO ability in abilities)
        {
            if (!ability.ShouldApplyToEnemyOnHit()) { continue; }
            if (!ActionMatchAbilityType(ability)) { continue; }

            bool isAffected = abilityController.IsUnitAffected(defenderUnit, ability, true);

            if (isAffected)
            {
                // Cleared before each application so the loop below shows feedback only for what
                // this ability caused.
                defenderUnit.BuffController.feedbackBuffs.Clear();
                AbilityGameplayTO copy = new AbilityGameplayTO(ability.AbilityRO, ability.Caster);
                // Uses damagePoint, the value on entry, so several on-hit abilities in one attack
                // each scale from the same base instead of from each other's added damage.
                int additionalStatusEffectDamage = CalculateStatusEffectDamage(damagePoint, copy);
                copy.SetStatusEffectDamage(additionalStatusEffectDamage);

                // The status damage is added to this hit. The copy keeps the same value, and
                // ApplyStatusEffects reads it back each turn while the copy sits in the defender's
                // status effects.
                damage += copy.GetStatusEffectDamage();

                abilityController.ApplyAbility(defenderUnit, copy);

                foreach (AbilityGameplayTO feedbackAbility in defenderUnit.BuffController.feedbackBuffs)
                {
                    abilityController.abilityFeedback.ShowFeedback(defenderUnit, feedbackAbility);
                }
            }
        }

        return damage;
    }

    /// <summary>
    /// A special attack lets every on-hit ability through; a plain attack lets through only passive
    /// ones; any other action type lets none through.
    /// </summary>
    public bool ActionMatchAbilityType(AbilityGameplayTO ability)
    {
        return (resolver.actionType == FightActionType.SpecialAttack ||
                    (resolver.actionType == FightActionType.Attack && ability.IsPassive()));
    }

    /// <summary>
    /// Sums this caster's poison or burn damage modifiers against the hit's damage; other actions
    /// add 0. Example: a poison on-hit with two poison modifiers that each yield 10 for a 100-point
    /// hit gives 20.
    /// </summary>
    private int CalculateStatusEffectDamage(int damagePoint, AbilityGameplayTO ability)
    {
        int additionalDamage = 0;
        if (ability.AbilityInfo.action == AbilityVO.ActionType.Poison)
        {
            foreach (AbilityGameplayTO statusEffect in poisonDamageModifiers)
            {
                additionalDamage += StatModifierAbility.Calculate(statusEffect, damagePoint);
            }
        }
        if (ability.AbilityInfo.action == AbilityVO.ActionType.Burn)
        {
            foreach (AbilityGameplayTO statusEffect in burnDamageModifiers)
            {
                additionalDamage += StatModifierAbility.Calculate(statusEffect, damagePoint);
            }
        }

        return additionalDamage;
    }

    /// <summary>
    /// Runs the per-turn tick: poison first, then burn, each dealing its stored damage through
    /// TakeDamage with this unit as attacker, no element, and no direct hit. Either tick can raise
    /// OnDead.
    /// </summary>
    public void ApplyStatusEffects()
    {
        AbilityGameplayTO poisonAffected = GetAffectedPoisonAbility();
        if (poisonAffected != null)
        {
            TakeDamage(this, poisonAffected.GetStatusEffectDamage(), ElementalTypes.None, new AttackInfo(), false);
            abilityController.abilityFeedback.ShowFeedback(this, poisonAffected);
        }

        AbilityGameplayTO burnAffected = GetAffectedBurnAbility();
        if (burnAffected != null)
        {
            TakeDamage(this, burnAffected.GetStatusEffectDamage(), ElementalTypes.None, new AttackInfo(), false);
            abilityController.abilityFeedback.ShowFeedback(this, burnAffected);
        }
    }

    private AbilityGameplayTO GetAffectedPoisonAbility()
    {
        return statusEffects.Find(x => x.AbilityInfo.action == AbilityVO.ActionType.Poison);
    }

    private AbilityGameplayTO GetAffectedBurnAbility()
    {
        return statusEffects.Find(x => x.AbilityInfo.action == AbilityVO.ActionType.Burn);
    }

    private AbilityGameplayTO GetAffectedFrozenAbility()
    {
        return statusEffects.Find(x => x.AbilityInfo.action == AbilityVO.ActionType.Freeze);
    }

    /// <summary>
    /// The Is checks test whether a status effect with that action is present; being held is what
    /// counts, not duration left.
    /// </summary>
    public bool IsFrozen()
    {
        return statusEffects.Find(x => x.AbilityInfo.action == AbilityVO.ActionType.Freeze) != null;
    }

    public bool IsStunned()
    {
        return statusEffects.Find(x => x.AbilityInfo.action == AbilityVO.ActionType.Stun) != null;
    }

    private bool IsBlind()
    {
        return statusEffects.Find(x => x.AbilityInfo.action == AbilityVO.ActionType.Blind) != null;
    }

    public bool IsDiseased()
    {
        return statusEffects.Find(x => x.AbilityInfo.action == AbilityVO.ActionType.Disease) != null;
    }

    public bool IsSilenced()
    {
        return statusEffects.Find(x => x.AbilityInfo.action == AbilityVO.ActionType.Silence) != null;
    }

    /// <summary>
    /// Also true while any ability is on cooldown, so callers cannot tell a status lock from a
    /// cooldown through this method alone.
    /// </summary>
    public bool IsUnableToCast()
    {
        return IsStunned() || IsSilenced() || IsFrozen() || IsAbilityInCooldown();
    }

    public bool IsAbilityInCooldown()
    {
        return CooldownController.IsCooldownOn();
    }

    /// <summary>
    /// A Cleanse action removes what can be cleansed; any other action removes what can be
    /// dispelled. It covers every modifier list, including status effects and immunities. The
    /// single taunt slot and the element and damage-taking modifiers are not part of this sweep.
    /// </summary>
    public virtual void RemoveModifiersByAbility(AbilityGameplayTO ability)
    {
        abilityController.AddToFeedbackList(this, ability);
        RemoveModifierType type = RemoveModifierType.Dispel;
        if (ability.AbilityInfo.action == AbilityVO.ActionType.Cleanse)
        {
            type = RemoveModifierType.Cleanse;
        }

        RemoveModifiers(healModifiers, type);
        RemoveModifiers(defenseModifiers, type);
        RemoveModifiers(attackModifiers, type);
        RemoveModifiers(damageOutputModifiers, type);
        RemoveModifiers(damageInputModifiers, type);
        RemoveModifiers(criticalChanceModifiers, type);
        RemoveModifiers(criticalDamageModifiers, type);
        RemoveModifiers(blockChanceModifiers, type);
        RemoveModifiers(blockDamageModifiers, type);
        RemoveModifiers(defenseIgnoreModifiers, type);
        RemoveModifiers(targetWeightModifiers, type);
        RemoveModifiers(healPotencyModifiers, type);
        RemoveModifiers(statusEffects, type);
        RemoveModifiers(statusImmunities, type);
        RemoveModifiers(poisonDamageModifiers, type);
        RemoveModifiers(burnDamageModifiers, type);
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not shift entries that have not been checked yet. Removal
    /// passes a 0 delay to the status effect controller, while expiry in RemoveExpiredModifiers
    /// uses its default.
    /// </summary>
    private void RemoveModifiers(List<AbilityGameplayTO> modifiers, RemoveModifierType type)
    {
        for (int i = modifiers.Count - 1; i >= 0; --i)
        {
            AbilityGameplayTO modifier = modifiers[i];
            if (type == RemoveModifierType.Dispel)
            {
                if (modifier.AbilityInfo.CanBeDispelled())
                {
                    modifiers.RemoveAt(i);
                    statusEffectController.RemoveStatusEffect(modifier, 0f);
                    if (modifier.AbilityInfo.action == AbilityVO.ActionType.Freeze)
                    {
                        animationController.EnableAnimations();
                    }
                }
            }
            else if (type == RemoveModifierType.Cleanse)
            {
                if (modifier.AbilityInfo.CanBeCleansed())
                {
                    modifiers.RemoveAt(i);
                    statusEffectController.RemoveStatusEffect(modifier, 0f);
                    if (modifier.AbilityInfo.action == AbilityVO.ActionType.Freeze)
                    {
                        animationController.EnableAnimations();
                    }
                }
            }
        }
    }

    public void RaiseOnHPSet()
    {
        if (OnHPSet != null)
        {
            OnHPSet(this);
        }
    }

    /// <summary>
    /// Each defence modifier is computed from the defender's unmodified stats and the results are
    /// summed, so modifiers add together rather than compound.
    /// </summary>
    private Stats CalculateTargetDefense(BaseCharacterUnit defenderUnit)
    {
        Stats defenderStats = defenderUnit.UnitStats;

        Stats defenseModifiers = new Stats();
        foreach (AbilityGameplayTO modifier in defenderUnit.defenseModifiers)
        {
            defenseModifiers = defenseModifiers + StatModifierAbility.ModifyDefense(defenderStats, modifier);
        }

        defenderStats = defenderStats + defenseModifiers;

        return defenderStats;
    }

    /// <summary>
    /// Mirrors CalculateTargetDefense for this unit's attack modifiers, which likewise add together
    /// from base stats rather than compound.
    /// </summary>
    private Stats CalculateAttack()
    {
        Stats attackerStats = UnitStats;

        Stats attackModifiers = new Stats();
        foreach (AbilityGameplayTO abilityModifier in this.attackModifiers)
        {
            attackModifiers = attackModifiers + StatModifierAbility.ModifyAttack(attackerStats, abilityModifier);
        }

        attackerStats = attackerStats + attackModifiers;

        return attackerStats;
    }

    /// <summary>
    /// Lowers the defender's defence by this attacker's defence-ignore modifiers, floors it at 0,
    /// subtracts it from attack power, then raises the result to MinDamage. Example: attack 120
    /// against defence 50 with an ignore modifier worth 10 gives 120 - 40 = 80.
    /// </summary>
    private int ApplyTargetDefense(int attackPower, DamageType damageType, Stats defenderStats)
    {
        Stats defenseIgnoreModifiers = new Stats();
        foreach (AbilityGameplayTO modifier in this.defenseIgnoreModifiers)
        {
            // Subtracting the defence change turns each ignore modifier into a defence reduction
            // on this copy of the defender's stats.
            defenseIgnoreModifiers = defenseIgnoreModifiers - StatModifierAbility.ModifyDefense(defenderStats, modifier);
        }

        defenderStats = defenderStats + defenseIgnoreModifiers;

        //Trim the stat to 0 if < 0
        defenderStats.physicalDefense = Mathf.Max(0, defenderStats.physicalDefense);
        defenderStats.magicalDefense = Mathf.Max(0, defenderStats.magicalDefense);

        if (damageType == DamageType.Physical)
        {
            attackPower = attackPower - defenderStats.physicalDefense;
        }
        else if (damageType == DamageType.Magical)
        {
            attackPower = attackPower - defenderStats.magicalDefense;
        }

        // Even a heavily out-defended attack deals at least MinDamage here.
        if (attackPower < GameConfig.Instance.MinDamage)
        {
            attackPower = GameConfig.Instance.MinDamage;
        }

        return attackPower;
    }

    /// <summary>
    /// Applies this unit's damage output modifiers, then the defender's damage input modifiers,
    /// then this unit's element modifiers, each seeing the previous result, then raises the total
    /// to MinDamage.
    /// </summary>
    private int CalculateDamage(int damagePoint, BaseCharacterUnit defenderUnit, bool isDirectHit)
    {
        int damage = damagePoint;
        foreach (AbilityGameplayTO abilityModifier in damageOutputModifiers)
        {
            damage = GetModifiedDamage(abilityModifier, damage, isDirectHit, true);
        }

        if (defenderUnit != null)
        {
            foreach (AbilityGameplayTO abilityModifier in defenderUnit.damageInputModifiers)
            {
                damage = GetModifiedDamage(abilityModifier, damage, isDirectHit, false);
            }
        }

        // Element modifiers get the attacker, the defender and the hit type, so they can react to
        // either side.
        foreach (AttackModifier attackModifier in elementAbilityModifiers)
        {
            damage = attackModifier.GetModifiedAttackPower(damage, this, defenderUnit, isDirectHit);
        }

        if (damage < GameConfig.Instance.MinDamage)
        {
            damage = GameConfig.Instance.MinDamage;
        }

        return damage;
    }

    /// <summary>
    /// Adds a share of the damage based on whether the hit was direct or area, then rounds up.
    /// Example: 100 damage with a multiplier of 0.5 gives 150.
    /// </summary>
    private int CalculateBreakIce(int damagePoint, bool isDirectHit, BaseCharacterUnit defenderUnit, bool isForAutoCombatCalculation)
    {
        float damage = damagePoint;
        if (isDirectHit)
        {
            damage += damagePoint * GameConfig.Instance.BreakIceDirectHitDamageMultiplier;
        }
        else
        {
            damage += damagePoint * GameConfig.Instance.BreakIceAOEDamageMultiplier;
        }

        // Breaking the ice removes the freeze effect and its icon, plays the ice explosion and
        // restarts animations, so only the first hit on a frozen unit gets the bonus.
        if (!isForAutoCombatCalculation)
        {
            AbilityGameplayTO frozenAbility = defenderUnit.GetAffectedFrozenAbility();
            defenderUnit.RemoveStatusEffect(frozenAbility);
            defenderUnit.RemoveBuffIcon(frozenAbility);
            abilityController.abilityFeedback.CreateIceExplosion(defenderUnit);
            defenderUnit.animationController.EnableAnimations();
        }

        return Mathf.CeilToInt(damage);
    }

    /// <summary>
    /// Applies one modifier to damage. Attacker-side modifiers add and defender-side ones subtract.
    /// A SingleTarget modifier acts only on direct hits and an AOE modifier only on indirect ones.
    /// The result never falls below MinDamage.
    /// </summary>
    private int GetModifiedDamage(AbilityGameplayTO ability, int damagePoint, bool isDirectHit, bool isAttacker)
    {
        int damage = damagePoint;
        int multiplier = 1;
        if (!isAttacker)
        {
            multiplier = -1;
        }

        if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.SingleTarget)
        {
            if (isDirectHit)
            {
                damage += StatModifierAbility.Calculate(ability, damagePoint) * multiplier;
            }
        }
        else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.AOE)
        {
            if (!isDirectHit)
            {
                damage += StatModifierAbility.Calculate(ability, damagePoint) * multiplier;
            }
        }
        else if (isAttacker)
        {
            damage += StatModifierAbility.Calculate(ability, damagePoint);
        }
        else if (AbilityController.IsSameDamageType(this, ability))
        {
            damage -= StatModifierAbility.Calculate(ability, damagePoint);
        }

        if (damage < GameConfig.Instance.MinDamage)
        {
            damage = GameConfig.Instance.MinDamage;
        }

        return damage;
    }

    /// <summary>
    /// Maps the ability's action to the matching immunity and rolls for it against unit. Buffs and
    /// area attacks with no specific immunity always return false. Every call rolls again, so two
    /// checks for the same ability can disagree.
    /// </summary>
    public bool HasImmunity(AbilityGameplayTO ability, BaseCharacterUnit unit)
    {
        bool hasImmunity = false;

        if (ability.AbilityInfo.action == AbilityVO.ActionType.Poison)
        {
            hasImmunity = GetChance(ChanceTypes.PoisonImmunity, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.Burn)
        {
            hasImmunity = GetChance(ChanceTypes.BurnImmunity, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.Blind)
        {
            hasImmunity = GetChance(ChanceTypes.BlindImmunity, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.Stun)
        {
            hasImmunity = GetChance(ChanceTypes.StunImmunity, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.Freeze)
        {
            hasImmunity = GetChance(ChanceTypes.FreezeImmunity, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.Disease)
        {
            hasImmunity = GetChance(ChanceTypes.DiseaseImmunity, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.Silence)
        {
            hasImmunity = GetChance(ChanceTypes.SilenceImmunity, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.Dispel)
        {
            hasImmunity = GetChance(ChanceTypes.DispelImmunity, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.AttackReduction)
        {
            hasImmunity = GetChance(ChanceTypes.AttackReductionImmunity, unit);
        }
        else if (ability.AbilityInfo.action == AbilityVO.ActionType.DefenseReduction)
        {
            hasImmunity = GetChance(ChanceTypes.DefenseReductionImmunity, unit);
        }
        else if (!ability.AbilityInfo.IsBuff() && ability.AbilityInfo.action != AbilityVO.ActionType.AreaAttack)
        {
            hasImmunity = GetChance(ChanceTypes.DebuffImmunity, unit);
        }

        return hasImmunity;
    }

    /// <summary>
    /// Builds a chance between 0 and the relevant cap, then succeeds when a random draw from 0 to 1
    /// falls below it. Critical chance uses this unit's modifiers; block and every immunity use
    /// defenderUnit's.
    /// </summary>
    private bool GetChance(ChanceTypes chanceType, BaseCharacterUnit defenderUnit)
    {
        float chance = 0;

        switch (chanceType)
        {
            // Example: a base chance of 0.1 plus modifiers that each yield 0.05 for input 1 gives
            // 0.2, capped at CriticalMaxChance.
            case ChanceTypes.CriticalHit:
                chance = GameConfig.Instance.CriticalDamageChance;
                foreach (AbilityGameplayTO modifier in criticalChanceModifiers)
                {
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, GameConfig.Instance.CriticalMaxChance);
                if (chance > GameConfig.Instance.CriticalMaxChance)
                {
                    chance = GameConfig.Instance.CriticalMaxChance;
                }
                break;
            // Block chance is the defender's, so the defender's block modifiers decide whether
            // this attacker's hit is reduced.
            case ChanceTypes.Block:
                chance = GameConfig.Instance.BlockChance;
                foreach (AbilityGameplayTO modifier in defenderUnit.blockChanceModifiers)
                {
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, GameConfig.Instance.BlockMaxChance);
                if (chance > GameConfig.Instance.BlockMaxChance)
                {
                    chance = GameConfig.Instance.BlockMaxChance;
                }
                break;
            // Immunities have no base chance: with no matching entry the chance stays 0 and the
            // roll always fails. Matching entries are summed and clamped to 0 to 1.
            case ChanceTypes.PoisonImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.PoisonImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.BurnImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.BurnImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.BlindImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.BlindImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.StunImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.StunImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.FreezeImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.FreezeImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.DiseaseImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.DiseaseImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.SilenceImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.SilenceImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.DispelImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.DispelImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.AttackReductionImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if(modifier.AbilityInfo.action != AbilityVO.ActionType.AttackReductionImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.DefenseReductionImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.DefenseReductionImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
            case ChanceTypes.DebuffImmunity:
                foreach (AbilityGameplayTO modifier in defenderUnit.statusImmunities)
                {
                    if (modifier.AbilityInfo.action != AbilityVO.ActionType.DebuffImmunity) { continue; }
                    chance += StatModifierAbility.Calculate(modifier, 1f);
                }
                chance = Mathf.Clamp(chance, 0, 1);
                break;
        }

        // The draw goes through RandomService keyed by this class name, so every roll in this
        // class shares that key.
        bool success = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0f, 1f) < chance;

        return success;
    }

    /// <summary>
    /// Multiplies by the configured critical multiplier, then adds each critical damage modifier
    /// computed on the pre-critical value, and rounds up. Example: 100 with a multiplier of 1.5 and
    /// one modifier yielding 20 gives 170.
    /// </summary>
    private int GetModifiedCriticalDamage(int damagePoint)
    {
        float ret = damagePoint;
        float damage = ret;

        damage = damagePoint * GameConfig.Instance.CriticalDamageMultiplier;
        foreach (AbilityGameplayTO modifier in criticalDamageModifiers)
        {
            damage += StatModifierAbility.Calculate(modifier, ret);
        }

        if (damage < GameConfig.Instance.MinDamage)
        {
            damage = GameConfig.Instance.MinDamage;
        }

        return Mathf.CeilToInt(damage);
    }

    /// <summary>
    /// Scales by the configured block reduction, then subtracts each of the defender's block
    /// modifiers computed on the pre-block value, floors at MinDamage and rounds up. Example: 100
    /// with a reduction of 0.5 and a modifier yielding 10 gives 40.
    /// </summary>
    private int GetModifiedBlockDamage(BaseCharacterUnit defenderUnit, int damagePoint)
    {
        float ret = damagePoint;
        float damage = ret;

        damage = damagePoint * GameConfig.Instance.BlockDamageReduction;
        foreach (AbilityGameplayTO modifier in defenderUnit.blockDamageModifiers)
        {
            damage -= StatModifierAbility.Calculate(modifier, ret);
        }

        if (damage < GameConfig.Instance.MinDamage)
        {
            damage = GameConfig.Instance.MinDamage;
        }

        return Mathf.CeilToInt(damage);
    }

    /// <summary>
    /// Scales by a random multiplier between the configured minimum and maximum and rounds up.
    /// Example: 80 with a draw of 1.05 gives 84.
    /// </summary>
    private int ApplyLuckDamageMultiplier(int attackPower)
    {
        float min = GameConfig.Instance.MinDamageLuckMultiplier;
        float max = GameConfig.Instance.MaxDamageLuckMultiplier;

        float multiplier = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), min, max);

        return Mathf.CeilToInt(attackPower * multiplier);
    }

    public AbilityGameplayTO GetTauntAbility()
    {
        return taunt;
    }

    /// <summary>
    /// CanAttack turns false once moves used reach MovesPerTurn.
    /// </summary>
    public void SpendMove()
    {
        movesUsed++;
    }

    /// <summary>
    /// Lowers moves used instead of raising a limit, so extra moves granted now are lost when
    /// EndTurn resets the count to 0.
    /// </summary>
    public void AddExtraMove(int moves)
    {
        movesUsed -= moves;
    }

    /// <summary>
    /// Resets moves and advances age. Element modifiers are aged first, then every buff list, then
    /// the buff snapshot is rebuilt from what is left. Listeners see turn-ended before cooldowns
    /// tick.
    /// </summary>
    public override void EndTurn()
    {
        movesUsed = 0;

        ++age;

        // Each pass calls UpdateExpiration on every entry, so each list advances exactly one step
        // per EndTurn.
        RemoveExpiredElementModifier();
        RemoveExpiredBuffs();
        // Rebuilt after expiry so the snapshot never lists effects that just ran out.
        UpdateExistingAbilities();

        RaiseTurnEnded();
        // Cooldowns tick after RaiseTurnEnded, so turn-ended listeners still see the cooldowns as
        // they were during the turn.
        CooldownController.UpdateCooldown();
    }

    /// <summary>
    /// Ages element and damage-taking modifiers backwards so RemoveAt is safe mid-loop. An expiring
    /// war cry on an OpponentUnit switches the unit's war cry off before OnWarCryExpired is raised.
    /// </summary>
    private void RemoveExpiredElementModifier()
    {
        for (int i = elementAbilityModifiers.Count - 1; i >= 0; --i)
        {
            AttackModifier elementModifier = elementAbilityModifiers[i];
            elementModifier.UpdateExpiration();

            if (elementModifier.IsExpired())
            {
                if (elementModifier is WarCryAttackModifier)
                {
                    OpponentUnit opponent = this as OpponentUnit;
                    if (opponent != null)
                    {
                        opponent.SetWarCry(false, 1, 0);
                        WarCryExpired();
                    }
                }
                elementAbilityModifiers.RemoveAt(i);
            }
        }

        for (int i = damageTakingModifiers.Count - 1; i >= 0; --i)
        {
            AttackModifier damageTaken = damageTakingModifiers[i];
            damageTaken.UpdateExpiration();

            if (damageTaken.IsExpired())
            {
                damageTakingModifiers.RemoveAt(i);
            }
        }
    }

    private void RemoveExpiredBuffs()
    {
        RemoveExpiredHealModifiers();
        RemoveExpiredDefenseModifiers();
        RemoveExpiredAttackModifiers();
        RemoveExpiredDamageOutputModifiers();
        RemoveExpiredDamageInputModifiers();
        RemoveExpiredCriticalChanceModifiers();
        RemoveExpiredCriticalDamageModifiers();
        RemoveExpiredBlockChanceModifiers();
        RemoveExpiredBlockDamageModifiers();
        RemoveExpiredDefenseIgnoreModifiers();
        RemoveExpiredTauntModifier();
        RemoveExpiredTargetWeightModifiers();
        RemoveExpiredHealPotencyModifiers();
        RemoveExpiredStatusEffects();
        RemoveExpiredStatusImmunities();
        RemoveExpiredPoisonDamageModifiers();
        RemoveExpiredBurnDamageModifiers();
    }

    /// <summary>
    /// Clears the snapshot and refills it from every buff list in a fixed order, adding taunt only
    /// when set. Element and damage-taking modifiers are not included.
    /// </summary>
    public void UpdateExistingAbilities()
    {
        existingBuffs.Clear();

        existingBuffs.AddRange(healModifiers);
        existingBuffs.AddRange(defenseModifiers);
        existingBuffs.AddRange(attackModifiers);
        existingBuffs.AddRange(damageOutputModifiers);
        existingBuffs.AddRange(damageInputModifiers);
        existingBuffs.AddRange(criticalChanceModifiers);
        existingBuffs.AddRange(criticalDamageModifiers);
        existingBuffs.AddRange(blockChanceModifiers);
        existingBuffs.AddRange(blockDamageModifiers);
        existingBuffs.AddRange(defenseIgnoreModifiers);

        if (taunt != null)
        {
            existingBuffs.Add(taunt);
        }

        existingBuffs.AddRange(targetWeightModifiers);
        existingBuffs.AddRange(healPotencyModifiers);
        existingBuffs.AddRange(statusEffects);
        existingBuffs.AddRange(statusImmunities);
        existingBuffs.AddRange(poisonDamageModifiers);
        existingBuffs.AddRange(burnDamageModifiers);
    }

    /// <summary>
    /// Returns the unit's own list rather than a copy, so its contents change at the next rebuild.
    /// </summary>
    public List<AbilityGameplayTO> GetExistingAbilities()
    {
        return existingBuffs;
    }

    /// <summary>
    /// Empties every buff list and the taunt slot without telling the status effect controller or
    /// removing icons. Icons go through RemoveBuffIcons, and the snapshot through
    /// UpdateExistingAbilities.
    /// </summary>
    public void RemoveBuffs()
    {
        healModifiers.Clear();
        defenseModifiers.Clear();
        attackModifiers.Clear();
        damageOutputModifiers.Clear();
        damageInputModifiers.Clear();
        criticalChanceModifiers.Clear();
        criticalDamageModifiers.Clear();
        blockChanceModifiers.Clear();
        blockDamageModifiers.Clear();
        defenseIgnoreModifiers.Clear();
        taunt = null;
        targetWeightModifiers.Clear();
        healPotencyModifiers.Clear();
        statusEffects.Clear();
        statusImmunities.Clear();
        poisonDamageModifiers.Clear();
        burnDamageModifiers.Clear();
    }

    /// <summary>
    /// Each RemoveExpired wrapper runs RemoveExpiredModifiers on one list. Calling one outside
    /// EndTurn also advances that list's expiration for the turn.
    /// </summary>
    public void RemoveExpiredHealModifiers()
    {
        List<AbilityGameplayTO> modifiers = healModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredDefenseModifiers()
    {
        List<AbilityGameplayTO> modifiers = defenseModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredAttackModifiers()
    {
        List<AbilityGameplayTO> modifiers = attackModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredDamageOutputModifiers()
    {
        List<AbilityGameplayTO> modifiers = damageOutputModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredDamageInputModifiers()
    {
        List<AbilityGameplayTO> modifiers = damageInputModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredCriticalChanceModifiers()
    {
        List<AbilityGameplayTO> modifiers = criticalChanceModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredCriticalDamageModifiers()
    {
        List<AbilityGameplayTO> modifiers = criticalDamageModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredBlockChanceModifiers()
    {
        List<AbilityGameplayTO> modifiers = blockChanceModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredBlockDamageModifiers()
    {
        List<AbilityGameplayTO> modifiers = blockDamageModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredDefenseIgnoreModifiers()
    {
        List<AbilityGameplayTO> modifiers = defenseIgnoreModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    /// <summary>
    /// Taunt is aged on its own because it lives in a single field; once expired, the slot is
    /// cleared so GetTauntAbility returns null.
    /// </summary>
    public void RemoveExpiredTauntModifier()
    {
        if (taunt == null) { return; }

        taunt.UpdateExpiration();

        if (taunt.IsExpired())
        {
            statusEffectController.RemoveStatusEffect(taunt);
            taunt = null;
        }
    }

    public void RemoveExpiredTargetWeightModifiers()
    {
        List<AbilityGameplayTO> modifiers = targetWeightModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredHealPotencyModifiers()
    {
        List<AbilityGameplayTO> modifiers = healPotencyModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredStatusEffects()
    {
        List<AbilityGameplayTO> modifiers = statusEffects;
        RemoveExpiredModifiers(modifiers);
    }

    /// <summary>
    /// Finds the held effect by action alone, so a different instance of the same effect removes
    /// the held one.
    /// </summary>
    public void RemoveStatusEffect(AbilityGameplayTO ability)
    {
        AbilityGameplayTO status = statusEffects.Find(x => x.AbilityInfo.action == ability.AbilityInfo.action);
        if(status != null)
        {
            statusEffects.Remove(status);
            statusEffectController.RemoveStatusEffect(ability);
        }
    }

    public void RemoveExpiredStatusImmunities()
    {
        List<AbilityGameplayTO> modifiers = statusImmunities;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredPoisonDamageModifiers()
    {
        List<AbilityGameplayTO> modifiers = poisonDamageModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    public void RemoveExpiredBurnDamageModifiers()
    {
        List<AbilityGameplayTO> modifiers = burnDamageModifiers;
        RemoveExpiredModifiers(modifiers);
    }

    /// <summary>
    /// Advances every entry's expiration and removes expired ones, walking backwards so removals do
    /// not skip entries. Each removal is passed to the status effect controller.
    /// </summary>
    private void RemoveExpiredModifiers(List<AbilityGameplayTO> modifiers)
    {
        for (int i = modifiers.Count - 1; i >= 0; --i)
        {
            AbilityGameplayTO modifier = modifiers[i];
            modifier.UpdateExpiration();

            if (modifier.IsExpired())
            {
                modifiers.RemoveAt(i);
                statusEffectController.RemoveStatusEffect(modifier);

                // A freeze that runs out shatters like a broken freeze and returns the unit to its
                // idle animation.
                if (modifier.AbilityInfo.action == AbilityVO.ActionType.Freeze)
                {
                    abilityController.abilityFeedback.CreateIceExplosion(this);
                    animationController.EnableAnimations();
                    animationController.PlayState(UnitAnimationStates.Idle);
                }
            }
        }
    }

    /// <summary>
    /// False when Init received no passive list.
    /// </summary>
    public bool HasPassiveAbility(PassiveAbilityTypes passiveAbility)
    {
        return passiveAbilities != null && passiveAbilities.Contains(passiveAbility);
    }

    public virtual BaseGameUnit GetLockedTargetUnit()
    {
        return null;
    }

    public virtual void FightBack(IAttackable attacker)
    {

    }

    /// <summary>
    /// Counts only remaining moves; stun, freeze and cooldown are checked through IsUnableToCast
    /// instead.
    /// </summary>
    public virtual bool CanAttack()
    {
        return MovesLeft > 0;
    }

    public virtual ActionPatternItem GetPendingAction()
    {
        return null;
    }

    protected void RaiseOnDead()
    {
        if (OnDead != null)
        {
            OnDead(this);
        }
    }

    protected void WarCryExpired()
    {
        if (OnWarCryExpired != null)
        {
            OnWarCryExpired(this);
        }
    }

    public void RaiseDeadAnimationFinished()
    {
        if (OnDieAnimationFinished != null)
        {
            OnDieAnimationFinished(this);
        }
    }

    public void RaiseOnElementAbility(UnitSlot target, List<UnitSlot> affectedSlots)
    {
        if (OnElementAbility != null)
        {
            OnElementAbility(this, target, affectedSlots);
        }
    }

    /// <summary>
    /// Subtracts damage, floors HP at 0, and raises OnHPChanged with the raw damage as delta.
    /// Example: 30 HP taking 50 ends at 0 with a delta of -50. A nonzero amount plays the hit
    /// animation, and OnDead follows whenever HP ends at 0.
    /// </summary>
    public virtual void TakeDamage(IAttackable attacker, int damageAmount, ElementalTypes damageElement, AttackInfo attackSpec, bool isDirectHit)
    {
        int newHP = CurrentHP - damageAmount;
        if (newHP < 0)
        {
            newHP = 0;
        }
        int oldHP = CurrentHP;

        currentHP = newHP;

        if (OnHPChanged != null)
        {
            OnHPChanged(this, newHP, oldHP, MaxHP, -damageAmount, attackSpec);
        }

        // Zero-damage calls, such as a blind attack passed through, change nothing visible beyond
        // the HP event.
        if (damageAmount != 0)
        {
            animationController.PlayGetHit();
        }

        // Checked after the HP event, so listeners see the final health before the death notice. A
        // unit already at 0 raises OnDead again on every call.
        if (IsDead)
        {
            RaiseOnDead();
        }
    }

    /// <summary>
    /// Drops HP straight to 0 and returns early for a unit already dead. It raises OnDead before
    /// OnHPChanged, the reverse of TakeDamage, with the old HP as the lost amount.
    /// </summary>
    public virtual void InstantDead()
    {
        if (IsDead)
        {
            return;
        }

        int oldHP = currentHP;

        currentHP = 0;

        RaiseOnDead();

        if (OnHPChanged != null)
        {
            OnHPChanged(this, 0, oldHP, MaxHP, -oldHP, new AttackInfo());
        }
    }

    /// <summary>
    /// A diseased unit gains nothing and no event fires. Otherwise each heal potency modifier adds
    /// its value for the base amount, negatives are floored at 0, and HP is clamped to MaxHP.
    /// Example: 100 HP of 200, healing 50 with a modifier yielding 10, ends at 160.
    /// </summary>
    public virtual void HealthRegen(int amount)
    {
        if (IsDiseased())
        {
            return;
        }

        float result = amount;
        float healResult = result;

        foreach (AbilityGameplayTO healPotency in healPotencyModifiers)
        {
            healResult += StatModifierAbility.Calculate(healPotency, result);
        }

        if (healResult < 0)
        {
            healResult = 0;
        }

        int oldHP = currentHP;
        // The cast to int drops any fraction of the potency-adjusted heal.
        currentHP = Mathf.Clamp(currentHP + (int)healResult, 0, MaxHP);

        if (OnHPChanged != null)
        {
            // The event delta is the requested amount, not the potency-adjusted or clamped gain
            // actually applied.
            OnHPChanged(this, currentHP, oldHP, MaxHP, amount, new AttackInfo());
        }
    }

    public abstract void AddBuffIcon(AbilityGameplayTO ability);

    /// <summary>
    /// CalculateBreakIce calls this on the defender to clear the freeze icon when ice breaks.
    /// </summary>
    public abstract void RemoveBuffIcon(AbilityGameplayTO ability);

	public abstract void RemoveBuffIcons();
}

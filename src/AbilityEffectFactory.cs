/*
 * Spawns the visual and text feedback for abilities and casts on battle units. ShowFeedback maps
 * an ability's action and damage type to a prefab name, looks the prefab up through PrefabManager,
 * attaches a copy to the unit and hands it to the unit's StatusEffectController.
 * CreateIceExplosion and CreateCastingEffect place free-standing effects at a unit's current world
 * position. Listeners learn of new effects through two events: OnAbilityEffectCreated carries the
 * ability, and OnCastEffectCreated carries nothing. The fields are assigned in the inspector, and
 * the component holds no state between calls besides them.
 */
using UnityEngine;

public class AbilityEffectFactory : MonoBehaviour {
    /// <summary>
    /// Effect dropped at a unit by CreateIceExplosion; it is not parented, so it stays where the
    /// unit was when it was spawned.
    /// </summary>
    public GameObject iceExplosionPrefab;
    /// <summary>
    /// Cast effect used when the unit is a PlayerCharacterUnit; opponentCastingEffect is used for
    /// an OpponentUnit.
    /// </summary>
    public GameObject playerCastingEffect;
    public GameObject opponentCastingEffect;
    /// <summary>
    /// Floating text prefab used by ShowTextFeedback, which spawns it as a child of this
    /// component's GameObject.
    /// </summary>
    public HPChangedTextEffect textFeedbackPrefab;
    /// <summary>
    /// Scales the random offset applied to text feedback, in world units per unit of
    /// Util.GetRandomVector3().
    /// </summary>
    public float positionRange = .5f;
    public delegate void OnAbilityEffectCreatedHandler(AbilityGameplayTO ability);
    /// <summary>
    /// Raised by ShowFeedback after the effect is attached and registered with the unit, and not
    /// raised when no prefab matches the ability.
    /// </summary>
    public event OnAbilityEffectCreatedHandler OnAbilityEffectCreated;
   

    public delegate void OnCastEffectCreatedHandler();
    /// <summary>
    /// Raised by CreateCastingEffect only when a prefab was instantiated, which means the unit was
    /// a player or opponent unit.
    /// </summary>
    public event OnCastEffectCreatedHandler OnCastEffectCreated;
   
    
    /// <summary>
    /// Entry point for showing an ability on a unit. If GetAbilityEffect yields no prefab, the
    /// method returns without spawning anything and without raising the event. Actions whose name
    /// lookup is left empty take this lookup path as well.
    /// </summary>
    public void ShowFeedback(BaseCharacterUnit unit, AbilityGameplayTO ability)
    {
        GameObject newEffect = GetAbilityEffect(ability);

        if (newEffect != null)
        {
            ShowEffectFeedback(newEffect, unit, ability);

            if (OnAbilityEffectCreated != null)
            {
                OnAbilityEffectCreated(ability);
            }
        }
    }

    /// <summary>
    /// Spawns at the default spawn position first and then moves the effect to the unit's world
    /// position; the unit is neither tracked nor stored.
    /// </summary>
    public void CreateIceExplosion(BaseCharacterUnit unit)
    {
        GameObject newEffect = Instantiate(iceExplosionPrefab, Util.GetDefaultSpawnPosition(), Quaternion.identity) as GameObject;
        newEffect.transform.position = unit.transform.position;
    }

    #region Effect

    /// <summary>
    /// Instantiates a copy of the looked-up prefab and moves it under the unit. SetParent keeps the
    /// world position, and the following line then zeroes the local position, so the effect ends at
    /// the unit's pivot whatever the spawn point was. Ownership of the instance passes to the
    /// unit's StatusEffectController, which receives it together with the ability; this class keeps
    /// no reference to it.
    /// </summary>
    private void ShowEffectFeedback(GameObject effect, BaseCharacterUnit unit, AbilityGameplayTO ability)
    {
        GameObject newEffect = Instantiate(effect, Util.GetDefaultSpawnPosition(), Quaternion.identity) as GameObject;
        newEffect.transform.SetParent(unit.transform, true);
        newEffect.transform.localPosition = Vector3.zero;
        unit.StatusEffectController.AddStatusEffect(ability, newEffect);
    }
    #endregion

    #region Text Feedback    
    /// <summary>
    /// Builds a floating label for the ability. GetTextFeedback can return an empty string, for
    /// example for HPAddition, which has no case there, and that empty string is passed to Init
    /// unchanged.
    /// </summary>
    private void ShowTextFeedback(AbilityGameplayTO ability, BaseCharacterUnit unit)
    {
        HPChangedTextEffect textFeedback = Util.CreatePrefab<HPChangedTextEffect>(textFeedbackPrefab, this.gameObject.transform, false);
        textFeedback.transform.position = GetRandomPosition(unit.transform.position);
        textFeedback.Init(GetTextFeedback(ability));
    }

    /// <summary>
    /// Jitters a position in x and y while keeping the original depth. For example, an original
    /// position of (1, 2, 5), a random vector of (0.4, -0.6, 0.8) and a positionRange of 0.5 give
    /// (1.2, 1.7, 5.4), and z is then reset to 5.
    /// </summary>
    private Vector3 GetRandomPosition(Vector3 originalPosition)
    {
        Vector3 randomPosition = originalPosition + Util.GetRandomVector3() * positionRange;
        // Restoring z keeps the label on the same depth plane as the unit; only the x and y
        // offsets remain.
        randomPosition.z = originalPosition.z;
        return randomPosition;
    }
    #endregion

    /// <summary>
    /// Selects a prefab name from the ability's action and, for some actions, from its damage type
    /// as well, then resolves the name through PrefabManager. The name starts empty and stays empty
    /// for any action or damage-type pair that no branch assigns, and the empty name is still
    /// passed to the lookup. ShowFeedback relies on a null result to skip the effect.
    /// </summary>
    private GameObject GetAbilityEffect(AbilityGameplayTO ability)
    {
        string effectName = string.Empty;

        // Determine which effect to be used.
        switch (ability.AbilityInfo.action)
        {
            case AbilityVO.ActionType.HPAddition:
                effectName = "FxHeal";
                break;
            case AbilityVO.ActionType.AttackAddition:
                // Only Physical and Magical damage types pick a name here; any other damage type
                // leaves the name empty for AttackAddition.
                if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
                    effectName = "FxAtk+";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
                    effectName = "FxMatk+";
                }
                break;
            case AbilityVO.ActionType.AttackReduction:
                if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
                    effectName = "FxAtk-";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
                    effectName = "FxMatk-";
                }
                break;
            case AbilityVO.ActionType.DefenseAddition:
                if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
                    effectName = "FxDef+";
                } else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
                    effectName = "FxMDef+";
                }
                break;
            case AbilityVO.ActionType.DefenseReduction:
                if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
                    effectName = "FxDef-";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
                    effectName = "FxMDef-";
                }
                break;
            case AbilityVO.ActionType.CriticalChanceAddition:
                effectName = "FxCriticalRate+";
                break;
            case AbilityVO.ActionType.CriticalChanceReduction:
                effectName = "FxCriticalRate-";
                break;
            case AbilityVO.ActionType.CriticalDamageAddition:
                effectName = "FxCriticalDMG+";
                break;
            case AbilityVO.ActionType.CriticalDamageReduction:
                effectName = "FxCriticalDMG-";
                break;
            case AbilityVO.ActionType.BlockChanceAddition:
                effectName = "FxBlockChance+";
                break;
            case AbilityVO.ActionType.BlockChanceReduction:
                effectName = "FxBlockChance-";
                break;
            case AbilityVO.ActionType.BlockDamageAddition:
                effectName = "FxBlockDMG+";
                break;
            case AbilityVO.ActionType.BlockDamageReduction:
                effectName = "FxBlockDMG-";
                break;
            // AOE and SingleTarget share the Physical prefab name. Fire, Water and Wood each get
            // an elemental name, and damage types not listed keep the empty name.
            case AbilityVO.ActionType.DamageOutputAddition:
                if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
                    effectName = "FxDmg+";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
                    effectName = "FxMdmg+";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.AOE) {
                    effectName = "FxDmg+";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.SingleTarget) {
                    effectName = "FxDmg+";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Fire) {
                    effectName = "FxFireDMG+";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Water) {
                    effectName = "FxWaterDMG+";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Wood) {
                    effectName = "FxNatureDMG+";
                }
                break;
            // Mirrors DamageOutputAddition with the reduction names, using the same rules for each
            // damage type.
            case AbilityVO.ActionType.DamageOutputReduction:
                if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
                    effectName = "FxDmg-";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
                    effectName = "FxMdmg-";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.AOE) {
                    effectName = "FxDmg-";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.SingleTarget) {
                    effectName = "FxDmg-";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Fire) {
                    effectName = "FxFireDMG-";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Water) {
                    effectName = "FxWaterDMG-";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Wood) {
                    effectName = "FxNatureDMG-";
                }
                break;
            // Every listed damage type assigns the empty name, so this action takes the same path
            // through the prefab lookup as an unmatched one.
            case AbilityVO.ActionType.DamageInputAddition:
                if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
                    effectName = string.Empty;
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
                    effectName = string.Empty;
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.AOE) {
                    effectName = string.Empty;
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.SingleTarget) {
                    effectName = string.Empty;
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Fire) {
                    effectName = string.Empty;
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Water) {
                    effectName = string.Empty;
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Wood) {
                    effectName = string.Empty;
                }
                break;
            // Only Physical, Magical and AOE get a barrier prefab; the remaining damage types
            // assign the empty name.
            case AbilityVO.ActionType.DamageInputReduction:
                if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Physical) {
                    effectName = "FxPhysicalBarrier";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Magical) {
                    effectName = "FxMagicalBarrier";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.AOE) {
                    effectName = "FxAoeBarrier";
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.SingleTarget) {
                    effectName = string.Empty;
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Fire) {
                    effectName = string.Empty;
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Water) {
                    effectName = string.Empty;
                }
                else if (ability.AbilityInfo.damage_type == AbilityVO.DamageType.Wood) {
                    effectName = string.Empty;
                }
                break;
            case AbilityVO.ActionType.PoisonDamageAddition:
                effectName = "FxPoisionDMG+";
                break;
            // Uses the same name as DamageOutputAddition with Fire damage, so both show the same
            // prefab.
            case AbilityVO.ActionType.BurnDamageAddition:
                effectName = "FxFireDMG+";
                break;
            case AbilityVO.ActionType.DefenseIgnore:
                effectName = "FxTrueDamage";
                break;
            case AbilityVO.ActionType.Taunt:
                effectName = "FxTaunt";
                break;
            case AbilityVO.ActionType.TargetWeightAddition:
                effectName = "FxTargetWeight+";
                break;
            case AbilityVO.ActionType.TargetWeightReduction:
                effectName = "FxTargetWeight-";
                break;
            case AbilityVO.ActionType.HealPotencyAddition:
                effectName = "FxHealPotency+";
                break;
            case AbilityVO.ActionType.HealPotencyReduction:
                effectName = "FxHealPotency-";
                break;
            case AbilityVO.ActionType.Revive:
                effectName = "FxRevive";
                break;
            case AbilityVO.ActionType.Poison:
                effectName = "FxPoision";
                break;
            case AbilityVO.ActionType.PoisonImmunity:
                effectName = "FxImmunePoision";
                break;
            case AbilityVO.ActionType.Burn:
                effectName = "FxBurn";
                break;
            case AbilityVO.ActionType.BurnImmunity:
                effectName = "FxImmuneBurn";
                break;
            case AbilityVO.ActionType.Blind:
                effectName = "FxBlind";
                break;
            case AbilityVO.ActionType.BlindImmunity:
                effectName = "FxImmuneBlind";
                break;
            case AbilityVO.ActionType.Stun:
                effectName = "FxStun";
                break;
            case AbilityVO.ActionType.StunImmunity:
                effectName = "FxImmuneStun";
                break;
            case AbilityVO.ActionType.Freeze:
                effectName = "FxFreeze01";
                break;
            case AbilityVO.ActionType.FreezeImmunity:
                effectName = "FxImmuneFreeze";
                break;
            case AbilityVO.ActionType.Disease:
                effectName = "FxDisease";
                break;
            case AbilityVO.ActionType.DiseaseImmunity:
                effectName = "FxImmuneDisease";
                break;
            case AbilityVO.ActionType.Silence:
                effectName = "FxSilence";
                break;
            // This action, DispelImmunity, AttackReductionImmunity and DefenseReductionImmunity
            // all assign the empty name.
            case AbilityVO.ActionType.SilenceImmunity:
                effectName = string.Empty;
                break;
            case AbilityVO.ActionType.Dispel:
                effectName = "FxDispel";
                break;
            case AbilityVO.ActionType.DispelImmunity:
                effectName = string.Empty;
                break;
            case AbilityVO.ActionType.Cleanse:
                effectName = "FxCleanse";
                break;
            case AbilityVO.ActionType.DebuffImmunity:
                effectName = "FxDebuffImmune";
                break;
            case AbilityVO.ActionType.AttackReductionImmunity:
                effectName = string.Empty;
                break;
            case AbilityVO.ActionType.DefenseReductionImmunity:
                effectName = string.Empty;
                break;
            // Actions with no case here, such as those without a listed effect, keep the empty
            // name.
            default:
                break;
      }

    // The result is null-checked by ShowFeedback before it is used.
    return Singleton<PrefabManager>.Instance.GetPrefabReferenceByName(effectName);
  }

  /// <summary>
  /// Maps the action alone to a label; damage type is not considered. HPAddition and any action
  /// without a case return the empty string.
  /// </summary>
  private string GetTextFeedback(AbilityGameplayTO ability) {
      string feedbackString = string.Empty;

      // Determine which text to be used.
      switch (ability.AbilityInfo.action) {
            case AbilityVO.ActionType.AttackAddition:
                feedbackString = "ATK Up";
                break;
            case AbilityVO.ActionType.AttackReduction:
                feedbackString = "ATK Down";
                break;
            case AbilityVO.ActionType.DefenseAddition:
                feedbackString = "DEF Up";
                break;
            case AbilityVO.ActionType.DefenseReduction:
                feedbackString = "DEF Down";
                break;
            case AbilityVO.ActionType.CriticalChanceAddition:
                feedbackString = "CRIT% UP";
                break;
            case AbilityVO.ActionType.CriticalChanceReduction:
                feedbackString = "CRIT% DOWN";
                break;
            case AbilityVO.ActionType.CriticalDamageAddition:
                feedbackString = "CRIT DMG UP";
                break;
            case AbilityVO.ActionType.CriticalDamageReduction:
                feedbackString = "CRIT DMG DOWN";
                break;
            case AbilityVO.ActionType.BlockChanceAddition:
                feedbackString = "BLOCK% UP";
                break;
            case AbilityVO.ActionType.BlockChanceReduction:
                feedbackString = "BLOCK% DOWN";
                break;
            case AbilityVO.ActionType.BlockDamageAddition:
                feedbackString = "BLOCK DMG UP";
                break;
            case AbilityVO.ActionType.BlockDamageReduction:
                feedbackString = "BLOCK DMG DOWN";
                break;
            case AbilityVO.ActionType.DamageOutputAddition:
                feedbackString = "Damage out UP";
                break;
            case AbilityVO.ActionType.DamageOutputReduction:
                feedbackString = "Damage out DOWN";
                break;
            case AbilityVO.ActionType.DamageInputAddition:
                feedbackString = "Damage in UP";
                break;
            case AbilityVO.ActionType.DamageInputReduction:
                feedbackString = "Damage in DOWN";
                break;
            case AbilityVO.ActionType.DefenseIgnore:
                feedbackString = "Defense ignore";
                break;
            case AbilityVO.ActionType.Taunt:
                feedbackString = "Taunt";
                break;
            case AbilityVO.ActionType.TargetWeightAddition:
                feedbackString = "Target Weight Up";
                break;
            case AbilityVO.ActionType.TargetWeightReduction:
                feedbackString = "Target Weight Down";
                break;
            case AbilityVO.ActionType.HealPotencyAddition:
                feedbackString = "Heal Potency Up";
                break;
            case AbilityVO.ActionType.HealPotencyReduction:
                feedbackString = "Heal Potency Down";
                break;
            case AbilityVO.ActionType.Revive:
                feedbackString = "Revive";
                break;
            case AbilityVO.ActionType.Poison:
                feedbackString = "Poison";
                break;
            case AbilityVO.ActionType.PoisonImmunity:
                feedbackString = "Poison Immunity";
                break;
            case AbilityVO.ActionType.Burn:
                feedbackString = "Burn";
                break;
            case AbilityVO.ActionType.BurnImmunity:
                feedbackString = "Burn Immunity";
                break;
            case AbilityVO.ActionType.Blind:
                feedbackString = "Blind";
                break;
            case AbilityVO.ActionType.BlindImmunity:
                feedbackString = "Blind Immunity";
                break;
            case AbilityVO.ActionType.Stun:
                feedbackString = "Stun";
                break;
            case AbilityVO.ActionType.StunImmunity:
                feedbackString = "Stun Immunity";
                break;
            case AbilityVO.ActionType.Freeze:
                feedbackString = "Freeze";
                break;
            case AbilityVO.ActionType.FreezeImmunity:
                feedbackString = "Freeze Immunity";
                break;
            case AbilityVO.ActionType.Disease:
                feedbackString = "Disease";
                break;
            case AbilityVO.ActionType.DiseaseImmunity:
                feedbackString = "Disease Immunity";
                break;
            case AbilityVO.ActionType.Silence:
                feedbackString = "Silence";
                break;
            case AbilityVO.ActionType.SilenceImmunity:
                feedbackString = "Silence Immunity";
                break;
            case AbilityVO.ActionType.Dispel:
                feedbackString = "Dispel";
                break;
            case AbilityVO.ActionType.DispelImmunity:
                feedbackString = "Dispel Immunity";
                break;
            case AbilityVO.ActionType.Cleanse:
                feedbackString = "Cleanse";
                break;
            case AbilityVO.ActionType.DebuffImmunity:
                feedbackString = "Debuff Immunity";
                break;
            case AbilityVO.ActionType.AttackReductionImmunity:
                feedbackString = "Atk Down Immunity";
                break;
            case AbilityVO.ActionType.DefenseReductionImmunity:
                feedbackString = "Def Down Immunity";
                break;
            default:
            break;
      }

    return feedbackString;
  }

  /// <summary>
  /// Picks the cast prefab by the unit's runtime type. A unit that is neither a PlayerCharacterUnit
  /// nor an OpponentUnit gets no effect, and no event is raised for it.
  /// </summary>
  public void CreateCastingEffect(BaseCharacterUnit unit)
  {
    GameObject effect = null;
    if (unit is PlayerCharacterUnit)
    {
      effect = Instantiate(playerCastingEffect, Util.GetDefaultSpawnPosition(), Quaternion.identity) as GameObject;
    }
    else if (unit is OpponentUnit)
    {
      effect = Instantiate(opponentCastingEffect, Util.GetDefaultSpawnPosition(), Quaternion.identity) as GameObject;
    }

        if (effect != null) {
            // The instance has no parent, so setting its local position places it at the unit's
            // world position; the effect does not follow the unit afterwards.
            effect.transform.localPosition = unit.transform.position;

            if (OnCastEffectCreated != null) {
                OnCastEffectCreated();
            }
        }
    }
}

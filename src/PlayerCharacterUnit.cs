/*
 * Runs a player hero: it attacks, tracks same-element combos, adds up damage and shows buffs on
 * its ability button. Init sets the damage type, runs the shared unit setup and stores the team
 * controller, character info and iuid. DoAttack ignores allied targets. A successful hit applies
 * damage, updates the combo, adds to totalDamage and raises OnAttack; a failed one lets the target
 * fight back. TestAttack predicts damage through the opponent's TestDamage. SetAbilityButton must
 * be called before death, buff, cast or area checks, since they read the button.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlayerCharacterUnit
/// </summary>
public class PlayerCharacterUnit : BaseCharacterUnit, IComboChanged, IHealthChanged
{
    public int ownerID;
    [HideInInspector]
    public int attackOrder = int.MaxValue;
    public CoopCharacterController coopController;
    public CoopFeedbackObject coopFeedback;
    private CharacterInfoVO characterInfoVO;
    private TeamController teamController;
    private ActiveAbilityButton abilityButton;
    public float targetWeight;
    /// <summary>
    /// Adds up the damage passed to targets, before their own reductions.
    /// </summary>
    public int totalDamage = 0;
    private int comboCount;
    private string iuid;
    public delegate void OnAttackHandler(PlayerCharacterUnit sender, IDestructible target, bool isElementalAbility);
    public event ComboChangedHandler OnComboChanged;
    public event OnAttackHandler OnAttack;
    public TeamController TeamController
    {
        get { return teamController; }
    }
    public CharacterInfoVO CharacterInfoVO
    {
        get { return characterInfoVO; }
    }
    /// <summary>
    /// Each modifier is computed against the base weight, not the running sum, and the total is
    /// floored at 0. With a base of 10 and modifiers of -4 and -8, the sum is -2, which becomes 0.
    /// </summary>
    public void SetTargetWeight()
    {
        float newWeight = characterInfoVO.target_weight;
        float weightSum = newWeight;
        foreach (var ability in targetWeightModifiers)
        {
            weightSum += StatModifierAbility.Calculate(ability, newWeight);
        }
        if (weightSum < 0)
        {
            weightSum = 0;
        }
        targetWeight = weightSum;
    }

    public void SetAbilityButton(ActiveAbilityButton abilityButton)
    {
        this.abilityButton = abilityButton;
    }

    public ActiveAbilityButton AbilityButton
    {
        get { return abilityButton; }
    }
    public int ComboCount
    {
        get { return comboCount; }
    }
    public string IUID
    {
        get { return iuid; }
    }

    public void Init(Stats baseStats, CharacterInfoVO characterInfoVO, ElementalTypes element
        , List<PlayerAbilityClusterRO> abilities, List<PassiveAbilityTypes> passiveAbilities, BaseElementAbility elementAbility
        , TeamController teamController, string iuid, RendererController rendererController, AbilityController abilityController, CastAbilityView castAbilityView
        , SpecialAttackSceneController specialAttackSceneController)
    {
        if (characterInfoVO.damage_type == DamageType.Physical)
        {
            DamageType = DamageType.Physical;
        }
        else if (characterInfoVO.damage_type == DamageType.Magical)
        {
            DamageType = DamageType.Magical;
        }
        Init(baseStats, element, passiveAbilities, elementAbility, rendererController, abilityController, castAbilityView, specialAttackSceneController, abilities);
        this.teamController = teamController;
        this.characterInfoVO = characterInfoVO;
        this.iuid = iuid;
    }

    public override void DoAttack(IDestructible target, bool isDirectHit, bool isElementalAbility = false)
    {
        // Allied targets are skipped before any combo or damage change.
        if (target is PlayerCharacterUnit)
        {
            return;
        }

        if (CanAttack())
        {
            AttackInfo attackInfo = new AttackInfo();
            int attackDamage = GetAttackPower(target, ref attackInfo, isDirectHit);
            target.TakeDamage(this, attackDamage, Element, attackInfo, isDirectHit);

            updateComboCount(target);

            totalDamage += attackDamage;
            if (OnAttack != null)
            {
                OnAttack(this, target, isElementalAbility);
            }
        }
        else
        {
            // A failed attack lets the target strike back and always resets the combo to 0.
            target.FightBack(this);
            updateComboCount(null);
        }
    }

    public int TestAttack(OpponentUnit target, bool isDirectHit, bool isElementalAbility = false, bool returnMinDamage = true)
    {
        int attackDamage = 0;
        // Returns 0 when the unit cannot attack or has no target.
        if (CanAttack() && target != null)
        {
            AttackInfo attackInfo = new AttackInfo();
            int rawAttackDamage = GetAttackPower(target, ref attackInfo, isDirectHit);
            attackDamage = target.TestDamage(this, rawAttackDamage, Element, attackInfo, isDirectHit, returnMinDamage);
        }

        return attackDamage;
    }

    public override void TakeDamage(IAttackable attacker, int damageAmount, ElementalTypes damageElement, AttackInfo attackSpec, bool isDirectHit)
    {
        base.TakeDamage(attacker, damageAmount, damageElement, attackSpec, isDirectHit);

        if (IsDead)
        {
            // disable ability button
            abilityButton.DisableButton();
            abilityButton.buffIconController.RemoveBuffs();
        }
    }

    /// <summary>
    /// Increments the combo only against a character of the same element; anything else resets it
    /// to 0. The event fires only on a change: from 2, a same-element hit gives (3, 2), a mismatch
    /// gives (0, 3), and a miss at 0 raises nothing.
    /// </summary>
    private void updateComboCount(IDestructible target)
    {
        BaseCharacterUnit targetUnit = target as BaseCharacterUnit;
        int prevCombo = comboCount;
        if (targetUnit != null)
        {
            if (targetUnit.Element == Element)
            {
                comboCount++;
            }
            else
            {
                comboCount = 0;
            }
        }
        else
        {
            comboCount = 0;
        }

        if (OnComboChanged != null && prevCombo != comboCount)
        {
            OnComboChanged(this, comboCount, prevCombo);
        }
    }

    public void AddChestReward(ChestReward reward)
    {
        teamController.AddChestReward(reward);
    }

    public bool WillCastAbility()
    {
        // Reads only the first active ability, and requires the button to be activated.
        return HasActiveAbility() && GetActiveAbilities()[0].IsCastType() && AbilityButton.isActivated;
    }

    public override void RemoveModifiersByAbility(AbilityGameplayTO ability)
    {
        base.RemoveModifiersByAbility(ability);

        RemoveModifierType removeModifierType = RemoveModifierType.Dispel;
        // Cleanse abilities use Cleanse mode, and all others use Dispel.
        if (ability.AbilityInfo.action == AbilityVO.ActionType.Cleanse)
        {
            removeModifierType = RemoveModifierType.Cleanse;
        }
        AbilityButton.buffIconController.RemoveBuffsByAbility(removeModifierType);
    }

    public override void Revive(AbilityGameplayTO ability)
    {
        teamController.ReviveUnit(this, ability);
    }

    public override string GetSrc()
    {
        return characterInfoVO.src;
    }

    public override bool HasAreaAttackAbility()
    {
        // Area attacks count only while the ability button is activated.
        return base.HasAreaAttackAbility() && AbilityButton.isActivated;
    }

    public override void AddBuffIcon(AbilityGameplayTO ability)
    {
        if (!ability.AbilityInfo.buff_src.IsNullOrEmpty())
        {
            AbilityButton.buffIconController.AddBuff(ability);
        }
    }

    public override void RemoveBuffIcon(AbilityGameplayTO ability)
    {
        abilityButton.buffIconController.RemoveBuff(ability);
    }

    public override void RemoveBuffIcons()
    {
        AbilityButton.buffIconController.RemoveBuffs();
    }
}

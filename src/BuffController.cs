/*
 * Holds one unit's active buffs and the buffs queued for feedback display. AddBuff keeps at most
 * one non-rune buff per action and damage type, putting a clone in place when the newcomer is more
 * beneficial for the unit's stats, while AddExistingBuff appends unchecked. AddFeedbackBuff drops
 * repeats, and RemoveAllBuffs empties both lists and the unit's icons.
 */
using System.Collections.Generic;

public class BuffController
{
    public List<AbilityGameplayTO> buffs = new List<AbilityGameplayTO>();
    public List<AbilityGameplayTO> feedbackBuffs = new List<AbilityGameplayTO>();

    BaseCharacterUnit unit;

    public BuffController(BaseCharacterUnit unit)
    {
        this.unit = unit;
    }

    public void AddExistingBuff(AbilityGameplayTO ability)
    {
        buffs.Add(ability);
    }

    public void AddBuff(AbilityGameplayTO ability)
    {
        // The clone is a new object, so it starts at age 0 and counts as newly cast whatever the
        // source's age was.
        AbilityGameplayTO abilityClone = new AbilityGameplayTO(ability.AbilityRO, ability.Caster);

        // Rune-sourced buffs are never matched, so they sit alongside any buff with the same
        // action and damage type.
        AbilityGameplayTO buffAbility = buffs.Find(x => x.AbilityRO.sourceType != PlayerAbilityClusterRO.SourceType.Rune &&
                                                        x.AbilityInfo.action == ability.AbilityInfo.action &&
                                                        x.AbilityInfo.damage_type == ability.AbilityInfo.damage_type);

        if (buffAbility == null)
        {
            buffs.Add(abilityClone);
        }
        else
        {
            // On no gain the existing buff stays and the newcomer is dropped.
            if (StatModifierAbility.IsMoreBeneficial(ability, buffAbility, unit.UnitStats))
            {
                buffs.Remove(buffAbility);
                buffs.Add(abilityClone);
            }
        }
    }

    public void AddFeedbackBuff(AbilityGameplayTO ability)
    {
        AbilityGameplayTO feedbackAbility = feedbackBuffs.Find(x => x.AbilityInfo.action == ability.AbilityInfo.action && x.AbilityInfo.damage_type == ability.AbilityInfo.damage_type);

        if (feedbackAbility == null)
        {
            feedbackBuffs.Add(ability);
        }
    }

    public void RemoveAllBuffs()
    {
        buffs.Clear();
        feedbackBuffs.Clear();
        unit.RemoveBuffIcons();
    }
}

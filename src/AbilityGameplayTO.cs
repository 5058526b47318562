/// <summary>
/// Pairs one ability cluster record with the unit that cast it and counts its age in turns.
/// AbilityInfo gives null when no record is held, and the predicates read the ability's animation
/// type, action, target and timing. Age starts at 0, which counts as newly cast; each
/// UpdateExpiration call adds one, and the ability is expired once age reaches turn_duration.
/// </summary>
public class AbilityGameplayTO
{
    public AbilityGameplayTO(PlayerAbilityClusterRO abilityRO, BaseCharacterUnit caster)
    {
        AbilityRO = abilityRO;
        Caster = caster;
    }

    public AbilityVO AbilityInfo
    {
        get
        {
            if (AbilityRO == null)
            {
                return null;
            }
            return AbilityRO.ability;
        }
    }

    public PlayerAbilityClusterRO AbilityRO { get; private set; }

    public BaseCharacterUnit Caster { get; private set; }

    /// <summary>
    /// A turn_duration of 2 expires after two UpdateExpiration calls; a turn_duration of 0 counts
    /// as expired and newly cast at the same time.
    /// </summary>
    int age = 0; // used by expiring abilities to know how much time is spent on that ability
    int statusEffectDamage; // damage of the ability if it will be applied through damage status effect.

    public void SetStatusEffectDamage(int damage)
    {
        statusEffectDamage = damage;
    }

    public int GetStatusEffectDamage()
    {
        return statusEffectDamage;
    }

    public bool IsCastType()
    {
        return AbilityInfo.animation_type == AbilityVO.AnimationType.Cast;
    }

    public bool IsSpecialAttack()
    {
        return AbilityInfo.animation_type == AbilityVO.AnimationType.StrongAttack;
    }

    public bool IsPassive()
    {
        return AbilityInfo.animation_type == AbilityVO.AnimationType.Passive;
    }

    public bool IsStatusEffect()
    {
        return AbilityInfo.IsStatusEffect();
    }

    public bool IsRevive()
    {
        return AbilityInfo.action == AbilityVO.ActionType.Revive;
    }

    public int Lifetime
    {
        get
        {
            return AbilityInfo.turn_duration;
        }
    }

    public void UpdateExpiration()
    {
        age++;
    }

    public bool IsExpired()
    {
        return age >= Lifetime;
    }

    /// <summary>
    /// Age 0 is what makes ApplyAbility roll the success chance and ShouldAddBuffIcon hold back an
    /// icon.
    /// </summary>
    public bool IsNewlyCasted()
    {
        return age == 0;
    }

    public bool IsOnHitType()
    {
        return AbilityInfo.when_to_apply == AbilityVO.WhenToApply.OnHit;
    }

    /// <summary>
    /// Both timing and target must match; an OnHit ability aimed at AlliesSelf instead satisfies
    /// ShouldApplyToSelfOnHit.
    /// </summary>
    public bool ShouldApplyToEnemyOnHit()
    {
        return AbilityInfo.when_to_apply == AbilityVO.WhenToApply.OnHit && AbilityInfo.target == AbilityVO.TargetType.EnemiesHit;
    }

    public bool ShouldApplyToSelfOnHit()
    {
        return AbilityInfo.when_to_apply == AbilityVO.WhenToApply.OnHit && AbilityInfo.target == AbilityVO.TargetType.AlliesSelf;
    }

    public bool ShouldApplyBeforeHit()
    {
        return AbilityInfo.when_to_apply == AbilityVO.WhenToApply.BeforeHit;
    }

    public bool IsEffectLoop()
    {
        return AbilityInfo.IsEffectLoop();
    }
}

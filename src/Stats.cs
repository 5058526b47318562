/*
 * Holds a character's combat values as integers and combines them with StatsModifier, whose double
 * fields allow fractional changes. Attack and Defense pick the magical or physical value according
 * to damageType. Every operator returns a new Stats and truncates each double result toward zero
 * with an int cast. Adding or subtracting two Stats goes through a modifier built from the right
 * operand. damageType is not carried into any operator result, which keeps the enum's default.
 */
using System;

/// <summary>
/// Stats.
/// </summary>
[Serializable]
public class Stats
{
    public int hitPoint;
    public int physicalAttack;
    public int magicalAttack;
    public int physicalDefense;
    public int magicalDefense;
    public DamageType damageType;

    public Stats() { }

    /// <summary>
    /// The magicAttack parameter fills magicalAttack.
    /// </summary>
    public Stats(int hitPoint, int physicalAttack, int magicAttack, int physicalDefense, int magicalDefense, DamageType damageType)
    {
        this.hitPoint = hitPoint;
        this.physicalAttack = physicalAttack;
        this.magicalAttack = magicAttack;
        this.physicalDefense = physicalDefense;
        this.magicalDefense = magicalDefense;
        this.damageType = damageType;
    }

    /// <summary>
    /// Gets the attack.
    /// </summary>
    /// <value>The attack.</value>
    public int Attack
    {
        // Any damage type other than Magical or Physical yields 0.
        get
        {
            if (damageType == DamageType.Magical)
            {
                return magicalAttack;
            }
            else if (damageType == DamageType.Physical)
            {
                return physicalAttack;
            }
            return 0;
        }
    }

    /// <summary>
    /// Gets the defense.
    /// </summary>
    /// <value>The defense.</value>
    public int Defense
    {
        // Mirrors Attack: magical or physical defense by damageType, otherwise 0.
        get
        {
            if (damageType == DamageType.Magical)
            {
                return magicalDefense;
            }
            else if (damageType == DamageType.Physical)
            {
                return physicalDefense;
            }
            return 0;
        }
    }

    /// <summary>
    /// The right operand's integers become doubles exactly, so this is plain field-by-field
    /// addition.
    /// </summary>
    public static Stats operator +(Stats stats1, Stats stats2)
    {
        return stats1 + new StatsModifier(stats2);
    }

    public static Stats operator -(Stats stats1, Stats stats2)
    {
        return stats1 - new StatsModifier(stats2);
    }

    /// <summary>
    /// Each sum is truncated, for example hitPoint 100 plus modifier 20.9 gives 120.9 and becomes
    /// 120.
    /// </summary>
    public static Stats operator +(Stats stats, StatsModifier modifier)
    {
        return new Stats()
        {
            hitPoint = (int)(stats.hitPoint + modifier.hitPoint),
            physicalAttack = (int)(stats.physicalAttack + modifier.physicalAttack),
            magicalAttack = (int)(stats.magicalAttack + modifier.magicalAttack),
            physicalDefense = (int)(stats.physicalDefense + modifier.physicalDefense),
            magicalDefense = (int)(stats.magicalDefense + modifier.magicalDefense),
        };
    }

    /// <summary>
    /// Truncation is toward zero, so 10 minus 12.5 gives -2.5 and becomes -2, not -3.
    /// </summary>
    public static Stats operator -(Stats stats, StatsModifier modifier)
    {
        return new Stats()
        {
            hitPoint = (int)(stats.hitPoint - modifier.hitPoint),
            physicalAttack = (int)(stats.physicalAttack - modifier.physicalAttack),
            magicalAttack = (int)(stats.magicalAttack - modifier.magicalAttack),
            physicalDefense = (int)(stats.physicalDefense - modifier.physicalDefense),
            magicalDefense = (int)(stats.magicalDefense - modifier.magicalDefense),
        };
    }

    /// <summary>
    /// Multiplies field by field, for example physicalAttack 105 times 1.5 gives 157.5 and becomes
    /// 157.
    /// </summary>
    public static Stats operator *(Stats stats, StatsModifier modifier)
    {
        return new Stats()
        {
            hitPoint = (int)(stats.hitPoint * modifier.hitPoint),
            physicalAttack = (int)(stats.physicalAttack * modifier.physicalAttack),
            magicalAttack = (int)(stats.magicalAttack * modifier.magicalAttack),
            physicalDefense = (int)(stats.physicalDefense * modifier.physicalDefense),
            magicalDefense = (int)(stats.magicalDefense * modifier.magicalDefense),
        };
    }

    /// <summary>
    /// Scales all five fields by the same factor. Each result truncates toward zero, so 15 times
    /// -0.5 gives -7.5 and becomes -7.
    /// </summary>
    public static Stats operator *(Stats stats, double multiplier)
    {
        return new Stats()
        {
            hitPoint = (int)(stats.hitPoint * multiplier),
            physicalAttack = (int)(stats.physicalAttack * multiplier),
            magicalAttack = (int)(stats.magicalAttack * multiplier),
            physicalDefense = (int)(stats.physicalDefense * multiplier),
            magicalDefense = (int)(stats.magicalDefense * multiplier),
        };
    }
}

/// <summary>
/// Carries per-field changes as doubles and has no damage type. It serves both as an addend and as
/// a per-field multiplier.
/// </summary>
public class StatsModifier
{
    public double hitPoint;
    public double physicalAttack;
    public double magicalAttack;
    public double physicalDefense;
    public double magicalDefense;

    public StatsModifier() { }

    /// <summary>
    /// Puts one value into every field. A value of 0 leaves stats unchanged under addition, and 1
    /// leaves them unchanged under multiplication.
    /// </summary>
    public StatsModifier(double value)
    {
        hitPoint = value;
        physicalAttack = value;
        magicalAttack = value;
        physicalDefense = value;
        magicalDefense = value;
    }

    /// <summary>
    /// Copies the five integer values of a Stats and ignores its damageType.
    /// </summary>
    public StatsModifier(Stats stats)
    {
        hitPoint = stats.hitPoint;
        physicalAttack = stats.physicalAttack;
        magicalAttack = stats.magicalAttack;
        physicalDefense = stats.physicalDefense;
        magicalDefense = stats.magicalDefense;
    }
}

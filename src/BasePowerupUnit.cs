/*
 * A power-up unit that a character collects and that is never counted as a wave member. Subclasses
 * build attack modifiers that carry this unit's age offset, and mark the unit as collected on
 * pickup.
 */
using UnityEngine;

public abstract class BasePowerupUnit : BaseGameUnit, ICollectible
{
    public int ageOffset = 0;
    
    private bool collected = false;

    public override bool IsWaveMember { get { return false; } }

    public bool IsCollected()
    {
        return this.collected;
    }

    protected ModifierType CreateModifier<ModifierType>() 
        where ModifierType : AttackModifier, new()
    {
        var mod = new ModifierType();
        mod.SetAgeOffset(this.ageOffset);
        return mod;
    }

    public virtual void AddToCharacter(BaseCharacterUnit character)
    {
        this.collected = true;
    }
}

/*
 * Tracks the game units that effects are spawned for, and forgets each unit when it raises its
 * destroy event or when the spawner itself is destroyed. Init supplies the container object for
 * subclasses, Register subscribes to the unit and keeps its optional effect components, and
 * OnUnitDestroy undoes both.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class BaseEffectSpawner : MonoBehaviour
{
    protected GameObject effectContainer;
    
    protected List<BaseGameUnit> registeredUnits = new List<BaseGameUnit>();

    protected Dictionary<BaseGameUnit, MonoBehaviour[]> unitComponentEfffects = 
        new Dictionary<BaseGameUnit, MonoBehaviour[]>();

    public void Init(GameObject effectContainer)
    {
        this.effectContainer = effectContainer;
    }

    public virtual void Register(BaseGameUnit unit, params MonoBehaviour[] unitComponentEffects)
    {
        unit.OnUnitDestroy += OnUnitDestroy;

        if (unitComponentEffects != null && unitComponentEffects.Length > 0)
        {
            // Dictionary.Add throws if the same unit is registered twice with effects.
            this.unitComponentEfffects.Add(unit, unitComponentEffects);
        }

        this.registeredUnits.Add(unit);
    }

    protected virtual void OnUnitDestroy(BaseGameUnit unit)
    {
        unit.OnUnitDestroy -= OnUnitDestroy;

        if (this.unitComponentEfffects.ContainsKey(unit))
        {
            this.unitComponentEfffects.Remove(unit);
        }

        this.registeredUnits.Remove(unit);
    }

    protected virtual void OnDestroy()
    {
        // The list is copied first because OnUnitDestroy removes each unit from the list being
        // walked.
        List<BaseGameUnit> unitsToRemove = this.registeredUnits.ToList();

        foreach (BaseGameUnit unit in unitsToRemove)
        {
            OnUnitDestroy(unit);
        }
    }
}

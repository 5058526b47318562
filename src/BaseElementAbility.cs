/*
 * Holds one elemental ability's data and works out which board slots it hits and how hard. A
 * subclass supplies the shape through GetAreaOfEffect, and GetAffectedSlotPositions calls it and
 * makes sure the target slot is in the list. GetAttackMultiplier scales damage only when the unit
 * in the target slot shares the attacker's element. FillArea and DoTrace are helpers a shape can
 * use to add a clamped square or a straight line of positions to a shared result list, skipping
 * duplicates and honouring obstacles.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Base class for elemental ability
/// </summary>
public abstract class BaseElementAbility
{
    /// <summary>
    /// The ability V.
    /// </summary>
    protected ElementAbilityVO abilityVO;

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseElementAbility"/> class.
    /// </summary>
    /// <param name="abilityVO">Ability V.</param>
    public BaseElementAbility(ElementAbilityVO abilityVO)
    {
        this.abilityVO = abilityVO;
    }

    /// <summary>
    /// Gets the ElementAbilityVO.
    /// </summary>
    /// <value>The ElementAbilityVO.</value>
    public ElementAbilityVO ElementAbilityVO
    {
        get
        {
            return abilityVO;
        }
    }

    /// <summary>
    /// Gets the ID.
    /// </summary>
    /// <value>The ID.</value>
    public string ID
    {
        get
        {
            return abilityVO.id;
        }
    }
        
    /// <summary>
    /// Gets the AO esprite.
    /// </summary>
    /// <value>The AO esprite.</value>
    public Sprite AOESprite
    {
        get
        {
            // The sprite is looked up from abilityVO.src through SpriteManager on every read;
            // nothing is cached here.
            return SpriteManager.Instance.GetImage(abilityVO.src, true);
        }
    }

    /// <summary>
    /// Gets the area of effect.
    /// </summary>
    /// <returns>The area of effect.</returns>
    /// <param name="targetPosition">Target position.</param>
    /// <param name="boardDimension">Board dimension.</param>
    protected abstract List<IntVector2> GetAreaOfEffect(IntVector2 targetPosition, IntVector2 boardDimension, List<IntVector2> obstaclePositions);

    /// <summary>
    /// Gets the slot positions affected by this ability.
    /// </summary>
    /// <param name="targetBoard">Target board.</param>
    /// <param name="targetPosition">Target position.</param>
    /// <param name="attacker">Attacker.</param>
    public List<IntVector2> GetAffectedSlotPositions(TeamBoardController targetBoard, IntVector2 targetPosition, BaseCharacterUnit attacker, GameplayManager gameplay)
    {
        List<IntVector2> result = new List<IntVector2>();
        // When the tutorial disables blasts, the shape is skipped and only the target slot is
        // returned; otherwise the shape is asked with no obstacle list.
        if( !gameplay.tutorialController.disableBlast)
            result = GetAreaOfEffect(targetPosition, targetBoard.Dimension, null);
        // Adding the target if absent means the list is never empty, whatever shape the subclass
        // returns.
        if(!result.Contains(targetPosition))
            result.Add(targetPosition);    
        return result;
    }

    /// <summary>
    /// Returns 1 when the elements don't match, else abilityVO.attack_multiplier as a float, so a
    /// multiplier of 2 doubles damage only against a same-element target.
    /// </summary>
    public float GetAttackMultiplier(TeamBoardController targetBoard, IntVector2 targetPosition, BaseCharacterUnit attacker)
    {
        float damage = 1.0f;
        bool isElementMatched = IsElementMatched(targetBoard, targetPosition, attacker);

        if(isElementMatched)
            damage = (float)abilityVO.attack_multiplier;

        return damage;
    }

    public bool IsElementMatched(TeamBoardController targetBoard, IntVector2 targetPosition, BaseCharacterUnit attacker)
    {
        UnitSlot slot = targetBoard.GetSlot(targetPosition.x, targetPosition.y);

        BaseCharacterUnit targetUnit = null;
        // An empty slot, or content that isn't a BaseCharacterUnit, leaves targetUnit null, which
        // counts as no match.
        if(slot.ContentUnit != null)
        {
            targetUnit = slot.ContentUnit as BaseCharacterUnit;
        }

        return (targetUnit != null && (targetUnit.Element == attacker.Element));
    }

    public void FillArea(IntVector2 start, IntVector2 dimension, List<IntVector2> obstacles, List<IntVector2> result,  int length)
    {
        // The square of half-width length around start is clamped to the board: start (0,4) with
        // length 2 on a 5 by 5 board gives x 0 to 2 and y 2 to 4, nine cells.
        int maxY = Mathf.Min(start.y + length, dimension.y - 1);
        int minY = Mathf.Max(start.y - length, 0);

        int maxX = Mathf.Min(start.x + length, dimension.x - 1);
        int minX = Mathf.Max(start.x - length, 0);

        for(int x = minX; x <= maxX; x++)
        {
            for(int y = minY; y <= maxY; y++)
            {
                IntVector2 current = new IntVector2(x, y);

                if(obstacles != null)
                {
                    // Here an obstacle only removes its own cell, and cells behind it are still
                    // filled.
                    if( obstacles.Contains(current) )
                        continue;
                }
                    
                if(!result.Contains(current))
                    result.Add(current);
            }
        }
    }

    public void DoTrace(IntVector2 start, IntVector2 dimension, List<IntVector2> obstacles, List<IntVector2> result, int length, IntVector2 direction)
    {
        int maxY = Mathf.Min(start.y + length, dimension.y - 1);
        int minY = Mathf.Max(start.y - length, 0);

        int maxX = Mathf.Min(start.x + length, dimension.x - 1);
        int minX = Mathf.Max(start.x - length, 0);

        // This is seeded off the board so the first step never matches it. The loop then stops
        // when a step leaves current unchanged, as with a zero direction, instead of spinning
        // forever.
        IntVector2 lastCheckedPos = new IntVector2(-1, -1);

        for(IntVector2 current = start; (current.x >= minX) && (current.y >= minY) && (current.x <= maxX) && (current.y <= maxY) && (current != lastCheckedPos); lastCheckedPos = current, current += direction)
        {
            if(obstacles != null)
            {
                // Unlike FillArea, an obstacle ends the line, so cells beyond it are not reached.
                if( obstacles.Contains(current) )
                    break;
            }
                    
            if(!result.Contains(current))
                result.Add(current);
        }
    }
}

/*
 * Base for board units: it holds a unit's grid position, the board slots it occupies, its age in
 * turns and the offsets of the cells it spans. EndTurn increments age and then raises OnTurnEnded.
 * OnDestroy clears this unit out of any slot still pointing at it and then raises OnUnitDestroy.
 * Slot helpers find the main slot by matching unitPosition and can move the transform to the
 * averaged world position of the slots.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class BaseGameUnit : MonoBehaviour
{ 
    public IntVector2 unitPosition = new IntVector2(0, 0);
    protected int slotTake = 1;

	protected int age = 1;

    public float slotOccupyTime;

    private IntVector2 unitDimension = new IntVector2(0, 0);

    public readonly List<UnitSlot> slots = new List<UnitSlot>();
    private List<IntVector2> spaningOffsets;

    public Vector3 prevLocalPosition;

    public List<IntVector2> SpanningOffsets
    {
        get
        {
            // Computed once on first access from SlotTake, so a later change to slotTake does not
            // alter the cached list.
            if (spaningOffsets == null)
            {
                spaningOffsets = GetSpaningOffsets(SlotTake);
            }

            return spaningOffsets;
        }
    }

	public int Age
	{
		get 
        { 
            return age; 
        }
	}

    public bool hasSlots
    {
        get { return (slots != null) && (slots.Count > 0); }
    }

    public int SlotTake
    {
        get { return slotTake; }
    }

    public int SlotLaneIndex
    {
        get { return unitPosition.x; }
    }

    public virtual bool IsWaveMember
    {
        get { return false; }
    }

    public delegate void OnUnitDestroyHandler(BaseGameUnit unit);
    public event OnUnitDestroyHandler OnUnitDestroy;

    public delegate void TurnEndedHandler(BaseGameUnit sender);
    public event TurnEndedHandler OnTurnEnded;

    public virtual void EndTurn()
    {
        ++age;
        RaiseTurnEnded();
    }

    protected void RaiseTurnEnded()
    {
        if (OnTurnEnded != null)
        {
            OnTurnEnded(this);
        }
    }

    private List<IntVector2> GetSpaningOffsets(int slotCount)
    {
        List<IntVector2> spaningOffsetList = new List<IntVector2>();

        // the primary slot should always be 0,0
        spaningOffsetList.Add(IntVector2.zero);

        // Counts of 1 and 2 give only the origin, while 3 or more add two cells: SlotTake 3 gives
        // (0,0), (-1,-1) and (0,-1).
        if(slotCount >= 3)
        {
            spaningOffsetList.Add(new IntVector2(-1, -1));
            spaningOffsetList.Add(new IntVector2(0, -1));
        }

        return spaningOffsetList;
    }



	/// <summary>
	/// Averages the world positions of the slots and returns Vector3.zero when there are none. With
	/// includeObstacleHeight, y becomes max(0, average y), so heights of -0.4 and 0 average to -0.2
	/// and become 0.
	/// </summary>
	public Vector3 GetWorldSpaceSlotPosition(bool includeObstacleHeight = false)
	{
        Vector3 retVal = Vector3.zero;
		Vector3 slotPosition = Vector3.zero;
		float maxHeight = 0;

		// this is a unit with slots
		if (slots != null && slots.Count > 0)
		{
			foreach (UnitSlot s in slots)
			{
				slotPosition += s.GetWorldPosition();
			}
			
			// average them
			retVal = slotPosition / slots.Count;
			maxHeight = Mathf.Max(maxHeight, retVal.y);
		}

		if (includeObstacleHeight)
		{
			retVal.y = maxHeight;
		}

		return retVal;
	}

	public void TeleportToSlotPosition()
	{
		StartCoroutine(TeleportToSlotPositionDelayed());
	}
	
	IEnumerator TeleportToSlotPositionDelayed()
	{
		// Waits one frame before moving, so the slot positions are read as they stand on the next
		// frame.
		yield return null;
		transform.position = GetWorldSpaceSlotPosition(true);
	}

	protected virtual void OnDestroy()
	{
		if (slots != null)
		{
			foreach (UnitSlot unitSlot in slots)
			{
				// Only slots still holding this unit are cleared, so a slot already handed to
				// another unit keeps it.
				if (unitSlot.ContentUnit == this)
				{
					unitSlot.ContentUnit = null;
				}
			}
		}

		// notify all handlers
		if (OnUnitDestroy != null)
		{
			OnUnitDestroy(this);
		}
	}

	public UnitSlot GetMainSlot()
	{
		UnitSlot mainSlot = null;
		if (slots != null)
		{
			foreach (UnitSlot slot in slots)
			{
				if (slot.Position == unitPosition)
				{
					mainSlot = slot;
					break;
				}
			}
		}

		return mainSlot;
	}

	/// <summary>
	/// True only when the main slot exists and holds this unit.
	/// </summary>
	public bool HasSlot()
	{
		UnitSlot mainSlot = GetMainSlot();
		if (mainSlot == null)
		{
			return false;
		}

		if (mainSlot.ContentUnit != this)
		{
			return false;
		}

		return true;
	}
}

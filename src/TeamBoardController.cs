/*
 * Wraps the TeamBoard on the same GameObject and manages which units occupy its slots. On each
 * board redraw it binds the current slots to itself, forwards their unit-change events as its own
 * OnUnitChanged, and then raises OnBoardChanged. Placement goes through AddUnitAtPosition, which
 * clears the unit's old slots, shifts its anchor toward the board, evicts occupants and records
 * the unit in each covered slot. Availability queries test the same spanning offsets against
 * CanContain and occupancy. It also converts between board cells and world x and z, using the
 * board's local coordinates and this transform.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TeamBoardController : MonoBehaviour
{
    #region Events
    public event OnUnitChangedHandler OnUnitChanged;
    public event OnBoardChangedHandler OnBoardChanged;
    #endregion
    #region Primitives
    public delegate void OnUnitChangedHandler(UnitSlot sender, BaseGameUnit newUnit, BaseGameUnit oldUnit);
    public delegate void OnBoardChangedHandler(TeamBoardController sender);
    #endregion
    #region Public Properties
    public TeamBoard InternalBoard
    {
        get
        {
            return board;
        }
    }
    public IntVector2 Dimension
    {
        get
        {
            return board.Dimension;
        }
    }
    #endregion
    /// <summary>
    /// Assigned in Awake; every wrapper below needs Awake to have run first.
    /// </summary>
    TeamBoard board;

    /// <summary>
    /// Counts every cell in the dimension, including hive-disabled ones.
    /// </summary>
    public int GetSize()
    {
        return Dimension.x * Dimension.y;
    }
    public List<UnitSlot> GetSlots(bool skipDisabled = false)
    {
        return board.GetSlots(skipDisabled);
    }
    public UnitSlot GetSlot(IntVector2 position)
    {
        return board.GetSlot(position.x, position.y);
    }
    public IntVector2 GetPosition(UnitSlot slot)
    {
        // Looks up the slot stored at the given slot's Position and returns that slot's Position.
        return GetSlot(slot.Position).Position;
    }

    public List<UnitSlot> GetAdjacentSlots(UnitSlot slot)
    {
        return board.GetAdjacentSlots(slot);
    }

    public UnitSlot GetSlot(int x, int y)
    {
        return board.GetSlot(x, y);
    }

    private void Awake()
    {
        // Requires a TeamBoard component on this GameObject.
        board = GetComponent<TeamBoard>();
        board.OnRedraw += OnRedraw;
    }
    /// <summary>
    /// Detaches from the board and from every current slot, so no slot keeps a handler on this
    /// destroyed controller.
    /// </summary>
    private void OnDestroy()
    {
        board.OnRedraw -= OnRedraw;
        List<UnitSlot> currentSlots = board.GetSlots();
        foreach (UnitSlot slot in currentSlots)
        {
            slot.OnUnitChanged -= RaiseOnUnitChanged;
        }
    }
    /// <summary>
    /// Removed slots are detached. Current slots get -= before +=, so a slot kept across redraws
    /// ends up with exactly one subscription.
    /// </summary>
    private void OnRedraw(TeamBoard sender, List<UnitSlot> currentSlots, List<UnitSlot> removedSlots)
    {
        foreach (UnitSlot removed in removedSlots)
        {
            removed.OnUnitChanged -= RaiseOnUnitChanged;
        }
        foreach (UnitSlot slot in currentSlots)
        {
            slot.SetBoard(this);
            slot.OnUnitChanged -= RaiseOnUnitChanged;
            slot.OnUnitChanged += RaiseOnUnitChanged;
        }

        if (OnBoardChanged != null)
        {
            OnBoardChanged(this);
        }
    }
    private void RaiseOnUnitChanged(UnitSlot sender, BaseGameUnit newUnit, BaseGameUnit oldUnit)
    {
        if (OnUnitChanged != null)
        {
            OnUnitChanged(sender, newUnit, oldUnit);
        }
    }

    #region Modify Unit
    /// <summary>
    /// Considers only empty positions; when none exist the result is an empty list and the unit is
    /// not moved.
    /// </summary>
    public List<BaseGameUnit> AddUnitAtRandom(BaseGameUnit unit, bool worldPositionStays = true)
    {
        List<BaseGameUnit> result = new List<BaseGameUnit>();
        IntVector2? availablePosition = GetRandomPosition(unit);
        if (availablePosition != null && availablePosition.HasValue)
        {
            result = AddUnitAtPosition(unit, availablePosition.Value, worldPositionStays);
        }
        return result;
    }
    /// <summary>
    /// Returns the units evicted from the covered slots. Example: a unit with offsets (0,0) and
    /// (1,0) placed at (1,2) covers (1,2) and (2,2). A unit already in (2,2) is cleared from every
    /// slot it held and is returned.
    /// </summary>
    public List<BaseGameUnit> AddUnitAtPosition(BaseGameUnit unit, IntVector2 position, bool worldPositionStays = true)
    {
        List<BaseGameUnit> result = new List<BaseGameUnit>();
        // Freeing the unit's own slots first means its previous cells are released and it is never
        // treated as an occupant of its target.
        RemoveUnit(unit);
        position = ClampToBoardSize(unit, position);
        unit.unitPosition = position;
        foreach (IntVector2 offset in unit.SpanningOffsets)
        {
            IntVector2 newPos = position + offset;
            UnitSlot slot = GetSlot(newPos);
            if (slot != null)
            {
                // Remove unit in target slot
                if (slot.ContentUnit != null)
                {
                    if (!result.Contains(slot.ContentUnit) && slot.ContentUnit != unit)
                    {
                        result.Add(slot.ContentUnit);
                    }
                    RemoveUnit(slot.ContentUnit);
                }
                // Offsets that fall off the board are skipped, so unit.slots can hold fewer
                // entries than SpanningOffsets.
                unit.slots.Add(slot);
            }

            // Only the slot at the anchor position becomes the unit's transform parent.
            if (slot != null && slot.Position == unit.unitPosition)
            {
                unit.transform.SetParent(slot.transform, worldPositionStays);
            }
        }
        
        if (unit.slots != null)
        {
            // The time and local position are recorded after reparenting.
            unit.slotOccupyTime = Time.unscaledTime;
            unit.prevLocalPosition = unit.transform.localPosition;
            foreach (UnitSlot slot in unit.slots)
            {
                // Update slot
                if (unit is IObstacle)
                {
                    slot.ExtraUnits.Add(unit);
                } else
                {
                    slot.ContentUnit = unit;
                }
            }
        }

        return result;
    }
    /// <summary>
    /// Returns a copy of the slots the unit held, clears the unit from each one as ContentUnit or
    /// extra unit, and then empties its slot list.
    /// </summary>
    public List<UnitSlot> RemoveUnit(BaseGameUnit unit)
    {
        List<UnitSlot> result = new List<UnitSlot>();
        if (unit != null && unit.slots != null)
        {
            result = unit.slots.ToList();
            foreach (UnitSlot slot in unit.slots)
            {
                if (slot.ContentUnit == unit)
                {
                    slot.ContentUnit = null;
                } else if (slot.ExtraUnits.Contains(unit))
                {
                    slot.ExtraUnits.Remove(unit);
                }
            }
            unit.slots.Clear();
        }
        return result;
    }
    public IntVector2 ClampToBoardSize(BaseGameUnit unit, int x, int y)
    {
        return ClampToBoardSize(unit, new IntVector2(x, y));
    }
    /// <summary>
    /// Works in two passes, rows first and then columns. Example on 4x3 with offsets (0,0) and
    /// (0,1) at (2,2): cell (2,3) is past the last row, so y drops by 1, giving (2,1). Column
    /// limits come from the hive range of the anchor row and are applied to each offset's x. A null
    /// unit is treated as a single cell.
    /// </summary>
    public IntVector2 ClampToBoardSize(BaseGameUnit unit, IntVector2 position)
    {
        List<IntVector2> spanningOffset = null;
        if (unit != null)
        {
            spanningOffset = unit.SpanningOffsets;
        }
        else
        {
            spanningOffset = new List<IntVector2>();
            spanningOffset.Add(IntVector2.zero);
        }
        
        foreach (IntVector2 offset in spanningOffset)
        {
            IntVector2 newPos = position + offset;
            // Each correction moves the position, so later offsets are checked against the shifted
            // anchor.
            if (newPos.y < 0)
            {
                position.y += (0 - newPos.y);
            }
            else if (newPos.y > (Dimension.y - 1))
            {
                position.y += (Dimension.y - 1 - newPos.y);
            }
        }
        
        foreach (IntVector2 offset in spanningOffset)
        {
            IntVector2 newPos = position + offset;
            int minIdx = board.GetMinColumnIndex(position.y);
            int maxIdx = board.GetMaxColumnIndex(position.y);
            if (newPos.x < minIdx)
            {
                position.x += (minIdx - newPos.x);
            }
            else if (newPos.x > maxIdx)
            {
                position.x += (maxIdx - newPos.x);
            }
        }
        
        return position;
    }
    #endregion
    /// <summary>
    /// With allowReplace, occupied positions are considered only when no empty one exists. The
    /// index comes from RandomService keyed by this class name.
    /// </summary>
    public IntVector2? GetRandomPosition(BaseGameUnit unit, bool allowReplace = false)
    {
        IntVector2? position = null;
        List<IntVector2> availablePostions = GetAvailablePositions(unit, false);
        if (allowReplace)
        {
            if (availablePostions == null || availablePostions.Count == 0)
            {
                availablePostions = GetAvailablePositions(unit, true);
            }
        }
        if (availablePostions != null && availablePostions.Count > 0)
        {
            int r = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, availablePostions.Count);
            position = availablePostions[r];
        }


        if (position == null)
        {
            ConsoleLog.LogWarning("Cannot GetRandomPosition: no available slots");
        }
        return position;
    }
    /// <summary>
    /// Counts cells with no ContentUnit, including hive-disabled slots; ExtraUnits are ignored.
    /// </summary>
    public int GetEmptySlotCount()
    {
        int res = 0;
        for (int c = 0; c < Dimension.x; ++c)
        {
            for (int r = 0; r < Dimension.y; ++r)
            {
                UnitSlot slot = board.GetSlot(c, r);
                if (slot.ContentUnit == null)
                {
                    ++res;
                }
            }
        }

        return res;
    }
    public UnitSlot GetRandomBaseCharacterUnitSlot()
    {
        return board.GetRandomBaseCharacterSlot();
    }
    public List<UnitSlot> GetSlotsUsingAOEData(AOEPart[] aoeData, IntVector2 currentPosition)
    {
        return board.GetSlotsUsingAOEData(aoeData, currentPosition);
    }

    /// <summary>
    /// Uses the same test as GetEmptySlotCount but stops at the first empty cell.
    /// </summary>
    public bool HasEmptySlot()
    {
        for (int c = 0; c < Dimension.x; ++c)
        {
            for (int r = 0; r < Dimension.y; ++r)
            {
                UnitSlot slot = board.GetSlot(c, r);
                if (slot.ContentUnit == null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Chooses at random among the available positions that tie for the smallest approximate
    /// distance. With no available positions it returns null.
    /// </summary>
    public IntVector2? GetNearestPossibleSlot(BaseGameUnit unit, IntVector2 startPos)
    {
        List<IntVector2> possiblePositions = new List<IntVector2>();
        List<IntVector2> positions = GetAvailablePositions(unit, false);
        int min = int.MaxValue;
        foreach (IntVector2 pos in positions)
        {
            IntVector2 dist = (pos - startPos);
            int mag = dist.ApproximateMagnitude;
            if (mag < min)
            {
                possiblePositions.Clear();
                possiblePositions.Add(pos);
                min = mag;
            } else if (mag == min)
            {
                possiblePositions.Add(pos);
            }
        }

        if (possiblePositions.Count == 0)
            return null;
        // Draws the index from Util.GetRandomRange, not from the RandomService that
        // GetRandomPosition uses.
        int r = Util.GetRandomRange(0, possiblePositions.Count());
        return possiblePositions[r];
    }

    /// <summary>
    /// Each covered cell must exist and accept the unit through CanContain. An existing ContentUnit
    /// blocks the cell unless allowReplace is set; ExtraUnits never block here.
    /// </summary>
    private bool CanAddUnitAtPosition(BaseGameUnit unit, IntVector2 position, bool allowReplace)
    {
        if (unit == null)
        {
            return false;
        }
        foreach (IntVector2 offset in unit.SpanningOffsets)
        {
            IntVector2 pos = position + offset;
            UnitSlot slot = GetSlot(pos);
            if (slot == null || !slot.CanContain(unit))
            {
                return false;
            }
            if (slot.ContentUnit != null && allowReplace == false)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Positions are anchor cells, scanned row by row, each tested with the unit's whole footprint.
    /// </summary>
    public List<IntVector2> GetAvailablePositions(BaseGameUnit unit, bool allowReplace)
    {
        List<IntVector2> result = new List<IntVector2>();
        if (unit == null)
        {
            return result;
        }
        for (int r = 0; r < Dimension.y; ++r)
        {
            for (int c = 0; c < Dimension.x; ++c)
            {
                IntVector2 position = new IntVector2(c, r);
                if (CanAddUnitAtPosition(unit, position, allowReplace))
                {
                    result.Add(position);
                }
            }
        }
        return result;
    }


    /// <summary>
    /// Takes the board's local x (including distortion), transforms the point (x, 0, 0) into world
    /// space and keeps only its world x.
    /// </summary>
    public float GetWorldX(int col, int row)
    {
        float x = board.GetLocalX(col, row);
        float transX = gameObject.transform.TransformPoint(x, 0, 0).x;
        return transX;
    }
    /// <summary>
    /// The distortion shifts x in opposite directions on the first and last rows, so their average
    /// is the column's undistorted x.
    /// </summary>
    public float GetWorldXByColumn(int col)
    {
        return (GetWorldX(col, 0) + GetWorldX(col, Dimension.y - 1)) * 0.5f;
    }
    /// <summary>
    /// Same conversion as GetWorldX, applied to the row's local z.
    /// </summary>
    public float GetWorldZByRow(int row)
    {
        float z = board.GetLocalZByRow(row);
        float transZ = gameObject.transform.TransformPoint(0, 0, z).z;
        return transZ;
    }
 
    /// <summary>
    /// Rows are bounded by the world z of row 0 and of the last row, widened by half a row on each
    /// side; positions beyond either edge map to that end row. Example: row 0 at z 1.875 and row 2
    /// at -1.875 give a row height of -1.875 and edges at 2.8125 and -2.8125, so z = 0 gives
    /// floor(1.5), row 1.
    /// </summary>
    public IntVector2? GetBoardPosition(Vector3 worldPosition)
    {
        IntVector2? result = null;
        // Estimate the range
        int? row = null;
        float lastLocalZ = GetWorldZByRow(0);
        float firstLocalZ = GetWorldZByRow(Dimension.y - 1);
        float rowHeight = (firstLocalZ - lastLocalZ) / (Dimension.y - 1);
        lastLocalZ = lastLocalZ - (rowHeight * 0.5f);
        firstLocalZ = firstLocalZ + (rowHeight * 0.5f);
        if (worldPosition.z < lastLocalZ && worldPosition.z > firstLocalZ)
        {
            row = Mathf.FloorToInt((worldPosition.z - lastLocalZ) / rowHeight);
        } else if (worldPosition.z >= lastLocalZ)
        {
            row = 0;
        } else if (worldPosition.z <= firstLocalZ)
        {
            row = Dimension.y - 1;
        }

        if (row == null)
        {
            return null;
        }

        // The column range uses x positions from the chosen row, so the perspective shift is taken
        // into account. Example: columns at -1.875 and 1.875 across 4 columns give a width of 1.25
        // and edges at -2.5 and 2.5, so x = 0 gives floor(2), column 2.
        int? col = null;
        float firstLocalX = GetWorldX(0, row.Value);
        float lastLocalX = GetWorldX(Dimension.x - 1, row.Value);
        float colWidth = (lastLocalX - firstLocalX) / (Dimension.x - 1);
        firstLocalX = firstLocalX - (colWidth * 0.5f);
        lastLocalX = lastLocalX + (colWidth * 0.5f);
        if (worldPosition.x > firstLocalX && worldPosition.x < lastLocalX)
        {
            col = Mathf.FloorToInt((worldPosition.x - firstLocalX) / colWidth);
        } else if (worldPosition.x <= firstLocalX)
        {
            col = 0;
        } else if (worldPosition.x >= lastLocalX)
        {
            col = Dimension.x - 1;
        }


        if (row.HasValue && col.HasValue && row != null && col != null)
        {
            result = new IntVector2(col.Value, row.Value);
        }

        return result;
    }

    /// <summary>
    /// A unit covering several slots appears once per slot. Units held only in ExtraUnits are not
    /// included.
    /// </summary>
    public List<BaseGameUnit> GetAllUnits()
    {
        List<UnitSlot> allSlots = GetSlots();
        List<BaseGameUnit> result = new List<BaseGameUnit>();
        foreach (UnitSlot slot in allSlots)
        {
            if (slot.ContentUnit != null)
            {
                result.Add(slot.ContentUnit);
            }
        }
        return result;
    }
}

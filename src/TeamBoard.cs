/*
 * Builds and maintains a grid of UnitSlot objects stored as columns of rows, instantiated from a
 * prefab as children of this object. It positions the slots in local space and disables the cells
 * that fall outside a hive-shaped outline. A redraw does five things in order: it prunes or clears
 * stale slots, resizes the column lists to the dimension, renumbers the slots, recomputes board
 * boundaries and slot positions, and raises OnRedraw with the surviving slots and the ones no
 * longer present. The boundary fields written during positioning are read later by the local
 * coordinate getters. The other public methods answer grid queries: slot lookup, neighbours, and
 * area or line patterns clipped to the board and optionally blocked by obstacles.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[ExecuteInEditMode]
public class TeamBoard : MonoBehaviour
{
    #region Primitives
    /// <summary>
    /// Receives the slots present after a redraw and the slots that were present before it but are
    /// no longer in the grid.
    /// </summary>
    public delegate void OnRedrawHandler(TeamBoard sender, List<UnitSlot> currentSlots, List<UnitSlot> removedSlots);
    #endregion
    #region Events
    public event OnRedrawHandler OnRedraw;
    #endregion
    #region Public Fields
    /// <summary>
    /// Children that are kept when the board clears its child objects, both in Awake and in
    /// edit-mode cleanup.
    /// </summary>
    public GameObject[] destroyExceptions;
    #endregion
    #region Configuration
    [Header("Configuration")]
    private IntVector2 dimension = new IntVector2(4, 3);
    // Offsets for defining hive shape
    [SerializeField]
    private int hiveTopLeft = 0;
    [SerializeField]
    private int hiveTopRight = 0;
    [SerializeField]
    private int hiveBottomLeft = 0;
    [SerializeField]
    private int hiveBottomRight = 0;
    // Slot size controls how much space is taken by a slot object.
    [SerializeField]
    private Vector2 slotSize = Vector2.one;
    // Board size controls how much area reserved by this board. 
    [SerializeField]
    private Vector2 boardSize = new Vector2(5, 5);
    /// <summary>
    /// Scaled by boardSize and subtracted from every slot position, so (0.5, 0.5) on a 5x5 board
    /// moves all slots by 2.5 toward negative x and negative z.
    /// </summary>
    [SerializeField]
    private Vector2 anchor = new Vector2(0.5f, 0.5f);
    /// <summary>
    /// Multiplies the local scale given to every slot, after any fit scaling.
    /// </summary>
    [SerializeField]
    private float slotScaleMultiplier = 1;
    #endregion
    #region Rendering
    [Header("Rendering")]
    [SerializeField]
    private Vector3 offset;
    [SerializeField]
    private bool scaleSlotToFit = false;
    // For creating perspective effect
    [SerializeField]
    private float xDistortion = 0.5f;
    #endregion
    #region Prefabs
    [Header("Prefabs")]
    public UnitSlot slotPrefab;
    #endregion
    #region Auto Update
    [SerializeField]
    private bool redrawOnAwake = true;
    #endregion
    /// <summary>
    /// Column-major storage: columns[c][r] is the slot at column c, row r.
    /// </summary>
    private List<List<UnitSlot>> columns = new List<List<UnitSlot>>();
    #region Utility Values
    // Internal Calculated Values
    private Coroutine redrawGridRoutine;
    /// <summary>
    /// Set after the play-mode Awake redraw; in play mode, OnValidate redraws only once this is
    /// true.
    /// </summary>
    private bool isAwake = false;
    /// <summary>
    /// Centre positions of the first and last column and row, before anchor and offset are applied.
    /// They are written by UpdateSlotActualPosition and read by GetLocalX and GetLocalZByRow.
    /// </summary>
    private float firstX;
    private float lastX;
    private float firstZ;
    private float lastZ;
    private Vector3 anchorOffset;
    #endregion
    public IntVector2 Dimension
    {
        get
        {
            return dimension;
        }
    }
    private void Awake()
    {
        if (Application.isPlaying)
        {
            if (redrawOnAwake)
            {
                // Clearing the children first leaves only the slots this redraw creates plus the
                // listed exceptions.
                foreach (Transform child in transform)
                {
                    if (!destroyExceptions.Contains(child.gameObject))
                    {
                        Destroy(child.gameObject);
                    }
                }
                // The column list is still empty here, so AdjustSlotList creates every slot fresh.
                RedrawGrid();
                isAwake = true;
            }
        }
    }
    /// <summary>
    /// The attribute also exposes this method as a Redraw entry in the component's context menu.
    /// </summary>
    [ContextMenu("Redraw")]
    private void OnValidate()
    {
        if (!Application.isPlaying)
        {
            // In edit mode the redraw is deferred one frame through a coroutine; the null check
            // keeps at most one redraw pending.
            if (redrawGridRoutine == null && isActiveAndEnabled && redrawOnAwake)
            {
                redrawGridRoutine = StartCoroutine(RedrawGridRoutineBody());
            }
        }
        else if (isAwake)
        {
            RedrawGrid();
        }
        
    }
    public void SetDimension(IntVector2 dimension, bool keepSlotRatio)
    {
        RedrawGrid();
    }
    /// <summary>
    /// Waits one frame, redraws (with full editor cleanup when not playing), then clears the handle
    /// so the next validation can queue again.
    /// </summary>
    private IEnumerator RedrawGridRoutineBody()
    {
        yield return null;
        RedrawGrid(Application.isPlaying);
        redrawGridRoutine = null;
    }
    /// <summary>
    /// Edit-mode redraws destroy and rebuild every slot. Play-mode redraws keep existing slots and
    /// only drop destroyed entries, add missing slots and destroy surplus ones. Renaming and
    /// renumbering run only when a step changed the lists; placement and hive disabling run every
    /// time.
    /// </summary>
    private void RedrawGrid(bool isPlaying = true)
    {
        // Snapshot taken before cleanup. After the current slots are subtracted from it, what
        // remains is the set of slots this redraw removed.
        List<UnitSlot> oldSlots = GetSlots(false);
        bool hasCleanDone = false;
        if (!isPlaying)
        {
            // Editor cleanup rebuilds everything, so numbering must be refreshed.
            hasCleanDone = true;
            DoEditorCleanup();
        } else
        {
            hasCleanDone = DoCleanup() || hasCleanDone;
        }

        hasCleanDone = AdjustSlotList() || hasCleanDone;

        if (hasCleanDone)
        {
            UpdateSlotPositionInfo();
        }

        UpdateSlotActualPosition();
        DisableSlots();

        List<UnitSlot> currentSlots = GetSlots(false);
        foreach (UnitSlot slot in currentSlots)
        {
            if (oldSlots.Contains(slot))
            {
                oldSlots.Remove(slot);
            }
        }

        if (OnRedraw != null)
        {
            OnRedraw(this, currentSlots, oldSlots);
        }
    }

    private void DoEditorCleanup()
    {
        // Children are copied into an array first, because destroying while enumerating the
        // transform would change the collection being walked.
        Transform[] children = transform.Cast<Transform>().ToArray();
        foreach (Transform child in children)
        {
            if (!destroyExceptions.Contains(child.gameObject))
            {
                DestroyImmediate(child.gameObject);
            }
        }
        // With the list cleared, AdjustSlotList recreates the whole grid.
        columns.Clear();
    }

    /// <summary>
    /// Walks backwards so RemoveAt does not skip entries. Returns true if any destroyed slot was
    /// dropped.
    /// </summary>
    private bool DoCleanup()
    {
        bool isChanged = false;
        for (int c = columns.Count - 1; c >= 0; --c)
        {
            List<UnitSlot> column = columns[c];
            for (int r = column.Count - 1; r >= 0; --r)
            {
                UnitSlot slot = column[r];
                // Unity's overloaded equality makes slot == null true for destroyed objects as
                // well.
                if (slot == null || slot.gameObject == null)
                {
                    isChanged = true;
                    column.RemoveAt(r);
                }
            }
        }
        return isChanged;
    }

    /// <summary>
    /// Example: going from 4x3 to 3x4 drops column 3 with its three slots, then adds one new slot
    /// to each of the remaining columns. Returns whether any list changed.
    /// </summary>
    private bool AdjustSlotList()
    {
        bool isChanged = false;
        List<UnitSlot> extraSlots = new List<UnitSlot>();
        while (dimension.x > columns.Count)
        {
            isChanged = true;
            columns.Add(new List<UnitSlot>());
        }

        while (dimension.x < columns.Count)
        {
            isChanged = true;
            extraSlots.AddRange(columns[columns.Count - 1]);
            columns.RemoveAt(columns.Count - 1);
        }

        foreach (List<UnitSlot> column in columns)
        {
            while (dimension.y > column.Count)
            {
                isChanged = true;
                column.Add(CreateEmptySlot());
            }

            while (dimension.y < column.Count)
            {
                isChanged = true;
                extraSlots.Add(column[column.Count - 1]);
                column.RemoveAt(column.Count - 1);
            }
        }

        // Surplus slots are taken out of the lists first and destroyed afterwards.
        foreach (UnitSlot slot in extraSlots)
        {
            Destroy(slot.gameObject);
        }

        return isChanged;
    }

    /// <summary>
    /// Slot names and grid positions follow the list indices, so they are rewritten whenever the
    /// lists change.
    /// </summary>
    private void UpdateSlotPositionInfo()
    {
        for (int c = 0; c < columns.Count; ++c)
        {
            List<UnitSlot> column = columns[c];
            for (int r = 0; r < column.Count; ++r)
            {
                UnitSlot slot = column[r];
                slot.gameObject.name = "UnitSlot_col" + c + "_row" + r;
                slot.SetPosition(new IntVector2(c, r));
            }
        }
    }
    #region Instantiate Object
    private UnitSlot CreateEmptySlot()
    {
        GameObject obj = GameObject.Instantiate(slotPrefab.gameObject);
        UnitSlot emptySlot = obj.GetComponent<UnitSlot>();
        // SetParent without a second argument keeps the world transform; UpdateSlotActualPosition
        // later overwrites the local position and scale.
        emptySlot.transform.SetParent(transform);
        return emptySlot;
    }
    #endregion
    #region Internal Calculation
    /// <summary>
    /// Disables each cell whose column lies outside its row's active range from the hive offsets. A
    /// row whose minimum exceeds its maximum has no active cell.
    /// </summary>
    private void DisableSlots()
    {
        for (int r = 0; r < Dimension.y; ++r)
        {
            int minCol = GetMinColumnIndex(r);
            int maxCol = GetMaxColumnIndex(r);
            
            for (int c = 0; c < Dimension.x; ++c)
            {
                bool active = c >= minCol && c <= maxCol;
                UnitSlot slot = GetSlot(c, r);
                slot.SetDisable(!active);
            }
        }
    }
    /// <summary>
    /// Example: boardSize (5,5), dimension 4x3 and slotSize (1,1) give cells of 1.25 by 1.667 and a
    /// ratio of 1.25. With fitting, both cell sizes become 1.25, so firstX = -1.875, lastX = 1.875,
    /// firstZ = 1.875 and lastZ = -1.875. Row 0 therefore lies at the positive-z edge.
    /// </summary>
    private void UpdateSlotActualPosition()
    {
        // Without columns, the boundary fields keep their previous values.
        if (columns.Count == 0)
        {
            return;
        }

        // Anchor Offset
        float w = anchor.x * boardSize.x;
        float h = anchor.y * boardSize.y;
        anchorOffset = new Vector3(w, 0, h);
        
        // Dynamic Sizing
        float actualSizeX = boardSize.x / dimension.x;
        float ratioX = actualSizeX / slotSize.x;
        float actualSizeZ = boardSize.y / dimension.y;
        float ratioZ = actualSizeZ / slotSize.y;
        float ratio = Mathf.Min(ratioX, ratioZ);
        if (scaleSlotToFit)
        {
            actualSizeX = ratio * slotSize.x;
            actualSizeZ = ratio * slotSize.y;
        }

        // Calculate Boundaries
        firstX = - (boardSize.x - actualSizeX) * 0.5f;
        lastX = (boardSize.x - actualSizeX) * 0.5f;
        firstZ = (boardSize.y - actualSizeZ) * 0.5f;
        lastZ = -(boardSize.y - actualSizeZ) * 0.5f;

        // Without fitting, slots keep unit scale apart from slotScaleMultiplier.
        if (!scaleSlotToFit)
        {
            ratio = 1;
        }
        float firstY = 0;
        for (int c = 0; c < columns.Count; ++c)
        {
            List<UnitSlot> column = columns[c];
            if (column.Count == 0)
            {
                continue;
            }
            for (int r = 0; r < column.Count; ++r)
            {
                UnitSlot slot = column[r];
                float locX = GetLocalX(c, r);
                float locZ = GetLocalZByRow(r);
                slot.transform.localPosition = new Vector3(locX, firstY, locZ);
                slot.transform.localScale = new Vector3(ratio, 1, ratio) * slotScaleMultiplier;
            }
        }
    }

    /// <summary>
    /// The column spacing (firstX - lastX) / (columns - 1) is negative when x grows with column
    /// index. Example: with the bounds ±1.875, 4 columns and xDistortion 0.5, the spacing is -1.25,
    /// so row 0 shifts by +0.625 and the last row by -0.625. With anchor 0.5 on a 5-wide board,
    /// column 0 of row 0 lands at -2.5 - 1.875 + 0.625 = -3.75. With one column the result is 0.
    /// </summary>
    public float GetLocalX(int col, int row)
    {
        float rowOffsetLength = (firstX - lastX) / (Dimension.x - 1);
        float distortMaxOffset = rowOffsetLength * xDistortion;
        float distortionX = Mathf.Lerp(-distortMaxOffset, distortMaxOffset, (float)row / (float)(Dimension.y - 1));
        float x = 0;
        if (dimension.x > 1)
        {
            x = offset.x - anchorOffset.x + Mathf.Lerp(firstX, lastX, (float)col / (float)(Dimension.x - 1)) + distortionX;
        }
        return x;
    }
    /// <summary>
    /// Interpolates from firstZ at row 0 to lastZ at the last row, then applies offset and anchor.
    /// With one row the result is 0.
    /// </summary>
    public float GetLocalZByRow(int row)
    {
        float z = 0;
        if (dimension.y > 1)
        {
            z = offset.z - anchorOffset.z + Mathf.Lerp(firstZ, lastZ, (float)row / (float)(Dimension.y - 1));
        }
        return z;
    }

    /// <summary>
    /// Example on 4x3 with hiveTopRight 1: row 0 gives t = 1, so its last active column is 2; rows
    /// 1 and 2 keep column 3. hiveBottomRight works the same way, counting rows up from the last
    /// row.
    /// </summary>
    public int GetMaxColumnIndex(int row)
    {
        int invRow = Dimension.y - 1 - row;
        int b = Mathf.Max(0, hiveBottomRight - invRow);
        int t = Mathf.Max(0, hiveTopRight - row);
        int maxColIdx = Dimension.x - 1 - Mathf.Max(b, t);
        return maxColIdx;
    }

    /// <summary>
    /// Mirror of GetMaxColumnIndex for the left edge. Example with hiveBottomLeft 2 on 3 rows: row
    /// 2 starts at column 2, row 1 at column 1, row 0 at column 0.
    /// </summary>
    public int GetMinColumnIndex(int row)
    {
        int invRow = Dimension.y - 1 - row;
        int b = Mathf.Max(0, hiveBottomLeft - invRow);
        int t = Mathf.Max(0, hiveTopLeft - row);
        int minColIdx = Mathf.Max(b, t);
        return minColIdx;
    }

    /// <summary>
    /// Returns slots in column-major order. Missing slots are skipped, and hive-disabled ones too
    /// when skipDisabled is set.
    /// </summary>
    public List<UnitSlot> GetSlots(bool skipDisabled = false)
    {
        List<UnitSlot> slots = new List<UnitSlot>();
        for (int c = 0; c < Dimension.x; ++c)
        {
            for (int r = 0; r < Dimension.y; ++r)
            {
                UnitSlot slot = GetSlot(c, r);
                if (slot != null && !slots.Contains(slot))
                {
                    if (skipDisabled == false || (skipDisabled == true && slot.IsDisabled == false))
                    {
                        slots.Add(slot);
                    }
                }
            }
        }

        return slots;
    }

    /// <summary>
    /// Only slots whose ContentUnit is a BaseCharacterUnit are candidates. The index is drawn from
    /// the shared RandomService keyed by this class name, and the result is null when there are no
    /// candidates.
    /// </summary>
    public UnitSlot GetRandomBaseCharacterSlot()
    {
        List<UnitSlot> result = new List<UnitSlot>();
        List<UnitSlot> allSlots = GetSlots(false);
        foreach (UnitSlot slot in allSlots)
        {
            if (slot.ContentUnit is BaseCharacterUnit)
            {
                result.Add(slot);
            }
        }
        if (result.Count == 0)
        {
            return null;
        }
        int i = CSharpSingleton<RandomService>.Instance.Range(Util.GetClassName(this), 0, result.Count);
        return result[i];
    }

    public UnitSlot GetSlot(int x, int y)
    {
        // An index outside the stored lists yields null rather than an exception.
        if (x < 0 || y < 0 || x > dimension.x || y > dimension.y || x >= columns.Count || y >= columns[x].Count)
        {
            return null;
        }
        return columns[x][y];
    }
    /// <summary>
    /// Scans the 3x3 block centred on the slot, including the slot itself. Off-board positions are
    /// dropped by GetSlot, so a corner slot on a board of at least 2x2 yields 4 entries.
    /// </summary>
    public List<UnitSlot> GetAdjacentSlots(UnitSlot slot)
    {
        List<UnitSlot> slots = new List<UnitSlot>();
        UnitSlot targtetSlot = null;
        Vector2 startPos = new Vector2(slot.Position.x, slot.Position.y) - Vector2.one;
        int w = 3;
        int h = 3;
        for (int x = 0; x < w; ++x)
        {
            for (int y = 0; y < h; ++y)
            {
                Vector2 pos = startPos + new Vector2(x, y);
                targtetSlot = GetSlot((int)pos.x, (int)pos.y);
                if (targtetSlot != null && !slots.Contains(targtetSlot))
                {
                    slots.Add(targtetSlot);
                }
            }
        }

        return slots;
    }
    /// <summary>
    /// Each AOEPart adds positions to one shared list without duplicates. Each position becomes one
    /// entry looked up by GetSlot, so an entry is null where no slot is stored. Null or empty data
    /// gives an empty list.
    /// </summary>
    public List<UnitSlot> GetSlotsUsingAOEData(AOEPart[] aoeData, IntVector2 currentPosition)
    {
        List<IntVector2> positions = new List<IntVector2>();
        List<UnitSlot> slots = new List<UnitSlot>();
        if (aoeData != null && aoeData.Length > 0)
        {
            foreach (AOEPart part in aoeData)
            {
                AddAOEPosition(positions, part, currentPosition);
            }
        }

        foreach (IntVector2 pos in positions)
        {
            slots.Add(GetSlot(pos.x, pos.y));
        }
        return slots;
    }
    private void AddAOEPosition(List<IntVector2> result, AOEPart part, IntVector2 startPosition)
    {
        // The part's offset and direction are applied inverted, and its length is written back to
        // the part as its absolute value.
        startPosition += part.GetInvertedOffset();
        part.length = Mathf.Abs(part.length);

        // Example: start (1,1) with length 2 on a 4x3 board clips to rows 0 to 2 and columns 0 to
        // 3.
        int upper = Mathf.Min(startPosition.y + part.length, Dimension.y - 1);
        int lower = Mathf.Max(startPosition.y - part.length, 0);
        int right = Mathf.Min(startPosition.x + part.length, Dimension.x - 1);
        int left = Mathf.Max(startPosition.x - part.length, 0);

        if (part.type == AOEPartType.Area)
        {
            for (int x = left; x <= right; ++x)
            {
                for (int y = lower; y <= upper; ++y)
                {
                    IntVector2 pos = new IntVector2(x, y);
                    if (!result.Contains(pos))
                    {
                        result.Add(pos);
                    }
                }
            }
        } else
        {
            // Walks from the start along the inverted direction until it leaves the box. The
            // prevPos comparison ends a zero direction after one cell. With direction (1,0) from
            // (1,1), the walk adds (1,1), (2,1) and (3,1).
            IntVector2 prevPos = new IntVector2(-1, -1);
            IntVector2 dir = part.GetInvertedDirection();
            IntVector2 currentPos = startPosition;
            while (currentPos.x >= left && currentPos.y >= lower && currentPos.x <= right && currentPos.y <= upper && currentPos != prevPos)
            {
                if (!result.Contains(currentPos))
                {
                    result.Add(currentPos);
                }
                prevPos = currentPos;
                currentPos += dir;
            }
        }
    }

    /// <summary>
    /// Fills the same clipped square as an Area part centred on start, minus obstacle positions,
    /// appending to the caller's list without duplicates. Obstacles may be null.
    /// </summary>
    public void FillArea(IntVector2 start, List<IntVector2> obstacles, List<IntVector2> result, int length)
    {
        int upper = Mathf.Min(start.y + length, dimension.y - 1);
        int lower = Mathf.Max(start.y - length, 0);
        int right = Mathf.Min(start.x + length, dimension.x - 1);
        int left = Mathf.Max(start.x - length, 0);

        for (int x = left; x <= right; ++x)
        {
            for (int y = lower; y <= upper; ++y)
            {
                IntVector2 pos = new IntVector2(x, y);
                if (obstacles != null && obstacles.Contains(pos))
                {
                    continue;
                }
                if (!result.Contains(pos))
                {
                    result.Add(pos);
                }
            }
        }
    }
    /// <summary>
    /// Unlike FillArea, the walk stops at the first obstacle and does not add it, so cells behind
    /// the obstacle are never reached.
    /// </summary>
    public void DoTrace(IntVector2 start, List<IntVector2> obstacles, List<IntVector2> result, int length, IntVector2 direction)
    {
        int upper = Mathf.Min(start.y + length, dimension.y - 1);
        int lower = Mathf.Max(start.y - length, 0);
        int right = Mathf.Min(start.x + length, dimension.x - 1);
        int left = Mathf.Max(start.x - length, 0);
        IntVector2 prevPos = new IntVector2(-1, -1);

        IntVector2 currentPos = start;
        while (currentPos.x >= left && currentPos.y >= lower && currentPos.x <= right && currentPos.y <= upper && currentPos != prevPos)
        {
            if (obstacles != null && obstacles.Contains(currentPos))
            {
                break;
            }
            if (!result.Contains(currentPos))
            {
                result.Add(currentPos);
            }
            prevPos = currentPos;
            currentPos += direction;
        }
    }
    #endregion
}

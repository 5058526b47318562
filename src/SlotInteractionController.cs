/*
 * Turns mouse input into slot interactions on one TeamBoardController. A press on a slot starts an
 * interaction, holding reports the slot under the cursor each frame with a drag flag, and release
 * ends it, each step raising an event. The drag flag turns true once the cursor's hit point moves
 * past stickingDistance from the press point, and stays true until the interaction ends.
 */
using UnityEngine;

public class SlotInteractionController : MonoBehaviour
{
    public TeamBoardController board;
    public TimeStopController timestop;
    public float rayMaxLength = 100.0f;
    public float stickingDistance = 0.2f;

    private float squaredStickingDistance;
    private bool isDragStarted;
    private Vector3 startPosition;
    private LayerMask mask;
    private bool interacting;

    public delegate void OnSlotInteractionStartHandler(UnitSlot slot, RaycastHit hit);
    public delegate void OnSlotInteractionContinueHandler(UnitSlot slot, RaycastHit hit, bool isDragStarted);
    public delegate void OnSlotInteractionEndHandler(UnitSlot slot, RaycastHit hit);

    public event OnSlotInteractionStartHandler OnSlotInteractionStart;
    public event OnSlotInteractionContinueHandler OnSlotInteractionContinue;
    public event OnSlotInteractionEndHandler OnSlotInteractionEnd;

    private void Awake()
    {
        // Squared once here so drag checks compare squared magnitudes without a square root; 0.2
        // gives 0.04, and later changes to stickingDistance are not picked up.
        squaredStickingDistance = Mathf.Pow(stickingDistance, 2);
        mask = LayerMask.GetMask(GameLayers.Slots);
    }

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // On the press frame GetMouseButton is also true, so returning here keeps Continue
            // from running in the same frame.
            InteractionStart();
            return;
        }
        if (interacting && Input.GetMouseButton(0))
        {
            InteractionContinue();
            return;
        }
        // Reached when the button is no longer held while interacting, so the end event fires
        // once, on the release frame.
        if (interacting)
        {
            InteractionEnd();
            return;
        }
    }

    private void InteractionStart()
    {
        if (timestop.IsPause)
        {
            return;
        }
        RaycastHit hit;
        UnitSlot slot = GetSlotUnderCursor(out hit);
        if (slot != null)
        {
            interacting = true;
            startPosition = hit.point;
            isDragStarted = false;
            if (OnSlotInteractionStart != null)
            {
                OnSlotInteractionStart(slot, hit);
            }
        }
    }

    private void InteractionContinue()
    {
        if (timestop.IsPause)
        {
            // Pausing mid-interaction ends it and raises the end event rather than leaving it
            // open.
            InteractionEnd();
            return;
        }
        RaycastHit hit;
        UnitSlot slot = GetSlotUnderCursor(out hit);
        if (!isDragStarted)
        {
            float sqrDistance = (hit.point - startPosition).sqrMagnitude;
            isDragStarted = sqrDistance > squaredStickingDistance;
        }
        // The slot passed on may be null when the cursor is off this board, so handlers must
        // accept null.
        if (OnSlotInteractionContinue != null)
        {
            OnSlotInteractionContinue(slot, hit, isDragStarted);
        }
    }

    private void InteractionEnd()
    {
        interacting = false;
        isDragStarted = false;
        RaycastHit hit;
        UnitSlot slot = GetSlotUnderCursor(out hit);
        if (OnSlotInteractionEnd != null)
        {
            OnSlotInteractionEnd(slot, hit);
        }
    }

    private UnitSlot GetSlotUnderCursor(out RaycastHit hit)
    {
        Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
        UnitSlot slot = null;
        if (Physics.Raycast(r, out hit, rayMaxLength, mask))
        {
            if (hit.collider.gameObject.GetComponent<TeamBoardController>() == board)
            {
                IntVector2? pos = board.GetBoardPosition(hit.point);
                if (pos != null && pos.HasValue)
                {
                    slot = board.GetSlot(pos.Value.x, pos.Value.y);
                }
            }
        }
        return slot;
    }
}

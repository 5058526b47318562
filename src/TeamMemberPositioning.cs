/*
 * Lets the player drag their own characters between board slots, driven by the interaction
 * controller's start, continue and end callbacks. While a drag runs, the unit follows the pointer
 * and is swapped into each available slot it hovers over, always by way of its original slot.
 * Ending a drag raises OnSelectionEnding and queues units for a single coroutine that slides each
 * one back to local position zero. originalSlot, currentSlot, hoveringSlot and selectedCharacter
 * hold the drag state shared by these methods.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TeamMemberPositioning : MonoBehaviour {
	public delegate void SelectionChangedHandler (TeamMemberPositioning sender, UnitSlot selectedSlot, BaseGameUnit selectedUnit);

	public event SelectionChangedHandler OnSelectionChanged;
	public delegate void SelectionEndingHandler (TeamMemberPositioning sender, UnitSlot selectedSlot, UnitSlot originalSlot, BaseGameUnit selectedUnit);
	public event SelectionEndingHandler OnSelectionEnding;

	public GameplayManager gameplayManager = null;
	public TeamController teamController = null;
	public SlotInteractionController interactionController = null;
	public GameplayTutorialController tutorial = null;

	public float draggingHeight;
	public float swapSpeed = 5f;
	/// <summary>
	/// Seconds a unit takes to slide back to local zero after taking a slot.
	/// </summary>
	private float swapDuration = 0.1f;

	private BaseGameUnit selectedCharacter;
	private UnitSlot originalSlot;
	private UnitSlot currentSlot;
	private UnitSlot hoveringSlot;

	/// <summary>
	/// Units waiting to slide home, with no duplicates. It is drained by the one coroutine stored
	/// in moveToPositionRoutine.
	/// </summary>
	private List<BaseGameUnit> moveToPositionList = new List<BaseGameUnit>();
	private Coroutine moveToPositionRoutine;

	void Start () {
	
	}
	
	/// <summary>
	/// Missing controller references fall back to components on this object. gameplayManager has no
	/// fallback and must already be assigned when this subscribes.
	/// </summary>
	void Awake () {
		if(teamController == null) {
			teamController = gameObject.GetComponent<TeamController>();
		}

		if(interactionController == null) {
			interactionController = gameObject.GetComponent<SlotInteractionController>();
		}

        gameplayManager.OnGameStateChanged += OnGameStateChanged;
        interactionController.OnSlotInteractionStart += OnSlotInteractionStart;
		interactionController.OnSlotInteractionContinue += OnSlotInteractionContinue;
		interactionController.OnSlotInteractionEnd += OnSlotInteractionEnd;
	}

	void OnDestroy() {
		gameplayManager.OnGameStateChanged -= OnGameStateChanged;
		interactionController.OnSlotInteractionStart -= OnSlotInteractionStart;
		interactionController.OnSlotInteractionContinue -= OnSlotInteractionContinue;
		interactionController.OnSlotInteractionEnd -= OnSlotInteractionEnd;
	}

	void OnGameStateChanged (GameplayManager sender, GameStateEnum newState, GameStateEnum oldState) {
		// A state change that disallows dragging cancels any drag. In multiplayer, entering
		// Running also re-validates all unit placements.
		if(!gameplayManager.IsDragAllow) {
			StopDrag();
		}
		if(newState == GameStateEnum.Running && LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable())
		{
			CorrectAllPositioning();
		}
	}

	void RaiseSelectionChanged(UnitSlot slot) {
		if(OnSelectionChanged != null) {
			if(slot != null) {
				OnSelectionChanged(this, slot, slot.ContentUnit as BaseGameUnit);
			} else {
				OnSelectionChanged(this, null, null);
			}
		}
	}

	public void OnSlotInteractionStart (UnitSlot slot, RaycastHit hit) {
		if(gameplayManager.IsDragAllow) {
			StartDrag(slot, hit);
		}
	}
	
	public void OnSlotInteractionContinue (UnitSlot slot, RaycastHit hit, bool isDragStarted) {
		// Without an active drag (originalSlot null), or once dragging is disallowed, StopDrag
		// runs. Moves before isDragStarted are ignored.
		if(gameplayManager.IsDragAllow && originalSlot != null) {
			if(isDragStarted) {
				DoDragging(slot, hit);
			}
		} else {
			StopDrag();
		}
	}
	
	public void OnSlotInteractionEnd (UnitSlot slot, RaycastHit hit) {
		StopDrag();
	}
	
	private void StartDrag(UnitSlot startSlot, RaycastHit hit) {
		// The drag is refused by clearing all slot fields in three cases: the slot holds no player
		// character, the tutorial blocks the slot, or CanDragCharacter fails. Later continue
		// callbacks then stop it, and listeners receive a null selection.
		originalSlot = startSlot;
		currentSlot = originalSlot;
		if(originalSlot != null && originalSlot != null && originalSlot.ContentUnit as PlayerCharacterUnit != null) {
			selectedCharacter = originalSlot.ContentUnit as PlayerCharacterUnit;
		} else {
			selectedCharacter = null;
		}

		if(selectedCharacter == null || !tutorial.IsDragAllowed(originalSlot) || !CanDragCharacter(selectedCharacter)) {
			originalSlot = null;
			currentSlot = null;
			hoveringSlot = null;
		}
		
		RaiseSelectionChanged(currentSlot);
	}

	private void DoDragging(UnitSlot hoveringSlot, RaycastHit hit) {
		this.hoveringSlot = hoveringSlot;
		UnitSlot prevSlot = currentSlot;
		
		// Over a slot, the unit follows the hit point at draggingHeight, possibly adjusted by the
		// tutorial. Off the board, it is queued to slide back.
		if(hoveringSlot != null) {
			Vector3 newPosition = new Vector3(hit.point.x, draggingHeight, hit.point.z);
			newPosition = tutorial.GetEnforcedUnitPosition(newPosition, selectedCharacter);
			selectedCharacter.transform.position = newPosition;
		} else {
			MoveToPosition(selectedCharacter);
		}

		// The unit is first swapped back into its original slot, then exchanged with the hovered
		// slot's occupant. Dragging from A over B then C returns B's unit to B before C's unit
		// moves to A.
		if(hoveringSlot != null && hoveringSlot != currentSlot && IsSlotAvailable(hoveringSlot, selectedCharacter as PlayerCharacterUnit)) {
			if(currentSlot != null) {
				SwapCharacter(currentSlot, originalSlot);
				currentSlot = originalSlot;
			}
			if(hoveringSlot != null) {
				SwapCharacter(hoveringSlot, originalSlot);
				currentSlot = hoveringSlot;
			}
		}

		if(prevSlot != currentSlot) {
			RaiseSelectionChanged(currentSlot);
		}
	}

	/// <summary>
	/// A slot is refused when it is null, holds an obstacle, is blocked by the tutorial, or holds a
	/// stunned or frozen character. In multiplayer it is also refused when it holds a character
	/// whose co-op controller is ready to attack. Otherwise CanContain decides.
	/// </summary>
	public bool IsSlotAvailable (UnitSlot slot, PlayerCharacterUnit playerUnit) {
		if(slot == null) {
			return false;
		}

		if(slot.ContentUnit != null && slot.ContentUnit as IObstacle != null) {
			return false;
		}
		
		if(!tutorial.IsSlotAllowed(slot)) {
			return false;
		}
		
		if(slot.ContentUnit as PlayerCharacterUnit != null) {
			if (((PlayerCharacterUnit)slot.ContentUnit).IsStunned() || ((PlayerCharacterUnit)slot.ContentUnit).IsFrozen())
			{
				return false;
			}
		}

		if (LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable() &&
		    slot.ContentUnit != null && slot.ContentUnit as PlayerCharacterUnit != null &&
		    ((PlayerCharacterUnit)slot.ContentUnit).coopController != null &&
		    ((PlayerCharacterUnit)slot.ContentUnit).coopController.IsReadyToAttack)
		{
			return false;
		}
		
		return slot.CanContain(playerUnit);
	}

	public void ForceRaiseOnSelectionEnding(UnitSlot selectedSlot, UnitSlot originalSlot, BaseGameUnit selectedUnit) {
		if(OnSelectionEnding != null) {
			OnSelectionEnding(this, selectedSlot, originalSlot, selectedUnit);
		}
	}

	/// <summary>
	/// StopDrag also runs when no drag is active, so listeners may receive null slots. Single
	/// player re-validates every placement before sliding units home, while multiplayer only slides
	/// them.
	/// </summary>
	private void StopDrag() {
		if(OnSelectionEnding != null) {
			OnSelectionEnding(this, currentSlot, originalSlot, selectedCharacter);
		}

		originalSlot = null;
		currentSlot = null;
		hoveringSlot = null;
		selectedCharacter = null;
		if (LobbyManager.Instance == null || !LobbyManager.Instance.IsMultiplayerEnable())
		{
			CorrectAllPositioning();
		}
		else
		{
			MoveAllToPosition();
        }
		RaiseSelectionChanged(null);
	}

	/// <summary>
	/// Each unit is re-registered on the board at the other slot's position and queued to slide.
	/// Assigning ContentUnit fires each slot's OnUnitChanged. Either slot may be empty.
	/// </summary>
	public void SwapCharacter(UnitSlot slot1, UnitSlot slot2) {		
		if(slot1 == slot2) {
			return;
		}

		BaseGameUnit unit1 = slot1.ContentUnit;
		BaseGameUnit unit2 = slot2.ContentUnit;
		if(unit1 != null) {
			teamController.Board.AddUnitAtPosition(unit1, slot2.Position, true);
			MoveToPosition(unit1);
		}
		slot2.ContentUnit = unit1;

		if(unit2 != null) {
			teamController.Board.AddUnitAtPosition(unit2, slot1.Position, true);
			MoveToPosition(unit2);
		}
		slot1.ContentUnit = unit2;
	}

	/// <summary>
	/// Returns true when the slot cannot hold the unit and the unit was placed at a random board
	/// position instead.
	/// </summary>
	public bool CorrectPositioning (PlayerCharacterUnit unit, UnitSlot slot) {
		if(!slot.CanContain(unit)) {
			teamController.Board.AddUnitAtRandom(unit, true);
			ConsoleLog.Log("Adding character " + unit.name + " to random position");
			return true;
		}
		return false;
	}

	public void CorrectAllPositioning () {
		foreach(PlayerCharacterUnit unit in teamController.teamUnits) {
			foreach(UnitSlot slot in unit.slots) {
				CorrectPositioning(unit, slot);
			}
		}
		MoveAllToPosition();
	}

	private void MoveAllToPosition() {
		foreach(BaseGameUnit unit in teamController.teamUnits) {
			MoveToPosition(unit, true);
		}
	}

	public void MoveToPosition (BaseGameUnit movingCharacter, bool updateSelection=false) {
		// Null or already queued units are ignored, and selection is cleared only for newly queued
		// ones. A coroutine starts only when none is running.
		if(moveToPositionList.Contains(movingCharacter) || movingCharacter == null) {
			return;
		}

		moveToPositionList.Add(movingCharacter);
		
		if(moveToPositionRoutine == null) {
			moveToPositionRoutine = StartCoroutine(MoveToPositionRoutineBody());
		}

		if(updateSelection) {
			RaiseSelectionChanged(null);
		}
	}

	IEnumerator MoveToPositionRoutineBody () {
		do {
			// Iterating backwards keeps indices valid while arrived units are removed.
			for(int i=moveToPositionList.Count-1; i>=0; i--) {
				BaseGameUnit movingCharacter = moveToPositionList[i];
				// The held unit is skipped while it hovers over a slot, so the slide does not
				// pull it away from the pointer.
				if(selectedCharacter == movingCharacter && hoveringSlot != null) {
					continue;
				}

				bool isZero = TryMoveToLocalZero(movingCharacter);

                if (isZero) {
					moveToPositionList.RemoveAt(i);
				}
			}

			yield return new WaitForEndOfFrame();
		} while(moveToPositionList.Count > 0);
		// Clearing the handle lets the next MoveToPosition start a new coroutine.
		moveToPositionRoutine = null;
	}
	
	private bool TryMoveToLocalZero (BaseGameUnit movingCharacter) {
		bool isZero = false;
		
		// A unit within about 0.003 units of local zero snaps there and counts as arrived.
		if(movingCharacter.gameObject.transform.localPosition.sqrMagnitude < 0.00001f) {
			movingCharacter.gameObject.transform.localPosition = Vector3.zero;
			isZero = true;
		} else {
			// Unscaled time keeps the slide running when timeScale is zero. With swapDuration 0.1,
			// a unit is halfway from prevLocalPosition to zero 0.05 s after taking its slot and
			// reaches zero at 0.1 s.
			float elapsedTime = Time.unscaledTime - movingCharacter.slotOccupyTime;
			float progress = (elapsedTime) / swapDuration;
			progress = Mathf.Clamp(progress, 0f, 1f);
			movingCharacter.gameObject.transform.localPosition = Vector3.Lerp(movingCharacter.prevLocalPosition, Vector3.zero, progress);
		}

		return isZero;
	}

	/// <summary>
	/// Only unstunned, unfrozen player characters qualify. In multiplayer the character must also
	/// belong to the local player and not be ready to attack, and the lobby gameplay controller
	/// must not be waiting.
	/// </summary>
	private bool CanDragCharacter(BaseGameUnit selectedCharacter)
	{
		var character = selectedCharacter as PlayerCharacterUnit;
		if (selectedCharacter != null)
		{
			if (character.IsStunned() || character.IsFrozen())
			{
				return false;
			}

			if (LobbyManager.Instance != null && LobbyManager.Instance.IsMultiplayerEnable())
			{
				return character.coopController != null && character.coopController.OwnerID == ApiHandleService<PlayerService>.Instance.player.user.uuid 
				       && !character.coopController.IsReadyToAttack && !LobbyManager.Instance.gameplayController.IsWaiting;
			}

			return true;
		}

		return false;
	}
}

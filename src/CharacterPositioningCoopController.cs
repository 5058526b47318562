/*
 * Reconciles a co-op character's board position with a target coordinate pair on the shared team
 * board. UpdateCharacterPosition looks up the target slot and first lets the positioning helper
 * try to correct the unit's position. If the helper declines, it places the unit on that slot and
 * moves it there, unless a character with the same IUID already sits on the slot.
 * UpdateCharacterPositionOnServer compares the unit's current slot with the target slot. Depending
 * on slot availability and on whether the player is local, it either returns early or logs which
 * case applies, and it never changes the board itself.
 */
using UnityEngine;
using System;

public class CharacterPositioningCoopController : MonoBehaviour
{
	private TeamMemberPositioning teamMemberPositioning;
	private TeamController teamController;
	private TeamBoardController teamBoardController;

	/// <summary>
	/// Board placement through AddUnitAtPosition runs only when CorrectPositioning declines and the
	/// slot does not already hold this IUID, so repeating the same update does not place the unit
	/// twice.
	/// </summary>
	private void UpdateCharacterPosition(PlayerCharacterUnit unit, string iuid, int targetX, int targetY)
	{
		ConsoleLog.Log(iuid+ "RpcUpdateCharacterCoordinates :  swap positions " + targetX + " , " + targetY);
		var targerSlot = teamBoardController.GetSlot(new IntVector2(targetX, targetY));

			if (!teamMemberPositioning.CorrectPositioning(unit, targerSlot))
			{
				ConsoleLog.Log(iuid+ "we did not correct Positioning");
				
				if (!IsCharacterAlreadyOnSlot(targerSlot, iuid))
				{
					teamBoardController.AddUnitAtPosition(unit, new IntVector2(targetX, targetY), true);
					teamMemberPositioning.MoveToPosition(unit, true);
					ConsoleLog.Log(iuid+"char not in a slot");
				}
				else
				{
					//here we can go if we receive info from second updates
				}
			}
			else
			{
				teamMemberPositioning.MoveToPosition(unit, true);
				ConsoleLog.Log(iuid + "ccorrect positioning , move to position");
			}

	}

	/// <summary>
	/// True only when the slot holds a PlayerCharacterUnit whose IUID equals iuid; an empty slot or
	/// another unit type gives false.
	/// </summary>
	private bool IsCharacterAlreadyOnSlot(UnitSlot slot, string iuid)
	{
		return slot.ContentUnit != null && slot.ContentUnit is PlayerCharacterUnit && ((PlayerCharacterUnit)slot.ContentUnit).IUID == iuid;
	}

	private void UpdateCharacterPositionOnServer(PlayerCharacterUnit unitToMove, string iuid, int targetX, int targetY, bool isLocalPlayer)
	{
		var targetSlot = teamBoardController.GetSlot(new IntVector2(targetX, targetY));
		var x = unitToMove.unitPosition.x;
		var y = unitToMove.unitPosition.y;

		var prevSlot = teamBoardController.GetSlot(new IntVector2(x, y));
		
		// The previous slot is read from the unit's own coordinates, so equal positions mean
		// nothing moved and the method stops before any availability checks.
		if(targetSlot.Position == prevSlot.Position)
			return;
        
		ConsoleLog.Log(iuid+"[COOP movement] some one moved");

		if (teamMemberPositioning.IsSlotAvailable(targetSlot, unitToMove))
		{
			ConsoleLog.Log(iuid+"[COOP movement] can move to new slot");
            
			// The local branch inspects the previous slot and the remote branch inspects the
			// target slot; in both, a slot that already holds this IUID ends the method.
			if (isLocalPlayer)
			{
				ConsoleLog.Log(iuid+"[COOP movement] new slot avalible for local");
				if (prevSlot.ContentUnit != null && prevSlot.ContentUnit is PlayerCharacterUnit)
				{
					PlayerCharacterUnit unitInPrevSlot = (PlayerCharacterUnit) prevSlot.ContentUnit;
					if (unitInPrevSlot.IUID == iuid)
					{
						return;
					}
					ConsoleLog.Log(iuid+"[COOP movement] new slot avalible and UpdateCharacterCoordinates");
				}
			}
			else
			{
				ConsoleLog.Log(iuid+"[COOP movement] new slot avalible not local");
				var unitInTargetSlot = targetSlot.ContentUnit;
				if (unitInTargetSlot != null && unitInTargetSlot is PlayerCharacterUnit)
				{
					PlayerCharacterUnit targetUnit = (PlayerCharacterUnit) unitInTargetSlot;
                    
					if (targetUnit.IUID == iuid)
					{
						return;
					}
					ConsoleLog.Log(iuid+"[COOP movement] new slot avalible not local, update coord");
				}
			}
		}
		else if (teamMemberPositioning.IsSlotAvailable(prevSlot, unitToMove))
		{
			// Reached when the target slot is unavailable but the previous one passes the same
			// availability rule for this unit; only a log line runs.
			ConsoleLog.Log("[COOP movement]!! new slot NOT avalible, previous is avalible");
		}
		else
		{
			ConsoleLog.Log("[coop_gameplay] Trying to Move Character To Random Position");
		}
	}
}

/*
 * Marks which opponent slots each player unit will hit and which player slot does the attacking. A
 * refresh runs when the team selection changes or the game enters TeamPositioning. Each refresh
 * first unlocks every slot on the team board and on the current wave board. It then computes each
 * team unit's targets and locks them, together with that unit's own main slot. Targets are the
 * matchmaker's direct target plus either area-of-attack slots or element-ability slots, each
 * reduced to its occupant's main slot without duplicates. Bot play skips all of this.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardLockingTargetEffectController : MonoBehaviour {

    public GameplayMatchMaker matchmaker;

    public GameplayManager gameplay;

    TeamMemberPositioning positioning;

    bool useSpanning;

    /// <summary>
    /// positioning comes from this GameObject, while gameplay must already be assigned as a field
    /// before Awake runs, or no state-change refresh is ever wired up.
    /// </summary>
    void Awake(){
        positioning = GetComponent<TeamMemberPositioning>();
        useSpanning = GetComponent<BoardSlotSpanningController>() != null;
        if(positioning != null){
                    positioning.OnSelectionChanged += OnSelectionChanged;
            }
        
        if(gameplay != null){
            gameplay.OnGameStateChanged += OnGameStateChanged;
        }
    }
    void OnDestroy(){
        if(positioning != null){
                    positioning.OnSelectionChanged -= OnSelectionChanged;
        }
        
        if(gameplay != null){
            gameplay.OnGameStateChanged -= OnGameStateChanged;
        }
    }
    public void OnSelectionChanged(TeamMemberPositioning sender, UnitSlot selectedSlot, BaseGameUnit selectedUnit){
        UpdateTargetLocking();
    }
    /// <summary>
    /// Only the transition into TeamPositioning triggers a refresh; other state changes leave
    /// existing locks in place.
    /// </summary>
    void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState){
        if(newState == GameStateEnum.TeamPositioning){
            UpdateTargetLocking();
        }
    }
    /// <summary>
    /// LockSlot only ever adds marks, so both boards are fully cleared first; without that, targets
    /// from an earlier selection would stay highlighted.
    /// </summary>
    void UpdateTargetLocking(){
        if(TestGameplay.IsBotPlay) {
            return;
        }

        ClearAllSlot(matchmaker.teamController.Board);
        ClearAllSlot(matchmaker.waveController.GetCurrentWave().board);

        List<PlayerCharacterUnit> units = matchmaker.teamController.teamUnits;
        foreach(PlayerCharacterUnit unit in units){
            UpdateTargetLocking(unit);
        }
    }
    /// <summary>
    /// The attacker's own main slot is locked only when it has at least one target, so a unit with
    /// nothing to hit stays unmarked.
    /// </summary>
    void UpdateTargetLocking(PlayerCharacterUnit playerUnit){
        if(TestGameplay.IsBotPlay) {
            return;
        }

        TeamBoardController targetBoard = matchmaker.waveController.GetCurrentWave().board;
        List<UnitSlot> validLockingTargetSlots = GetValidLockingTargetSlots(targetBoard, playerUnit);
        
        if(validLockingTargetSlots.Count > 0){
            LockSlot(playerUnit.GetMainSlot());
        }

        foreach(UnitSlot lockingSlot in validLockingTargetSlots){
            LockSlot(lockingSlot);
        }
    }
    /// <summary>
    /// Returns main slots on the wave board, starting with the direct target's occupant. For
    /// example, a unit that will cast its ability gets an empty list, so neither its targets nor
    /// its own slot are locked.
    /// </summary>
    List<UnitSlot> GetValidLockingTargetSlots(TeamBoardController targetBoard, PlayerCharacterUnit playerUnit){
        List<UnitSlot> targetUnitSlots = new List<UnitSlot>();

        // not show locking target for supporter
        if(playerUnit.WillCastAbility()){
            return targetUnitSlots;
        }

        // The matchmaker resolves the target from the unit's position; the slot may be null or may
        // hold no unit.
        UnitSlot targetSlot = matchmaker.GetTargetSlot(playerUnit.unitPosition);
        if(targetSlot != null && targetSlot.ContentUnit != null){
            // The occupant's main slot is stored rather than the hit slot, so a unit spanning
            // several slots is counted once.
            targetUnitSlots.Add(targetSlot.ContentUnit.GetMainSlot());
        }

        if(targetSlot != null) {
            //list of position of target location
            List<IntVector2> listTargetPosition = new List<IntVector2>();
            
            //display target by area of attack
            if(playerUnit.HasAreaAttackAbility()) {

                //use aoe
                List<UnitSlot> aoeSlots =
                    targetBoard.GetSlotsUsingAOEData(playerUnit.GetAreaAttackAbility().AbilityInfo.GetAOEParts(), targetSlot.Position);

                foreach(UnitSlot slot in aoeSlots) {
                    listTargetPosition.Add(slot.Position);
                }
            }
            //display target by way of attack
            else if(playerUnit.ElementAbility != null) {

                // This call can return null, which the check below treats as no extra targets.
                listTargetPosition = playerUnit.ElementAbility.GetAffectedSlotPositions(targetBoard, targetSlot.Position, playerUnit, gameplay);
            }

            if(listTargetPosition != null) {
                //show locking target in position
                for(int i = 0; i < listTargetPosition.Count; ++i) {
                    IntVector2 targetPosition = listTargetPosition[i];

                    UnitSlot slotInTeam = targetBoard.GetSlot(targetPosition.x, targetPosition.y);
                    if(slotInTeam == null || slotInTeam.ContentUnit == null) {
                        continue;
                    }
                    

                    // Each affected position is normalised to its occupant's main slot. Three AOE
                    // positions covering one two-slot unit and one other unit therefore yield two
                    // entries, and Contains keeps out the direct target added earlier.
                    slotInTeam = slotInTeam.ContentUnit.GetMainSlot();

                    if(slotInTeam != null && !targetUnitSlots.Contains(slotInTeam)){
                        targetUnitSlots.Add(slotInTeam);
                    }
                }
            }
        }

        return targetUnitSlots;
    }

    /// <summary>
    /// Visits every x, y inside Dimension; positions with no slot are ignored by ClearSlot.
    /// </summary>
    void ClearAllSlot(TeamBoardController board){
        for(int x = 0; x < board.Dimension.x;x++){
            for(int y = 0; y < board.Dimension.y; y++){
                UnitSlot slot = board.GetSlot(x, y);
                ClearSlot(slot);
            }
        }
    }

    /// <summary>
    /// A null slot is ignored, so a unit without a main slot simply gets no lock.
    /// </summary>
    void LockSlot(UnitSlot lockingSlot){
        if(lockingSlot == null){
            return;
        }

        lockingSlot.Appearance.DoLockAsTarget();
    }
    
    void ClearSlot(UnitSlot slot){
        if(slot == null){
            return;
        }
        slot.Appearance.UnlockTarget();
    }
}

/*
 * Decides whether a fallen opponent leaves a grave and spawns it. A grave rises only while the
 * current wave holds a living Necromancer. Its grave ID comes from that opponent's first RaiseDead
 * action. The grave sound plays and the wave spawns the grave on the given slot.
 */
using UnityEngine;


public class GraveSpawner : MonoBehaviour {
    public GameplaySoundController gameplaySoundController;

    WavesController wavesController;
    /// <summary>
    /// Kept between calls; if the Necromancer found has no RaiseDead action, the previously found
    /// ID is reused.
    /// </summary>
    string graveID;

    public void CreateGrave(UnitSlot slot, WavesController wavesController) {
        this.wavesController = wavesController;
        if(ShouldCreateGraves()) {
            gameplaySoundController.PlayGraveRise();
            wavesController.GetCurrentWave().SpawnGrave(slot, graveID);
        }
    }

    bool ShouldCreateGraves() {
        bool ok = false;

        foreach(BaseGameUnit unit  in  wavesController.GetCurrentWave().waveUnits){
            OpponentUnit opponent = unit as OpponentUnit;
            if(opponent != null && opponent.OpponentTribe == EnemyTribe.Necromancer && !opponent.IsDead) {
                ok = true;

                var actionPattern = opponent.actionPattern.actions;
                for(int i = 0; i < actionPattern.Count; i++) {
                    if(actionPattern[i].ability == PassiveAbilityTypes.RaiseDead) {
                        graveID = actionPattern[i].grave_id;
                        break;
                    }
                }
                
                // Only the first living Necromancer in the wave is considered.
                break;
            }
        }

        return ok;
    }
}

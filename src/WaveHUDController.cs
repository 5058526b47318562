/*
 * Mirrors wave progress from the waves controller onto a label, subscribing in Awake and
 * unsubscribing in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaveHUDController : MonoBehaviour {

    public WavesController  wavesController;
    public GameObject       waveHUDContainer;
    public Text             wavesCountLabel;

    private bool isVisible      = true;

    private void Awake () {
        wavesController.OnWaveChanged += OnWaveChanged;
        wavesCountLabel.text = string.Empty;
    }

    private void OnDestroy () {
        wavesController.OnWaveChanged -= OnWaveChanged;
    }

    public void OnWaveChanged (WavesController sender, BaseWave newWave, int currentWave, int originalTotalWave) {
        var totalWave = sender.waveGenerator.BossSpawnTurn;
        // The boss spawn turn, not originalTotalWave, is the denominator; e.g. with BossSpawnTurn
        // 10, wave 9 shows "9/10" and wave 10 onward hides the container.
        if (currentWave < totalWave) {
            waveHUDContainer.SetActive(true);
            wavesCountLabel.text = currentWave + "/" + totalWave;
        } else {
            waveHUDContainer.SetActive(false);
        }
    }

}

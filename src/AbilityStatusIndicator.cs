/*
 * Keeps a sprite over a player unit turned toward the main camera every frame, and hides or shows
 * it as the gameplay manager's state changes. Init stores the manager and subscribes, and
 * OnDestroy removes that subscription.
 */
using UnityEngine;

public class AbilityStatusIndicator : MonoBehaviour {
	public SpriteRenderer sprite;
	public Color activatedColor = Color.white;
	public Color deactivatedColor = new Color(1.0f, 1.0f, 1.0f, 0.5f);
	public Color chargingColor = new Color(0.3f, 0.3f, 0.3f, 0.5f);

	private PlayerCharacterUnit unit;
	private GameplayManager gameplayManager;

	public void Init(GameplayManager gameplayManager, PlayerCharacterUnit unit) {
		this.gameplayManager = gameplayManager;
		this.unit = unit;

		gameplayManager.OnGameStateChanged += OnGameStateChanged;
		this.UpdateIndicator();
	}

	void OnDestroy() {
		gameplayManager.OnGameStateChanged -= OnGameStateChanged;
	}

	/// <summary>
	/// Only Running and TeamPositioning change visibility; any other state leaves the sprite as it
	/// was.
	/// </summary>
	public void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState) {
		if (newState == GameStateEnum.Running) {
			this.sprite.enabled = false;
		} else if (newState == GameStateEnum.TeamPositioning) {
			this.sprite.enabled = true;
		}
	}

	/// <summary>
	/// The status arguments are ignored here; they only trigger a refresh.
	/// </summary>
	public void OnActiveAbilityStatusChanged(bool isUse, int currentCharge, int totalCharge) {
		this.UpdateIndicator();
	}

	void Update () {
		// World up keeps the sprite upright while it turns.
		sprite.transform.LookAt(Camera.main.transform.position, Vector3.up);
	}

	void UpdateIndicator() {
	}

	void ActivateIndicator() {
		sprite.color = this.activatedColor;
	}

	void DeactivateIndicator() {
		sprite.color = this.deactivatedColor;
	}

	void ShowChargingIndicator() {
		sprite.color = this.chargingColor;
	}
}

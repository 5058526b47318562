/*
 * Keeps at most one looping effect object per ability on a unit and hides or shows it through the
 * unit's renderer controller. Non-looping effects, and effects arriving after death, are destroyed
 * after destroyDelay. When the unit's OnDead event fires, all kept effects are cleared; the
 * subscription is removed in OnDestroy. Effects added while the cast view or special-attack view
 * is on go to the focus camera layer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class StatusEffectController : MonoBehaviour {
	BaseCharacterUnit unit;
	CastAbilityView castAbilityView;
	SpecialAttackSceneController specialAttackSceneController;
	float destroyDelay = 3f;

	Dictionary<AbilityGameplayTO,GameObject> statusEffects = new Dictionary<AbilityGameplayTO,GameObject>();
	public StatusEffectController(BaseCharacterUnit unit,CastAbilityView castAbilityView, SpecialAttackSceneController specialAttackSceneController){
		this.unit = unit;
		this.castAbilityView = castAbilityView;
		this.specialAttackSceneController = specialAttackSceneController;
		unit.OnDead += OnDead;
	}

	public void AddStatusEffect(AbilityGameplayTO ability,GameObject effect){		
		if(ability.IsEffectLoop () && !unit.IsDead){
			// Re-adding an ability destroys its old effect at once before the new one is stored,
			// which also keeps Dictionary.Add from throwing on a duplicate key.
			if (statusEffects.ContainsKey (ability)) {
				RemoveStatusEffect (ability);
			}
			statusEffects.Add (ability, effect);
			if (unit.RendererController != null)
				unit.RendererController.AddRenderer (effect);
		}else{
			Destroy (effect, destroyDelay);
		}
		if (castAbilityView.castViewEnabled || specialAttackSceneController.specialAttackViewEnabled) {
			effect.transform.SetLayer (LayerMask.NameToLayer(AppConfig.focusCameraLayer));
		}
	}

	public void RemoveStatusEffect(AbilityGameplayTO ability, float delay = 0){
		if (statusEffects.ContainsKey (ability)) {
			Destroy (statusEffects [ability], delay);
			statusEffects.Remove (ability);
		}
	}

	private void RemoveAllStatusEffects(){
		// The loop counts down by index because each call removes an entry. Each effect is
		// destroyed after destroyDelay rather than at once.
		for (int i = statusEffects.Count - 1; i >= 0; i--) {
			RemoveStatusEffect (statusEffects.Keys.ElementAt(i),destroyDelay);
		}
	}

	private void OnDead(BaseCharacterUnit sender){
		RemoveAllStatusEffects ();
	}

	void OnDestroy(){
		unit.OnDead -= OnDead;
	}
}

/*
 * Plays a cast sequence for one unit. Init waits actionStartDelay, collects the units hit by the
 * caster's active abilities, and moves the caster and those units onto the focus camera layer. It
 * then swaps the tactical, UI-effects and world-UI cameras for the focus camera and plays the
 * caster's cast feedback. Afterwards it reverses each switch and raises OnCastEnded. casterUnit
 * and affectedUnits are set in Init and read by every later step, so Init must run first, as a
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CastAbilityView : MonoBehaviour
{
	public AbilityController abilityController;
	public GameplayUIController gameplayUIController;
	/// <summary>
	/// True only between EnableCastCameras and EnableTacticalCameras, while the focus camera is the
	/// active view.
	/// </summary>
	public bool castViewEnabled;

	public Camera tacticalViewCamera;
	public Camera UIEffectsCamera;
	public Camera worldUICamera;
	public Camera focusCamera;

	private BaseCharacterUnit casterUnit;

	public float actionStartDelay = 0.5f;

	private List<UnitSlot> affectedSlots = new List<UnitSlot>();
	private List<BaseCharacterUnit> affectedUnits = new List<BaseCharacterUnit>();

	public delegate void OnCastEndedhandler();
	public event OnCastEndedhandler OnCastEnded;

	public IEnumerator Init(BaseCharacterUnit unit)
	{
		yield return new WaitForSeconds(actionStartDelay);

		casterUnit = unit;

		SetTargetUnits();

		EnableCastView();

		yield return StartCoroutine(PlayCast(unit));
	}

	private void EnableCastView()
	{
		if (casterUnit.RendererController != null)
			casterUnit.RendererController.EnableFocusCameraLayer();

		foreach (BaseCharacterUnit unit in affectedUnits)
		{
			if (unit.RendererController != null)
				unit.RendererController.EnableFocusCameraLayer();
		}

		EnableCastCameras();
	}

	private void EnableCastCameras()
	{
		tacticalViewCamera.enabled = false;
		UIEffectsCamera.enabled = false;
		worldUICamera.enabled = false;

		castViewEnabled = true;
		focusCamera.enabled = true;
		// The pause button stays disabled for the whole cast and is re-enabled first when the
		// tactical cameras return.
		gameplayUIController.DisablePauseButton();
	}

	private void EnableTacticalView()
	{
		if (casterUnit.RendererController != null)
			casterUnit.RendererController.EnableOriginalLayer();

		foreach (BaseCharacterUnit unit in affectedUnits)
		{
			if (unit.RendererController != null)
				unit.RendererController.EnableOriginalLayer();
		}

		EnableTacticalCameras();
	}

	private void EnableTacticalCameras()
	{
		gameplayUIController.EnablePauseButton();

		tacticalViewCamera.enabled = true;
		UIEffectsCamera.enabled = true;
		worldUICamera.enabled = true;

		castViewEnabled = false;
		focusCamera.enabled = false;
	}

	/// <summary>
	/// Both lists are cleared first, so targets from an earlier cast never carry over.
	/// </summary>
	private void SetTargetUnits()
	{
		affectedSlots.Clear();
		affectedUnits.Clear();

		List<AbilityGameplayTO> abilities = casterUnit.GetActiveAbilities();
		if (!abilities.IsNullOrEmpty())
		{
			foreach (AbilityGameplayTO ability in abilities)
			{
				// affectedSlots is replaced for each ability, so after the loop it holds only the
				// last ability's slots. affectedUnits collects a union across all abilities, with
				// duplicates removed.
				affectedSlots = abilityController.GetAffectedSlots(casterUnit, ability);
				affectedUnits = affectedUnits.Union(abilityController.GetAffectedUnits(affectedSlots, ability)).ToList();
			}
		}
	}

	private IEnumerator PlayCast(BaseCharacterUnit unit)
	{
		BaseUnitCastFeedback castFeedback = unit.animationController.castFeedback;
		// With no cast feedback, the tactical view comes back in the same frame the cast view was
		// enabled, and OnCastEnded still fires.
		if (castFeedback != null)
		{
			yield return StartCoroutine(castFeedback.PlayCastFeedback(casterUnit, affectedUnits, abilityController, focusCamera));
		}

		EnableTacticalView();
		if (OnCastEnded != null) OnCastEnded.Invoke();
	}
}

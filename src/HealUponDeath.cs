/*
 * Plays a unit's death sequence: a cast animation, a heal effect and a sound. After 3 seconds it
 * heals opponent units on the board slots next to the dying unit. After 2 more seconds it plays
 * the dead effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealUponDeath : BaseUnitDieFeedback{
	public GameObject FxHeal1Slot;

	protected override  IEnumerator PlayDieFeedbackCoroutine(){

		unit.GetComponent<UnitAnimationController> ().PlayState (UnitAnimationStates.Cast, false);

		var FxHealuponDeath = (GameObject)Object.Instantiate(dieEffect);
		FxHealuponDeath.GetComponent<WitchHealEffect>().PlayHealEffect();
		FxHealuponDeath.transform.localPosition = unit.transform.position;
		if (gameplaySoundController != null) {
			gameplaySoundController.PlayWitchHealUponDeath ();
		}
		yield return new WaitForSeconds (3f);
		CastHeal();
		yield return new WaitForSeconds (2f);
		effectSpawner.PlayDeadEffect(unit,true);
	}

	private void CastHeal(){
		// Healing only happens when the dying unit is an OpponentUnit, whose WitchHealBoss and
		// WitchHealNormal values set the heal amounts.
		OpponentUnit aBossUnit = unit as OpponentUnit;
		if (aBossUnit == null) {
			return;
		}
		BaseWave wave = effectSpawner.wavesController.GetCurrentWave ();
		List<UnitSlot> neighborSlot = wave.board.GetAdjacentSlots(unit.GetMainSlot());
		List<OpponentUnit> OpponentUnitOnNeighbour = new List<OpponentUnit> ();
		bool bossHealed = false;
		// A heal effect is spawned on every adjacent slot, empty or not, and opponent units found
		// there are collected first, then healed in the loop below.
		foreach (UnitSlot slot in neighborSlot) {
			var FxHeal1 = (GameObject)Object.Instantiate(FxHeal1Slot);
			FxHeal1.transform.localPosition = slot.transform.position;
			if ( slot != null && slot.ContentUnit != null ){
				OpponentUnit opponent = slot.ContentUnit as OpponentUnit;
				if (opponent != null) {
					OpponentUnitOnNeighbour.Add (opponent);
				}
			}
		}
		foreach (OpponentUnit opponent in OpponentUnitOnNeighbour) {
			// Dead neighbours and Skeleton-tribe neighbours are skipped. At most one BossUnit
			// neighbour gets WitchHealBoss, because bossHealed blocks any later boss. Every other
			// eligible opponent gets WitchHealNormal.
			if (opponent == null || opponent.IsDead || opponent.OpponentTribe == EnemyTribe.Skeleton) {				
				continue;
			}
			if (opponent is BossUnit) {
				if (bossHealed == false) {
					opponent.HealthRegen (aBossUnit.WitchHealBoss);
					bossHealed = true;
				}
			} else {
				opponent.HealthRegen (aBossUnit.WitchHealNormal);
			}

		}
	}
}

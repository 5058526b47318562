/*
 * Plays a collect action: it picks a random attack animation variant and jumps the unit to its
 * locked target slot. Then it raises the action and jumps back. Without a unit character, both
 * jumps are skipped and only the events fire.
 */
using System.Collections;
using UnityEngine;

public class UnitCollectionFeedback : BaseUnitFeedback
{
	private float jumpBackMagnitude;

	private Vector3 startPosition;
	private Vector3 targetPosition;
	
	private float actionDuration = 0.3f;

	private string actionVariantField = "attackType";
	private string actionTrigger = "attack";
	private int actionVariantCount = 2;

	private float jumpToTargetDuration = 0.3f;
	private float jumpToTargetMagnitude = 2f;
	private float jumpBackDuration = 0.3f;

	protected override IEnumerator FeedbackRoutineBody()
	{
		ConsoleLog.Log("Collection Feedback Start");
		StartCoroutine(PlayActionAnimation());
		// With both durations at 0.3 this wait is zero seconds, so the jump starts together with
		// the animation.
		yield return new WaitForSeconds(actionDuration - jumpToTargetDuration);

		if (unitCharacter != null)
		{
			startPosition = unitCharacter.transform.position;
			targetPosition = unitCharacter.LockedTargetSlot.transform.position;
			yield return StartCoroutine(JumpToPosition(startPosition, targetPosition, 0f, jumpToTargetDuration, jumpToTargetMagnitude));
		}

		RaiseOnFeedbackAction();

		if (unitCharacter != null)
			yield return StartCoroutine(JumpToPosition(targetPosition, startPosition, 0f, jumpBackDuration, jumpBackMagnitude));
		RaiseOnFeedbackEnd();
	}
	
	private IEnumerator PlayActionAnimation()
	{
		// The variant is drawn with bounds 0 and actionVariantCount, which is 2.
		SetRandomAnimatorValue(actionVariantField, 0, actionVariantCount);
		SetTriggerAndReset(actionTrigger);
		yield return null;
	}
}

/*
 * The reward object spawned when a chest opens. Calling OnReadyToConsume raises readyToConsume for
 * the owning chest, and RaiseFinishConsume destroys the object one second later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class LevelCompletedThrowingAward : MonoBehaviour
{
	public ChestReward chestReward;
	public Image awardImage;
	public Animator animator;
	public Transform spawnFieldForCharacter;
	public LevelCompletedChestItem chest;

	public event LevelCompletedChestItem.ReadyToConsumeHandler readyToConsume;

	public void OnReadyToConsume()
	{
		this.RaiseReadyToConsume();
	}

	private void RaiseReadyToConsume()
	{
		if (this.readyToConsume != null) {
			// The sender is passed as null; the chest listening to this event substitutes itself
			// before raising its own events.
			this.readyToConsume(null, this.chestReward, this.gameObject);
		}
	}

	public void ConsumeAward()
	{
		awardImage.enabled = false;
	}

	public void RaiseFinishConsume()
	{
		this.StartCoroutine(this.WaitFor(1f, () => { 
			Destroy(this.gameObject);
		}));
	}

	IEnumerator WaitFor(float seconds, System.Action callback)
    {
	    yield return new WaitForSeconds(seconds);
		callback();
	}
}

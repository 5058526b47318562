using System;
using System.Collections.Generic;

/// <summary>
/// One rank of an achievement chain from the CMS (achievement_detail). It unlocks when every
/// condition's property reaches its target and is claimed once through the backend.
/// </summary>
public class AchievementVO
{
	public class AchievementCondition
	{
		public string property;
		public float target_value;

		public float Value
		{
			get
			{
				AchievementProperty achievementProperty;
				if (property != null && ApiHandleService<AchievementService>.Instance.propertiesDictionary.TryGetValue(property, out achievementProperty))
				{
					return achievementProperty.value;
				}
				return 0f;
			}
		}

		public bool IsMet
		{
			get { return Value >= target_value; }
		}
	}

	public delegate void AchievementHandler();
	public delegate void AchievementUnlockedHandler(AchievementVO achievement);

	public event AchievementHandler AchievementClaimEvent;
	public event AchievementUnlockedHandler AchievementUnlockedEvent;

	public string id;
	public int group_id;
	public int rank;
	public string title;
	public string description;
	public List<AchievementCondition> conditionsList = new List<AchievementCondition>();
	public List<AchievementReward> rewardList = new List<AchievementReward>();

	public Action[] AchievementClaimCallbacks;

	private bool isClaimed;
	private bool wasUnlocked;
	private bool subscribed;

	public bool IsClaimed
	{
		get { return isClaimed; }
		set { isClaimed = value; }
	}

	public bool IsUnlocked
	{
		get
		{
			if (conditionsList == null || conditionsList.Count == 0)
			{
				return false;
			}
			foreach (AchievementCondition condition in conditionsList)
			{
				if (!condition.IsMet)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Registers the properties this achievement counts and listens to them once.
	/// </summary>
	public void SubscribeToEvents()
	{
		if (subscribed || conditionsList == null)
		{
			return;
		}
		subscribed = true;
		wasUnlocked = IsUnlocked;

		Dictionary<string, AchievementProperty> properties = ApiHandleService<AchievementService>.Instance.propertiesDictionary;
		foreach (AchievementCondition condition in conditionsList)
		{
			if (string.IsNullOrEmpty(condition.property))
			{
				continue;
			}
			AchievementProperty achievementProperty;
			if (!properties.TryGetValue(condition.property, out achievementProperty))
			{
				achievementProperty = new AchievementProperty(condition.property);
				properties[condition.property] = achievementProperty;
			}
			achievementProperty.PropertyUpdatedEvent += OnPropertyUpdated;
		}
	}

	private void OnPropertyUpdated(AchievementProperty achievementProperty)
	{
		bool unlocked = IsUnlocked;
		if (unlocked && !wasUnlocked && !isClaimed && AchievementUnlockedEvent != null)
		{
			AchievementUnlockedEvent(this);
		}
		wasUnlocked = unlocked;
	}

	/// <summary>
	/// Asks the listeners (the achievement service) to claim it; callbacks[0] runs once the
	/// backend has granted the reward, callbacks[1] when it refused.
	/// </summary>
	public void ClaimReward(Action[] callbacks)
	{
		if (isClaimed || !IsUnlocked)
		{
			if (callbacks != null && callbacks.Length > 1 && callbacks[1] != null)
			{
				callbacks[1]();
			}
			return;
		}

		Action success = callbacks != null && callbacks.Length > 0 ? callbacks[0] : null;
		Action fail = callbacks != null && callbacks.Length > 1 ? callbacks[1] : null;
		// Claimed from the request on, so the listeners of the claim event (the badge) count it
		// out; a refused claim gives it back.
		isClaimed = true;
		AchievementClaimCallbacks = new Action[] {
			() => {
				if (success != null)
				{
					success();
				}
			},
			() => {
				isClaimed = false;
				if (fail != null)
				{
					fail();
				}
			}
		};

		if (AchievementClaimEvent != null)
		{
			AchievementClaimEvent();
		}
		else
		{
			AchievementClaimCallbacks[1]();
		}
	}
}

/*
 * Reward record pairing a currency type with an amount; both fields are readonly.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

//Data container structure for achievement rewards.
public struct AchievementReward{

	public readonly string currency_type;//Reward type
	public readonly int amount;//Reward amount

}

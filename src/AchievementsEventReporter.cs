/// <summary>
/// Feeds game events into the achievement properties that the CMS achievements count:
/// user_level, completed_levels and max_level_characters.
/// </summary>
public class AchievementsEventReporter : Singleton<AchievementsEventReporter>
{
	public const string UserLevelProperty = "user_level";
	public const string CompletedLevelsProperty = "completed_levels";
	public const string MaxLevelCharactersProperty = "max_level_characters";

	/// <summary>
	/// Brings the user level property up to the player's level, in case it was reached before the
	/// property existed.
	/// </summary>
	public void Init()
	{
		PlayerRO player = ApiHandleService<PlayerService>.Instance.player;
		AchievementService achievements = ApiHandleService<AchievementService>.Instance;
		if (player == null || player.user == null || !achievements.propertiesDictionary.ContainsKey(UserLevelProperty))
		{
			return;
		}

		int level = player.user.Level;
		if (achievements.propertiesDictionary[UserLevelProperty].value < level)
		{
			achievements.UpdateProperty(UserLevelProperty, level);
		}
	}

	public void UserLevel(int level)
	{
		ApiHandleService<AchievementService>.Instance.UpdateProperty(UserLevelProperty, level);
	}

	public void CompletedLevel(LevelVO level)
	{
		ConsoleLog.LogFormat("AchievementsEventReporter >> CompletedLevel >> {0}", level.id);
		ApiHandleService<AchievementService>.Instance.AddToProperty(CompletedLevelsProperty, 1);
	}

	public void UpgradeCharacterToMaxLevel()
	{
		ApiHandleService<AchievementService>.Instance.AddToProperty(MaxLevelCharactersProperty, 1);
	}
}

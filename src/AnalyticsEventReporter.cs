/*
 * Writes game events to the log as single lines. Each public method passes an event name, plus
 * parameter names and values in alternating order, to Report, which formats them into one
 * "[Analytics]" line. A few methods first work out a value from game data: the ids of a list of
 * characters, a team's summed attack, or the player's level. Nothing is kept between calls, so the
 * methods can be called in any order.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The game's analytics events. No analytics service is connected, so each event goes to the log
/// with its parameters.
/// </summary>
public class AnalyticsEventReporter : Singleton<AnalyticsEventReporter>
{
	/// <summary>
	/// parameters are read as name/value pairs, and an odd trailing item is dropped. For example,
	/// Report("WaveIndexThatUserDied", "wave", 3, "level", "L1") logs "[Analytics]
	/// WaveIndexThatUserDied wave=3 level=L1".
	/// </summary>
	private void Report(string eventName, params object[] parameters)
	{
		StringBuilder line = new StringBuilder("[Analytics] ").Append(eventName);
		for (int i = 0; i + 1 < parameters.Length; i += 2)
		{
			// StringBuilder.Append(object) appends nothing for null, so a null value shows as
			// "level=".
			line.Append(' ').Append(parameters[i]).Append('=').Append(parameters[i + 1]);
		}
		ConsoleLog.Log(line.ToString());
	}

	/// <summary>
	/// Joins the item ids of the characters with commas, for example "a,b". Null entries and
	/// characters without itemInfo are skipped. A null or empty list gives an empty string.
	/// </summary>
	private static string CharacterIds(List<PlayerCharacterRO> characters)
	{
		List<string> ids = new List<string>();
		if (characters != null)
		{
			foreach (PlayerCharacterRO character in characters)
			{
				if (character != null && character.itemInfo != null)
				{
					ids.Add(character.itemInfo.id);
				}
			}
		}
		return string.Join(",", ids.ToArray());
	}

	#region Loading
	public void LoadingStart()
	{
		Report("LoadingStart");
	}

	public void LoadingFinish()
	{
		Report("LoadingFinish");
	}

	public void SelectNameFinish()
	{
		Report("SelectNameFinish");
	}
	#endregion

	#region Tutorial
	public void TutorialCompleted()
	{
		Report("TutorialCompleted");
	}

	public void TutorialGameplayEvent(string eventName)
	{
		// A null or empty event name logs nothing.
		if (!string.IsNullOrEmpty(eventName))
		{
			Report("TutorialGameplayEvent", "event", eventName);
		}
	}
	#endregion

	#region Level
	public void UserLevelUp(int level)
	{
		Report("UserLevelUp", "level", level);
	}

	public void LevelStart(LevelVO level)
	{
		// Reads level.id and level.difficulty, so level must not be null.
		Report("LevelStart", "level", level.id, "difficulty", level.difficulty);
	}

	public void LevelFinish(string levelId)
	{
		Report("LevelFinish", "level", levelId);
	}

	public void WinLevel(string levelId)
	{
		Report("WinLevel", "level", levelId);
	}

	public void WinLevelWithoutContinue(string levelId)
	{
		Report("WinLevelWithoutContinue", "level", levelId);
	}

	public void PlayerDied(string levelId)
	{
		Report("PlayerDied", "level", levelId);
	}

	public void UserDidRevive(string levelId)
	{
		Report("UserDidRevive", "level", levelId);
	}

	public void UserDidNotRevive(string levelId)
	{
		Report("UserDidNotRevive", "level", levelId);
	}

	public void WaveIndexThatUserDied(int wave, string levelId)
	{
		Report("WaveIndexThatUserDied", "wave", wave, "level", levelId);
	}

	public void BossWaveIndexThatUserDied(int wave, string levelId)
	{
		Report("BossWaveIndexThatUserDied", "wave", wave, "level", levelId);
	}

	public void BossHPPercentThatUserDied(float percent, string levelId)
	{
		Report("BossHPPercentThatUserDied", "percent", percent, "level", levelId);
	}

	public void TotalDamageDealtPerLevel(int damage, string levelId)
	{
		Report("TotalDamageDealtPerLevel", "damage", damage, "level", levelId);
	}

	public void TotalDamageReceivedPerLevel(int damage, string levelId)
	{
		Report("TotalDamageReceivedPerLevel", "damage", damage, "level", levelId);
	}

	public void CharacterUsage(List<PlayerCharacterRO> characters)
	{
		Report("CharacterUsage", "characters", CharacterIds(characters));
	}

	public void TeamPowerUsedOnLevel(List<PlayerCharacterRO> characters, string levelId)
	{
		// Team power is the sum of each non-null character's TotalStats.Attack. For example,
		// characters with 120 and 80 attack log power=200, and a null list logs power=0.
		int power = 0;
		if (characters != null)
		{
			foreach (PlayerCharacterRO character in characters)
			{
				if (character != null)
				{
					power += character.TotalStats.Attack;
				}
			}
		}
		Report("TeamPowerUsedOnLevel", "power", power, "level", levelId);
	}

	public void ElementAbilityActivation(string abilityId, string element, int timesUsed)
	{
		Report("ElementAbilityActivation", "ability", abilityId, "element", element, "used", timesUsed);
	}

	public void FirstMaxCharacterLevelAfterTutorial()
	{
		Report("FirstMaxCharacterLevelAfterTutorial");
	}

	public void EnergyRefilledByGameLevel(string levelId)
	{
		Report("EnergyRefilledByGameLevel", "level", levelId);
	}
	#endregion

	#region Social
	public void FacebookLoginStart(string source)
	{
		Report("FacebookLoginStart", "source", source);
	}

	public void FacebookLoginSuccess(string source)
	{
		Report("FacebookLoginSuccess", "source", source);
	}

	public void FriendsInvitedbyUserLevel(int invitedCount)
	{
		// The level is logged as 0 when no player has been loaded yet.
		int level = ApiHandleService<PlayerService>.Instance.player != null ? ApiHandleService<PlayerService>.Instance.player.user.Level : 0;
		Report("FriendsInvitedbyUserLevel", "invited", invitedCount, "userLevel", level);
	}

	public void AskEnergyFriendsDialog()
	{
		Report("AskEnergyFriendsDialog");
	}

	public void LeaderboardDialogOpen()
	{
		Report("LeaderboardDialogOpen");
	}
	#endregion

	#region Store
	public void OpenedIAPStore()
	{
		Report("OpenedIAPStore");
	}

	public void IAPItemClicked()
	{
		Report("IAPItemClicked");
	}

	public void IAPItemValidated()
	{
		Report("IAPItemValidated");
	}

	public void HardCurrency1SinkInGacha(int amount, string gachaEventId)
	{
		Report("HardCurrency1SinkInGacha", "amount", amount, "event", gachaEventId);
	}
	#endregion
}

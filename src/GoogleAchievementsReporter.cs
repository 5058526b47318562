using GooglePlayGames;

/// <summary>
/// Reports the game's achievements to Google Play Games when the player is signed in there.
/// </summary>
public class GoogleAchievementsReporter : Singleton<GoogleAchievementsReporter>
{
	private bool initialized;

	public void Init()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;

		if (PlayGamesPlatform.Instance.IsAuthenticated())
		{
			ConsoleLog.Log("GoogleAchievementsReporter >> signed in to Play Games");
		}
		else
		{
			ConsoleLog.Log("GoogleAchievementsReporter >> not signed in to Play Games; achievements are kept in the game only");
		}
	}
}

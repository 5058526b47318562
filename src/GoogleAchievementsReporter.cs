using GooglePlayGames;

/// <summary>
/// Signs the player in to Google Play Games, where the game's achievements are shown.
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

		PlayGamesPlatform.Activate();
		PlayGamesPlatform.Instance.Authenticate(success =>
		{
			ConsoleLog.LogFormat("GoogleAchievementsReporter >> Play Games sign-in {0}", success ? "succeeded" : "failed");
		});
	}
}

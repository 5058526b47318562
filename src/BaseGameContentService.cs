/// <summary>
/// Base for content services. ClearAllGameContentData resets the stored uuid to -1 and the Facebook
/// id to empty. ClearDictionaries empties the shared game config, currency, word and CMS loading
/// state. Init raises GameContentFinishedEvent with true when it has subscribers and never reads
/// its JSON argument.
/// </summary>
public abstract class BaseGameContentService {
	public delegate void GameContentFinished(bool success);

	public event GameContentFinished GameContentFinishedEvent;

	protected BaseGameContentService() {

	}

	public virtual void ClearAllGameContentData() {
		ConsoleLog.Log("BaseGameContentService >> ClearAllGameContentData()");

		ClientSetting.Instance.InitialUUID = -1;
		ClientSetting.Instance.InitialFacebookID = string.Empty;
	}

	public virtual void ClearDictionaries() {
		BaseGameConfig.ClearConfigs();
		ApiHandleService<ExchangeCurrencyService>.Instance.Clear();
		CSharpSingleton<GameWordService>.Instance.Clear();
		CSharpSingleton<CMSinfoService>.Instance.ResetLoading();
	}

	public void Init(string jsonString) {
		if (GameContentFinishedEvent != null) {
			GameContentFinishedEvent(true);
		}
	}
}

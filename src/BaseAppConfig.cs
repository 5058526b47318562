/// <summary>
/// The client's settings, grouped by what they configure. A game's config fills them.
/// </summary>
public class BaseAppConfig
{
	public class NetworkSettingsData
	{
		public string socketIP;
		public int socketPort;
		public string servicesServer;
		public string backendPassword;
		public string gameName;
		public string assetServer;
		public string gameBackendVersion;
		public string libraryBackendVersion;
		public float timeSyncTimeout;
		/// <summary>
		/// Seconds a request may take before it counts as timed out.
		/// </summary>
		public float timeoutDuration = 30f;
	}

	public class CMSSettingsData
	{
		public string servicesServer;
		public string cmsVersion;
		public string cmsPassword;
		public string gameName;
		public string gameId;
		public string gameVersion;
		public string dataVersion;
	}

	public class AppSettingsData
	{
		public string clientVersion;
		public string assetVersion;
		/// <summary>
		/// A uuid to log in with instead of the stored one; -1 for none.
		/// </summary>
		public int customUUID = -1;
	}

	public class DialogSettingsData
	{
		public string simpleDialog;
		public string simpleModal;
		public string verticalList;
		public string gridList;
		public float minOffsetContent;
		public string dialogsBackground = "DialogsBackground";
	}

	public class SpriteData
	{
		public string badgeNamePrefix = "guild_flag_";
		public int badgesAmount = 10;
	}

	protected NetworkSettingsData networkSettings = new NetworkSettingsData();
	protected CMSSettingsData cmsSettings = new CMSSettingsData();
	protected AppSettingsData appSettings = new AppSettingsData();
	protected DialogSettingsData dialogSettings = new DialogSettingsData();
	protected SpriteData spriteSettings = new SpriteData();

	public NetworkSettingsData NetworkSettings
	{
		get { return networkSettings; }
	}

	public CMSSettingsData CMSSettings
	{
		get { return cmsSettings; }
	}

	public AppSettingsData AppSettings
	{
		get { return appSettings; }
	}

	public DialogSettingsData DialogSettings
	{
		get { return dialogSettings; }
	}

	public SpriteData SpriteSettings
	{
		get { return spriteSettings; }
	}

	public void SetCMSVersion(string cmsVersion)
	{
		cmsSettings.cmsVersion = cmsVersion;
	}

	public void SetDataVersion(string dataVersion)
	{
		cmsSettings.dataVersion = dataVersion;
	}
}

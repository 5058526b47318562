/*
 * Holds the client's backend settings as a lazily created singleton. On first access to Instance,
 * the private constructor fills development or production endpoints based on the build type, then
 * sets versions, dialog prefab names and the time-sync timeout. A downloaded JSON config can later
 * overwrite the network and content-service fields through ApplyConfigByData. Its string overload
 * parses the JSON and hands the result to the typed overload. ConfigUrl chooses which remote
 * config to fetch, and GetAssetURL builds the asset path from whatever asset server is current.
 */
using UnityEngine;
using LitJson;

/// <summary>
/// App config. DIRECT TO PRODUCTION FIRST
/// </summary>
public class AppConfig : BaseAppConfig
{
    public const string clientVersion = "1.2.0";
    public const string assetVersion = "1200";

    public const string stagingConfigUrl = "https://s3-ap-southeast-1.amazonaws.com/example-bucket/bor_configs/staging/bor.";
    public const string devConfigUrl = "https://s3-ap-southeast-1.amazonaws.com/example-bucket/bor_configs/development/bor.";
    public const string productionConfigUrl = "https://s3-ap-southeast-1.amazonaws.com/example-bucket/bor_configs/production/bor.";
    public const string publisherConfigUrl = "https://s3-ap-southeast-1.amazonaws.com/example-bucket/bor_configs/publisher/bor.";
    /// <summary>
    /// Only debug builds read this flag, because release builds always count as production. The
    /// constructor reads IsProduction, so this must be set before Instance is first used to change
    /// the initial endpoints. ConfigUrl reads it on every call.
    /// </summary>
    public static bool forceProduction = false;

    public static string facebookStaminaID = "YOUR_FACEBOOK_APP_ID";
    public static string tutorialFileName = "TutorialData";
    public static string focusCameraLayer = "FocusCamera";

    public static bool IsProduction
    {
        get
        {
            /// this is debug build means it app in development path
            /// but it's allow to be publsihed, so we have to forceProduction
            if (Debug.isDebugBuild)
            {
                if (!forceProduction)
                    return false;
                else
                    return true;
            }
            else
            {
                return true;
            }
        }
    }

    public static string ConfigUrl
    {
        get
        {
			// The prefix ends in a dot, so the client version becomes the file suffix, for example
			// "bor." plus "1.2.0" gives "bor.1.2.0".
			return IsProduction ? AppConfig.productionConfigUrl + clientVersion : AppConfig.devConfigUrl + clientVersion;
        }
    }

    /// <summary>
    /// AppConfig Contains
    /// ScenesName Data
    /// </summary>
    public class Scenes
    {
		/// <summary>
		/// Each entry pairs a number with a scene name. The numbers are not consecutive, so they
		/// cannot be taken from list position.
		/// </summary>
		public static readonly SceneNameData ScenePreGameLoader			= new SceneNameData(0, "PreGameLoader");
        public static readonly SceneNameData SceneWorldMap = new SceneNameData(3, "WorldMap");
        public static readonly SceneNameData SceneGamePlay = new SceneNameData(4, "GamePlay");
        public static readonly SceneNameData SceneGacha = new SceneNameData(5, "Gacha");
        public static readonly SceneNameData SceneLocalAsset = new SceneNameData(6, "LocalAssetBundleLoader");
		public static readonly SceneNameData AnimatedLogo				= new SceneNameData(8, "AnimatedLogo");
		public static readonly SceneNameData GameLoader					= new SceneNameData(11, "GameLoader");
    }

    public string GetAssetURL()
    {
        string lastPart = "";
        // A slash is added only when the server string lacks one, so "host" and "host/" both yield
        // "host/1200/" with the asset version the constructor sets.
        if (!networkSettings.assetServer.EndsWith(@"/"))
            lastPart = "/";
        return networkSettings.assetServer + lastPart + appSettings.assetVersion + "/";
    }

    #region "BackEnd Configuration"

	#region "Do Not Use"
	/// <summary>
	/// Called only by the constructor when IsProduction is false. It logs a warning so debug builds
	/// stand out in the console.
	/// </summary>
	[System.Obsolete]
    private void ApplyDebugEnvironment()
    {
        ConsoleLog.LogWarning("THIS IS DEBUG BUILD");
        networkSettings.socketIP = "dev.game.example";
        networkSettings.socketPort = 5000;
        networkSettings.servicesServer = "http://dev.game.example:8083/api/";
        networkSettings.backendPassword = "YOUR_BACKEND_PASSWORD";
        networkSettings.gameName = "london";
        networkSettings.assetServer = "http://assets.game.example/";

        cmsSettings.servicesServer = "http://dev.game.example:8083/api/";
        cmsSettings.cmsVersion = "3";
        cmsSettings.cmsPassword = string.Empty;
        cmsSettings.gameName = "london";
        cmsSettings.gameId = "london";
        cmsSettings.gameVersion = clientVersion;
    }

	/// <summary>
	/// Same fields as the debug variant but with production hosts and no warning. Called only by
	/// the constructor when IsProduction is true.
	/// </summary>
	[System.Obsolete]
    private void ApplyProductionEnvironment()
    {
        networkSettings.socketIP = "prod.game.example";
        networkSettings.socketPort = 5000;
        networkSettings.servicesServer = "http://api.game.example/api/";
        networkSettings.backendPassword = "YOUR_BACKEND_PASSWORD";
        networkSettings.gameName = "london";
        networkSettings.assetServer = "http://assets.game.example/";

        cmsSettings.servicesServer = "http://api.game.example/api/";
        cmsSettings.cmsVersion = "3";
        cmsSettings.cmsPassword = string.Empty;
        cmsSettings.gameName = "london";
        cmsSettings.gameId = "london";
        cmsSettings.gameVersion = clientVersion;
    }
	#endregion

    /// <summary>
    /// Returns false and leaves every setting untouched when parsing throws. Keys absent from the
    /// JSON keep the development defaults declared in AppConfigData.
    /// </summary>
    public bool ApplyConfigByData(string json)
    {
        AppConfig.AppConfigData data = null;
        try
        {
            data = JsonMapper.ToObject<AppConfig.AppConfigData>(json);

        }
        catch (System.Exception ex)
        {
            ConsoleLog.LogError(ex);
            return false;
        }

        return ApplyConfigByData(data);
    }

    /// <summary>
    /// Always returns true. Password, game name and game id stay fixed whatever the data says, and
    /// the backend versions set in the constructor are replaced by the downloaded ones. A null
    /// argument throws on the first read.
    /// </summary>
    public bool ApplyConfigByData(AppConfigData data)
    {
        networkSettings.socketIP = data.networkSocketIP;
        networkSettings.socketPort = data.networkSocketPort;
        networkSettings.servicesServer = data.networkServicesServer;
        networkSettings.backendPassword = "YOUR_BACKEND_PASSWORD";
        networkSettings.gameName = "london";
        networkSettings.assetServer = data.networkAssetServer;
        networkSettings.gameBackendVersion = data.networkGameBackendVersion;
		networkSettings.libraryBackendVersion = data.networkLibraryBackendVersion;

        cmsSettings.servicesServer = data.cmsServicesServer;
        cmsSettings.cmsVersion = data.cmsVersion;
        cmsSettings.cmsPassword = string.Empty;
        cmsSettings.gameName = "london";
        cmsSettings.gameId = "london";
        cmsSettings.gameVersion = data.cmsGameVersion;

        return true;
    }

    /// <summary>
    /// Field names must match the JSON keys for the mapper to fill them. Unmatched fields keep
    /// these development-side initial values.
    /// </summary>
    public class AppConfigData
    {
		public string networkGameBackendVersion 	= "3";
		public string networkLibraryBackendVersion 	= "3";
		public string networkSocketIP 				= "dev.game.example";
		public int networkSocketPort 				= 5000;
		public string networkServicesServer 		= "http://dev.game.example:8083/api/";
		public string networkAssetServer 			= "http://assets.game.example/";

		public string cmsServicesServer 			= "http://dev.game.example:8083/api/";
		public string cmsVersion 					= "3";
		public string cmsGameVersion 				= "1.2.0";

        /// by default direct to development, so if somebody build the game with config will direct to development fileName
        public AppConfigData()
        {
        }
    }

		
    #endregion


    #region "Singleton"
    public static string facebookSocial = "facebook";

    /// <summary>
    /// Creation is deferred to Nested, so the constructor and its environment choice run once, on
    /// the first read of this property.
    /// </summary>
    public static AppConfig Instance
    {
        get
        {
            return Nested.instance;
        }
    }

    /// <summary>
    /// Order matters: the environment methods run first, and the lines after them set fields those
    /// methods do not touch.
    /// </summary>
    private AppConfig()
    {
        if (IsProduction)
        {
            ApplyProductionEnvironment();
        }
        else
        {
            ApplyDebugEnvironment();
        }
        networkSettings.gameBackendVersion = "3";
		networkSettings.libraryBackendVersion = "3";
        appSettings.clientVersion = clientVersion;
        appSettings.assetVersion = assetVersion;
        dialogSettings.simpleDialog = "LondonSimpleDialog";
        dialogSettings.minOffsetContent = 20;
        dialogSettings.simpleModal = "LondonSimpleModal";
        dialogSettings.verticalList = "LondonVerticalList";
        dialogSettings.gridList = "LondonGridList";
        networkSettings.timeSyncTimeout = 1200f;
    }

    private class Nested
    {
        /// <summary>
        /// The explicit static constructor keeps the runtime from initialising the instance before
        /// Nested is first referenced.
        /// </summary>
        static Nested() { }
        internal static readonly AppConfig instance = new AppConfig();
    }
    #endregion
}

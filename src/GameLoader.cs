/*
 * Drives the loading scene as a chain of asynchronous steps: an optional client-version check,
 * then CMS data, game content and the user record, after which many independent requests run side
 * by side. Each step adds its fixed share to the progress bar when it succeeds. A failure opens an
 * error dialog instead of adding progress. When the bar reports full, the loader may ask for a
 * player name, then enters either the tutorial level or the world map.
 */
using UnityEngine;
using Soomla.Store;

public class GameLoader : MonoBehaviour {
	public ProgressBar progressBar;
	public ShuffleTips tips;
	public GameObject debugText;
	
	/// <summary>
	/// These shares are passed to AddProgress as each step completes. The fifteen values sum to
	/// 100, so changing one share changes the total.
	/// </summary>
	private int progressCMS = 15;
	private int progressGameContent = 10;
	private int progressPostProcess = 5;
	private int progressIAPInit = 5;
	private int progressIAPMarket = 10;
	private int progressGetUser = 10;
	private int progressFacebook = 10;
	private int progressGetUserLevelProgress = 10;
	private int progressFacebookInitial = 5;
	private int progressFacebookBackend = 4;
	private int progressSaveFacebookID = 1;
	private int progressFriendsLevel = 5;
	private int progressClanLoading = 5;
	private int progressAchievementLoading = 4;
	private int progressFinishedLessonsLoading = 1;
	
	void Start(){
		NetworkUIManager.Instance.Init();
		NetworkManager.Instance.StandbyForNewRequest();
		GoogleAchievementsReporter.Instance.Init();
		
		// Subscribed before OnGetCMSVersionFinished calls CMSService.Init, so the CMS result
		// cannot arrive unheard.
		CMSService.Instance.CMSFinishedEvent += OnCMSFinished;
		progressBar.Init(0);
		progressBar.ProgressbarFullEvent += OnProgressbarFull;

		// Production builds first ask for the CMS version, which may raise clientUpdateEvent and
		// show the update dialog. Other builds go straight to the CMS load.
		if(AppConfig.IsProduction){
			CMSService.Instance.getCMSVersionFinishedEvent += OnGetCMSVersionFinished;
			CMSService.Instance.clientUpdateEvent += DisplayUpdateClientDialog;
			CMSService.Instance.GetCMSVersion ();
		} else {
			OnGetCMSVersionFinished();
		}

		// setup sound
		SoundManager.Instance.PlaySceneBg();
	}
	
		
    void DisplayUpdateClientDialog(){
        string message = string.Empty;
        string storeLink = string.Empty;
        LondonRibbonYesDialog dialog = LondonRibbonYesDialog.Init();
        dialog.dialogSet.dialogsBackground.gameObject.SetActive(false);
        dialog.content.text = message;

        dialog.content.text = Util.GetWord("update_google", "New version is out! Please get it from Google Play Store");
        storeLink = GameConfig.Instance.GooglePlayStoreURL;
        
        dialog.title.text = Util.GetWord("update_title", "Update Required");

        dialog.dialogSize = InfinityDialogAbstractClass.DialogSize.Small;

        // The OK button opens the Google Play link taken from GameConfig; OpenStore ignores an
        // empty link.
        dialog.SetButton(dialog.yesButton,(() => {
            OpenStore(storeLink);
        }),Util.GetWord("text_button_ok", "Ok"));
        dialog.Show();
    }
	    
    void OpenStore(string storeLink){
        if(!string.IsNullOrEmpty(storeLink)){
            Application.OpenURL(storeLink);
        }
    }
    
	void OnGetCMSVersionFinished(){
		// Both handlers are removed here, so a repeated version event cannot start the CMS load
		// twice.
		CMSService.Instance.clientUpdateEvent -= DisplayUpdateClientDialog;
		CMSService.Instance.getCMSVersionFinishedEvent -= OnGetCMSVersionFinished;
		
		CMSService.Instance.Init ("londonGetAPIVersion", "londongetAllConfigs");
		AnalyticsEventReporter.Instance.LoadingStart();
				
		if(!AppConfig.IsProduction) {
			debugText.SetActive(true);
		} 
	}
	
	void OnCMSFinished(bool success, string jsonString){
		// This is a one-shot handler. On success the same JSON feeds both CMSinfoService and
		// GameContentService, whose handler is attached before Init so its event cannot be missed.
		CMSService.Instance.CMSFinishedEvent -= OnCMSFinished;
		if(success){
			progressBar.AddProgress(progressCMS, "progressCMS");
			CMSinfoService.Instance.Init(jsonString);
			GameContentService.Instance.GameContentFinishedEvent += OnGameContentFinished ;
			GameContentService.Instance.Init(jsonString);
		} else {
			OpenErrorDialog("gl_error_cms");
		}
	}
	
	void OnGameContentFinished(bool success){
		GameContentService.Instance.GameContentFinishedEvent -= OnGameContentFinished;
		// Game content covers two shares (10 + 5). The Facebook share is added right after
		// GetUserInfo starts its request, not when any Facebook work finishes.
		if(success){
			progressBar.AddProgress(progressGameContent, "progressGameContent");
			progressBar.AddProgress(progressPostProcess, "progressPostProcess");

            //Assign chat properties
			SetupChatConfigs();


			GetUserInfo();			
			progressBar.AddProgress(progressFacebook, "progressFacebook");
		} else {
			OpenErrorDialog("gl_error_parse_cms");
		}
	}	
	
	void InitIAP(){
		// The product catalogue comes from CMS data, so this needs CMSinfoService initialized.
		// ConvertAll with an identity lambda only retypes the package list as IAPVO.
		IAPProduct store = new IAPProduct(CMSinfoService.Instance.cmsInfo.iap_product, CMSinfoService.Instance.cmsInfo.packages.ConvertAll<IAPVO>(p => p));

		// The market share (10) is added now if the store is already initialized, otherwise in
		// OnSoomlaStoreInitialized. The init share (5) is added either way.
		if (!SoomlaStore.Initialized) {
			ConsoleLog.Log("Initializing IAP");
			StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
			SoomlaStore.Initialize(store);
		} else {
			progressBar.AddProgress(progressIAPMarket, "progressIAPMarket");
		}
		progressBar.AddProgress(progressIAPInit, "progressIAPInit");
	}
	
	void GetUserInfo(){
		// -1 is the fallback when neither source supplies an id. A configured customUUID of 0 or
		// more wins; otherwise a stored InitialUUID above 0 is used. For example, customUUID -1
		// and InitialUUID 0 send -1, and OnGetUserFinished then stores the uuid the server
		// returns.
		int uuid = -1;
		if(AppConfig.Instance.AppSettings.customUUID > -1){
			ConsoleLog.LogFormat("GetUserInfo >> AppConfig.Instance.AppSettings.customUUID > -1");
			uuid = AppConfig.Instance.AppSettings.customUUID;
		} else if(ClientSetting.Instance.InitialUUID > 0) {
			ConsoleLog.LogFormat("GetUserInfo >> ClientSetting.Instance.InitialUUID = {0}", ClientSetting.Instance.InitialUUID);
			uuid = ClientSetting.Instance.InitialUUID;	
		}
		UserService.Instance.GetUserFinishedEvent += OnGetUserFinished;
		UserService.Instance.GetBackendData(uuid);
	}
	
	void OnGetUserFinished(bool success){
		UserService.Instance.GetUserFinishedEvent -= OnGetUserFinished;
		// Once the user record exists, the remaining requests start without waiting for one
		// another, and each success callback adds its own share.
		if(success){
			progressBar.AddProgress(progressGetUser, "progressGetUser");

			// Store uuid that we got back from server
			if(AppConfig.Instance.AppSettings.customUUID == -1){
				ClientSetting.Instance.InitialUUID = ApiHandleService<PlayerService>.Instance.player.user.uuid;
			}
			ConsoleLog.LogFormat("Get UUID : {0}", ApiHandleService<PlayerService>.Instance.player.user.uuid);

            ApiHandleService<TutorialService>.Instance.GetFinishedLessons(
                () => {
                    progressBar.AddProgress(progressFinishedLessonsLoading, "progressFinishedLessonsLoading");
                },
                () => {
                    OpenErrorDialog("gl_error_tutorial");
                });

			GetUserLevelProgress();
			SetLeader();
			
            // query the promo pack offered for the player's mobile carrier
            ApiHandleService<PromoService>.Instance.GetCarrierSpecificPromo();

			InitIAP();
			
			// one time bond the facebook id with the game
			if(string.IsNullOrEmpty(BaseUserService.fbid)){
				if(!string.IsNullOrEmpty(ClientSetting.Instance.InitialFacebookID)){
					ApiHandleService<FacebookService>.Instance.
                        SaveFacebookIDToBackend(ClientSetting.Instance.InitialFacebookID,
                                          () => {
                                              progressBar.AddProgress(progressSaveFacebookID, "progressSaveFacebookID");
                                          },
                                          () => {
                                              OpenErrorDialog("gl_error_fb");
                                          });
				} else {
					progressBar.AddProgress(progressSaveFacebookID, "progressSaveFacebookID");
				}
			} else {
				ClientSetting.Instance.InitialFacebookID = BaseUserService.fbid;
				progressBar.AddProgress(progressSaveFacebookID, "progressSaveFacebookID");
			}

			// get back the sns data
			ApiHandleService<FacebookService>.Instance.LoadFacebookBackendData(
                () => {
                    progressBar.AddProgress(progressFacebookBackend, "progressFacebookBackend");
                },
                () => {
                    OpenErrorDialog("gl_error_fb");
                });
            
			// Both branches meet in OnFacebookInitialCallback, which leads to the Facebook initial
			// and friends-level shares.
			if(!FacebookHelper.Instance.IsInitialized()){
				FacebookHelper.Instance.Initial(OnFacebookInitialCallback);
			} else {
				OnFacebookInitialCallback(true);
			}

			// Players without a clan get the clan share immediately. Otherwise the share waits for
			// the clan info request, whose success also resets ClanChatReceiverManager.
			if(!string.IsNullOrEmpty(BaseUserService.ClanID)){
				ApiHandleService<ClanService>.Instance.GetMyClanInfo(BaseUserService.ClanID,
				      () => {
				          ClanChatReceiverManager.Reset();

				          progressBar.AddProgress(progressClanLoading, "progressClanLoading");
                    }, 
                    () => {
                        OpenErrorDialog("gl_error_clan");
                    });
			} else {
				progressBar.AddProgress(progressClanLoading, "progressClanLoading");
			}
            
			// get user claimed achievements
			ApiHandleService<AchievementService>.Instance.GetClaimedAchievements(
				() => {
					progressBar.AddProgress(progressAchievementLoading, "progressAchievementLoading");
				}, 
                () => {
                    OpenErrorDialog("gl_error_ach");
                });
		} else {
			OpenErrorDialog("gl_error_user");
		}
	}
    
    // Initiate chat properties from config
	void SetupChatConfigs() 
    {
		ChatManager.Instance.messageFormat = GameConfig.Instance.ChatMessageFormat;	
		
		// SetPublicRoom
		ChatManager.Instance.defaultChatRoom = GameConfig.Instance.ChatDefaultRoom;		
	}
	
	void SetLeader(){		
		PlayerHelperService.SetLeader(null);
	}			

	void GetUserLevelProgress(){
		// Runs the named LevelService API; only its success adds the level progress share.
		ApiHandleService<LevelService>.Instance.RunApi("LoadLevelProgress", 
									() => {
					      				progressBar.AddProgress(progressGetUserLevelProgress, "progressGetUserLevelProgress");
                                    }, 
                                    () => {
                                        OpenErrorDialog("gl_error_level");
                                    });
	}
	
	void OnFacebookInitialCallback(bool resultCallback){
		// If initialization fails, both the Facebook initial share and the friends-level share are
		// still added, so the bar can still fill and only a red message appears.
		if(resultCallback){
			if(FacebookHelper.Instance.IsLoggedIn()){
				FacebookHelper.Instance.GetUserData(5000, true, false, false, false, false, OnFacebookGetUserCallback);
			} else {
				OnFacebookGetUserCallback(true);
			}
		} else {
			InGameNotificationManager.Instance.ShowMessage("Error while initializing facebook user!", InGameNotificationManager.MessageColor.Red);
			ConsoleLog.LogError("SceneBoost >> OnFacebookInitialCallback >> resultCallback = false");
			progressBar.AddProgress(progressFacebookInitial, "progressFacebookInitial");
			progressBar.AddProgress(progressFriendsLevel, "progressFriendsLevel");
		}
	}
	
	void OnFacebookGetUserCallback(bool resultCallback){
		if(!resultCallback){
			InGameNotificationManager.Instance.ShowMessage("Error while getting facebook user!", InGameNotificationManager.MessageColor.Red);
		}

		// Added even when fetching the user failed, so loading goes on after the warning message.
		progressBar.AddProgress(progressFacebookInitial, "progressFacebookInitial");
		//Put all facebook data to game level
		System.Collections.Generic.List<FacebookHelper.FacebookUser> friendsList = FacebookHelper.Instance.GetFacebookPlayerFriendData();

		// i don't have any friends
		if(friendsList.Count == 0){
			OnGetFriendsLevelFinished(true);
			return;
		}
		
		// The friends-level share arrives through GetFriendsLevelFinishedEvent; the RunApi
		// callbacks below only log.
		ApiHandleService<LevelService>.Instance.GetFriendsLevelFinishedEvent += OnGetFriendsLevelFinished;
		
        ApiHandleService<LevelService>.Instance.RunApi("LoadFriendsLevel", () => {
            ConsoleLog.Log("Success when loading friends on levels");
        }, () => {
            ConsoleLog.Log("Error when loading friends on levels : " + ApiHandleService<LevelService>.Instance.currentErrorMessage);
        });
	}
	
	void OnDestroy(){
		// Detaches the handler if the loader is destroyed before the friends-level event fires.
		// Removing an absent handler is a no-op.
		ApiHandleService<LevelService>.Instance.GetFriendsLevelFinishedEvent -= OnGetFriendsLevelFinished;
	}

	void OnGetFriendsLevelFinished(bool success){
		// Unsubscribes at once, so a later LoadFriendsLevel run does not add the share again.
		ApiHandleService<LevelService>.Instance.GetFriendsLevelFinishedEvent -= OnGetFriendsLevelFinished;
		if(!success){
			InGameNotificationManager.Instance.ShowMessage("Error while getting friends level!", InGameNotificationManager.MessageColor.Red);
		}
		
		progressBar.AddProgress(progressFriendsLevel, "progressFriendsLevel");
	}

	void OnSoomlaStoreInitialized(){
		progressBar.AddProgress(progressIAPMarket, "progressIAPMarket");
		IAPService.Instance.isReady = true;
		// IAP failures after this point surface only as a red message, and only when IAPService
		// has an error text.
		IAPService.Instance.SetCallbackAction((success) => {
			if(!success && IAPService.Instance.CurrentErrorMessage != string.Empty){
				InGameNotificationManager.Instance.ShowMessage(IAPService.Instance.CurrentErrorMessage, InGameNotificationManager.MessageColor.Red);
			}
		});
		IAPService.Instance.Init();
	}

	void OnProgressbarFull(){
		progressBar.ProgressbarFullEvent -= OnProgressbarFull;
		// A player with no username must pick one first; the next scene loads only after the name
		// dialog is destroyed.
		if(string.IsNullOrEmpty(ApiHandleService<PlayerService>.Instance.player.user.username)){
            LondonChangeNameDialog dialog = LondonChangeNameDialog.Init();
			dialog.Show();
			dialog.dialogSet.dialogsBackground.gameObject.SetActive(false);
			dialog.SetOnDestroyAction(() => {
				AnalyticsEventReporter.Instance.SelectNameFinish();
				GoToNextScene();
			});
		} else {		
			GoToNextScene();
		}
	}

	private void GoToNextScene(){
		LondonSlotService.Instance.SetInitialTeammates();
		AchievementsEventReporter.Instance.Init();
		AnalyticsEventReporter.Instance.LoadingFinish();
		
		string gameTutorialLevel = GameConfig.Instance.PlayerTutorialLevel;
		
		// The tutorial runs only if neither the last tutorial lesson nor the tutorial level is
		// finished. Finishing either one sends the player to the world map.
		if(!ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.LastTutorialId)
		   && !ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.PlayerTutorialLevel)){
			ConsoleLog.Log("[GameLoader] Run tutorial level - "+gameTutorialLevel);
			// Set before the fade-in, so the value is already in place when StartTutorialLevel
			// switches to the gameplay scene.
			ApiHandleService<LevelService>.Instance.playLevelId = gameTutorialLevel;
			TransitionController.Instance.PlayFadeIn(StartTutorialLevel);
		} else {
			ConsoleLog.Log("[GameLoader] Run worldMap scene - ");
			TransitionController.Instance.PlayFadeOut();
			SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneWorldMap);
		}
	}
	
	void OpenErrorDialog(string errorMessage){
        LondonRibbonYesDialog modal = LondonRibbonYesDialog.Init();
        // The key doubles as fallback text, so an unmapped key such as gl_error_cms is shown as
        // is, followed by the reload hint.
        string errorMessageWord = Util.GetWord(errorMessage, errorMessage);
		ConsoleLog.LogError("Error happened on Game Loader : " + errorMessageWord);
        modal.title.text = Util.GetWord("gl_error_title", "Error");
        modal.content.text = errorMessageWord + ". " + Util.GetWord("gl_error_reload", "Please reload the game");
        // OK switches to the pre-game loader scene, then calls Back on the dialog.
        modal.SetButton(modal.yesButton, delegate() {
			SceneManager.Instance.SwitchScene(AppConfig.Scenes.ScenePreGameLoader);
            modal.Back();
        }, Util.GetWord("text_button_ok", "OK"));
        modal.Show();
    }

	void StartTutorialLevel(TransitionController sender){
		SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneGamePlay);
	}

}

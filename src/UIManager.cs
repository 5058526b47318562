/*
 * Main-screen UI controller that links buttons, the Android back key and the stamina-refill event
 * to dialog openers. Awake registers the stamina handler, caches the dialog set ds, shows the
 * build version outside production and hooks the buttons. Start initialises the lobby service,
 * subscribes the back key and may offer the rate-us dialog, and OnDestroy removes both handlers.
 * Most public methods play the "Positive" sound, build a dialog with its static Init and call
 * Show.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
	public Button gachaButton;
	public Button charactersButton;
	public UITutorialManager uiTutorialManager;

	private ModalManager modalManager;

    public TouchCameraControl mapScroller;

    public InputKeyListener keyListener;

    public Text buildVersion;

    private MainDialogsSet ds;

    void Awake()
    {
        // Removal is requested before this manager's handler is added, so the order matters:
        // reversing them could drop the new subscription.
        UserService.Instance.RemoveRefillStaminaListener();
        UserService.Instance.RefillStaminaEvent += ShowStaminaRefillToPlay;

        // modalManager is a private, unserialized field, so on Awake it is normally still null and
        // takes the shared instance.
        if (modalManager == null)
        {
            modalManager = ModalManager.Instance;
        }

        // Cached once here and passed to most dialog Init calls below, so those methods rely on
        // Awake having run first.
        ds = Utilities.GetDS();

		// In production builds buildVersion is not touched and keeps its scene state.
		if (!AppConfig.IsProduction)
		{
            buildVersion.gameObject.SetActive(true);
            buildVersion.text = AppConfig.Instance.AppSettings.clientVersion;
		}

        SetButtons();
        Singleton<PromotionUIManager>.Instance.Init();
    }

    void Start()
    {
        ApiHandleService<LobbyService>.Instance.Init();

        // Paired with the removal in OnDestroy, as is the stamina handler from Awake.
        keyListener.OnBackAndroidButtonEvent += ShowExitDialog;

        // Both conditions must hold: a current level of 10 with a threshold of 10 passes the
        // first, and PlayerService must still say the dialog should appear.
        if (ApiHandleService<LevelService>.Instance.CurrentLevel >= GameConfig.Instance.DisplayRateUsDialogAtMapLevel && ApiHandleService<PlayerService>.Instance.ShouldShowRateUsDialog())
        {
            ShowRateUsDialog();
        }
    }

    void OnDestroy()
    {
        keyListener.OnBackAndroidButtonEvent -= ShowExitDialog;
        UserService.Instance.RefillStaminaEvent -= ShowStaminaRefillToPlay;
    }

	/// <summary>
	/// Kept so that a back press while the dialog exists calls Back on it instead of stacking a
	/// second one.
	/// </summary>
	private LondonRibbonDialog exitDialog;
	private void ShowExitDialog()
	{
		// The back key does nothing until the last tutorial lesson is finished.
		if (!ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.LastTutorialId))
		{
            return;
		}

        if (exitDialog != null)
        {
            exitDialog.Back();
        }
        else
        {
            exitDialog = LondonRibbonDialog.Init(String.Empty);
            exitDialog.disableHeader = true;
            exitDialog.contentMode = LondonRibbonDialog.ContentMode.Text;
            exitDialog.content.text = Util.GetWord("exit_game", "Are you sure you want to quit?");
            // Yes quits the application. Application.Quit does nothing when run in the editor.
            exitDialog.SetButton(exitDialog.yesButton, () =>
            {
                Application.Quit();
            }, Util.GetWord("text_button_yes", "Yes"));
            exitDialog.SetButton(exitDialog.noButton, () =>
            {
                exitDialog.DestroyDialog();
            }, Util.GetWord("text_button_no", "No"));
            exitDialog.Show();
        }
	}

	private void CheckCharButton()
	{
		if (!Singleton<FacebookHelper>.Instance.IsLoggedIn())
		{
            GameObject chatButton = GameObject.Find("ChatButton");
		}
	}

	/// <summary>
	/// Each button calls the public opener through a lambda, so the same methods can also be called
	/// directly.
	/// </summary>
	private void SetButtons()
	{
		charactersButton.onClick.AddListener(() =>
		{
			ShowHeroes();
		});

		gachaButton.onClick.AddListener(() =>
		{
			ShowGachaEvents();
		});
	}

	public void OpenProfile(int uuid)
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
		LondonProfileDialog profileDialog = LondonProfileDialog.Init(ds, uuid);
		profileDialog.Show();
	}

	/// <summary>
	/// Unity events can only target instance methods, so these wrap the static IAP openers.
	/// </summary>
	public void OnButtonShowIAPDialogGems(string offerId = null)
	{
		ShowIAPDialogGems(offerId);
	}

	public void OnButtonShowIAPDialogCoins()
	{
		ShowIAPDialogCoins();
	}

	/// <summary>
	/// Same effect as ShowIAPDialogGems(), since both reach ShowIAPDialog with a null offerId.
	/// </summary>
	public static void ShowIAPDialogGemsNoOffer()
	{
		ShowIAPDialog(IAPDialogMode.PurchaseOnly);
	}

	public static void ShowIAPDialogGems(string offerId = null)
	{
		ShowIAPDialog(IAPDialogMode.PurchaseOnly, offerId);
	}

	public static void ShowIAPDialogCoins()
	{
		ShowIAPDialog(IAPDialogMode.ExchangeOnly);
	}

	public static void ShowIAPDialog(IAPDialogMode mode, string offerId = null)
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);

		// Each IAP dialog gets a new canvas from DialogManager.
		LondonIAPDialog iapDialog = LondonIAPDialog.InitByDialogMode(Singleton<DialogManager>.Instance.CreateCanvas(true), mode);
		// A null or empty offerId falls back to BaseOfferService's current offer, so an explicit
		// id takes priority.
		iapDialog.offerId = String.IsNullOrEmpty(offerId) ? Singleton<BaseOfferService>.Instance.GetCurrentIAPOfferId() : offerId;
		iapDialog.Show();
	}

	public void ShowHeroes()
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);

        var heroesInventoryDialog = LondonCharacterInventoryDialog.Init(ds);
        // Three tutorial components are added to the inventory dialog before Show, and each points
        // back at it through lessonObject. UpgradeCharacterMainTutorial also gets tutorialIndex 1.
        heroesInventoryDialog.gameObject.AddComponent<SelectCharacterTutorial>().lessonObject = heroesInventoryDialog;
        heroesInventoryDialog.gameObject.AddComponent<SetTeammateSelectCharacter>().lessonObject = heroesInventoryDialog;
        var upgradeCharacterMainTutorial = heroesInventoryDialog.gameObject.AddComponent<UpgradeCharacterMainTutorial>();
        upgradeCharacterMainTutorial.lessonObject = heroesInventoryDialog;
        upgradeCharacterMainTutorial.tutorialIndex = 1;
        heroesInventoryDialog.Show();
	}

	public void ShowSpecialEvents()
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
        LondonSpecialEventsDialog secretQuestDialog = LondonSpecialEventsDialog.Init(ds);
		secretQuestDialog.Show();
	}

	private bool IsUserInClan()
	{
		return !string.IsNullOrEmpty(BaseUserService.ClanID);
	}

	public void ShowSelectLevelModeDialog(int? lobbyCount = null)
	{
        // Unlike most openers, this one plays no sound and fetches a fresh dialog set rather than
        // using ds.
        var dialog = LondonChooseGameTypeDialog.Init(Utilities.GetDS());
        // lobbyCount is forwarded only when supplied, and a null argument skips SetLobbyCount
        // entirely.
        if (lobbyCount != null)
        {
            dialog.SetLobbyCount(lobbyCount);
        }
        dialog.Show();
	}

    public void ShowPlayGameDialog()
    {
        Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
        var helperListDialog = LondonHelperListDialog.Init(ds);
        helperListDialog.Show();
    }

	public void ShowLeaderBoard()
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
		LondonLeaderboardTabDialog leaderboardDialog = LondonLeaderboardTabDialog.Init(Utilities.GetDS());
		leaderboardDialog.Show();
	}

	public void OpenMessageDialog()
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
		LondonInboxDialog inboxDialog = LondonInboxDialog.Init(ds, String.Empty);
		inboxDialog.Show();
	}

    /// <summary>
    /// These three methods record in RefillStaminaService where the refill was requested from
    /// (normal level, special event or idle map), then open the dialog. ShowStaminaRefillToPlay is
    /// also the RefillStaminaEvent handler.
    /// </summary>
    [Obsolete("This function is obsolete. Use ApiHandleService.RefillStaminaService.")]
    public void ShowStaminaRefillToPlay()
    {
        ApiHandleService<RefillStaminaService>.Instance.refillStaminaState = RefillStaminaService.RefillStaminaState.PlayNormalLevel;
        ShowStaminaRefillDialog();
    }

    [Obsolete("This function is obsolete. Use ApiHandleService.RefillStaminaService.")]
    public void ShowStaminaRefillToPlaySpecialEvents()
    {
        ApiHandleService<RefillStaminaService>.Instance.refillStaminaState = RefillStaminaService.RefillStaminaState.PlaySpecialEvent;
        ShowStaminaRefillDialog();
    }

    [Obsolete("This function is obsolete. Use ApiHandleService.RefillStaminaService.")]
    public void ShowStaminaRefillOnWorldMap()
    {
        ApiHandleService<RefillStaminaService>.Instance.refillStaminaState = RefillStaminaService.RefillStaminaState.Idle;
        ShowStaminaRefillDialog();
    }

    public void ShowStaminaRefillDialog()
    {
        Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);

        // With full stamina, the informational dialog replaces the refill dialog, and any
        // refillStaminaState set by a caller stays as it was.
        if (ApiHandleService<PlayerService>.Instance.player.user.IsStaminaFull)
        {
            ShowStaminaFullDialog();
            return;
        }

        var dialog = LondonStaminaDialog.Init(ds);
        dialog.Show();
    }

    public void ShowStaminaFullDialog()
    {
        LondonRibbonYesDialog dialog = LondonRibbonYesDialog.Init(String.Empty);
        dialog.title.text = Util.GetWord("full_energy", "Full Energy");
        dialog.contentMode = LondonRibbonDialog.ContentMode.ImageAndText;
        dialog.content.text = Util.GetWord("energy_already_full", "Your energy is already full!");
        // Ok closes the dialog through Back.
        dialog.SetButton(dialog.yesButton, () =>
        {
            dialog.Back();
        }, Util.GetWord("text_button_ok", "Ok"));
        dialog.Show();
    }

	/*
	 * Friends
	 */
	public void OpenFriends()
	{
        Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
        LondonFacebookFriendsTabDialog friendsTabDialog = LondonFacebookFriendsTabDialog.Init();
        friendsTabDialog.Show();
        // The tab is selected after Show, using the integer value of FbMode.Friends.
        friendsTabDialog.SetInitialTab((int)FbMode.Friends);
	}
	
	public void OpenEquipmentInventory()
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
		LondonEquipmentInventoryDialog eInventoryDialog = LondonEquipmentInventoryDialog.Init(ds);
		eInventoryDialog.Show();
	}

	public void OpenGachaScene()
	{

        // The transition starts before the scene switch. The gacha route fades out without clouds,
        // while the world map route fills the screen.
        Singleton<TransitionController>.Instance.PlayFadeOutNoClouds(true);

        SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneGacha,false);
	}

	public void OpenWorldMapScene()
	{
        Singleton<TransitionController>.Instance.FillScreen();
        SceneManager.Instance.SwitchScene(AppConfig.Scenes.SceneWorldMap,false);
	}

	public void ShowGachaEvents()
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
		var dialog = LondonGachaEventsDialog.Init(ds);
        // Attaches the gacha tutorial to the dialog before it is shown, with the dialog as its
        // lessonObject.
        dialog.gameObject.AddComponent<PlayGachaTutorial>().lessonObject = dialog;
		dialog.Show();
	}

	public void OpenAchievement()
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
		AchievementsDialog achievementsDialog = AchievementsDialog.Init(ds);
		achievementsDialog.Show();
	}

	public void ShowSettings()
	{
		Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
		LondonDialogSettings settingDialog = LondonDialogSettings.Init(ds);
		settingDialog.Show();
	}

    public void ShowDailyReward()
    {
        Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
        LondonDailyRewardDialog dailyRewardDialog = LondonDailyRewardDialog.Init(ds);
        dailyRewardDialog.Show();
    }

    public void ShowPromotionPack()
    {
        Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
        PromotionPackDialog promotionPackDialog = PromotionPackDialog.Init(ds);
        promotionPackDialog.Show();
    }

    public void ShowTopupMilestone()
    {
        Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
        TopupMilestoneDialog promotionPackDialog = TopupMilestoneDialog.Init(ds);
        promotionPackDialog.Show();
    }

    public void ShowRateUsDialog()
    {
        Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);
        LondonRateUsDialog rateUsDialog = LondonRateUsDialog.Init(ds, String.Empty);
        rateUsDialog.Show();
    }

    public void OpenCoop()
	{
		// Both coop entry points pass null to LobbyManager's dummy-lobby calls.
		LobbyManager.Instance.CreateDummyLobby(null);
	}
	
	public void JoinCoop()
	{
		LobbyManager.Instance.JoinDummyLobby(null);
	}
}

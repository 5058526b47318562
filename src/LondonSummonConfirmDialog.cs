/*
 * Shows a confirmation dialog before a single or multiple summon, taking its title, message and
 * price from a GachaEventVO and the chosen GachaButtonType. Init builds the dialog, stores the
 * event and attaches a ConfirmSummonTutorial that points back at it. Showing fills the content and
 * then raises the data-loaded event. The confirm button runs StartGachaEvent, which checks
 * inventory space and the balance for the event's currency before calling the gacha service.
 * Success opens the gacha scene and a service failure closes the dialog; the tutorial reaches the
 * confirm button through GetTutorialButton, which is only set once FillDialog has run.
 */
using UnityEngine;

public class LondonSummonConfirmDialog : LondonRibbonDialog, ITutorialUIComponent
{
	public delegate void GachaHandler();
	public delegate void TutorialHandler();

	public event LondonSummonConfirmDialog.TutorialHandler ShowTutorialEvent;

	public enum GachaButtonType
	{
		Single,
		Multiple
	}
	
	/// <summary>
	/// Created lazily by FillDialog on the first showing and reused on later showings.
	/// </summary>
	private ImageDialogButton confirmSummonButton;
	public GachaEventVO gachaEvent {get;private set;}
	/// <summary>
	/// Reads through gachaEvent, so it throws a NullReferenceException if SetGachaEvent has not
	/// been called yet.
	/// </summary>
	public string gachaEventID{get{ return gachaEvent.event_id;}}
	/// <summary>
	/// FillDialog assigns this only while it is still null, pointing it at confirmSummonButton's
	/// GameObject; GetTutorialButton hands it to the tutorial.
	/// </summary>
	public GameObject confirmButton;
	
	public LondonSummonConfirmDialog.GachaButtonType gachaButtonType;
	
	public static LondonSummonConfirmDialog Init(MainDialogsSet ds, GachaEventVO gachaEvent, LondonSummonConfirmDialog.GachaButtonType gachaButtonType)
	{
		// Uses the shared LondonRibbonDialog layout prefab; the event is stored right away so that
		// FillDialog can read it when the dialog shows.
		LondonSummonConfirmDialog instance = InfinityDialogAbstractClass.Init<LondonSummonConfirmDialog> (LondonRibbonDialog.layoutPrefabName, ds, string.Empty);
        instance.SetGachaEvent(gachaEvent);

        // The tutorial component gets this dialog as its lessonObject so it can call
        // GetTutorialButton and subscribe to the ready event.
        instance.gameObject.AddComponent<ConfirmSummonTutorial>().lessonObject = instance;
        instance.gachaButtonType = gachaButtonType;
        return instance;
	}
	
	protected event System.EventHandler OnReadyForTutorial;
	/// <summary>
	/// Subscribers are forwarded to dialogEvents.DialogReadyEvent, so tutorial listeners are
	/// notified whenever the dialog raises its ready event.
	/// </summary>
	event System.EventHandler ITutorialUIComponent.OnReadyForTutorial
	{
		add
		{
			dialogEvents.DialogReadyEvent += value;
		}
		
		remove
		{
			dialogEvents.DialogReadyEvent -= value;
		}
	}
	
	/// <summary>
	/// Returns the confirm button only when the hard-currency balance covers the single price,
	/// otherwise null; for example, a price of 300 with a balance of 250 gives null. The result
	/// does not depend on tutorialKey, currency_type or gachaButtonType.
	/// </summary>
	public GameObject GetTutorialButton(string tutorialKey = null)
	{
		int price = gachaEvent.currency_price;
		if (Singleton<BalanceService>.Instance.GetHardCurrency() >= price)
		{
			return confirmButton.gameObject;
		}
		return null;
	}
	
	public override void InitializeDialog()
	{
		contentMode = LondonRibbonDialog.ContentMode.Text;
		disableYButton = true;
		base.InitializeDialog();
	}
	
	protected override void Showing()
	{
		base.Showing();
		
		// FillDialog runs before RaiseDataLoadedEvent, so listeners of that event find the text
		// filled and confirmButton set.
		FillDialog();
        dialogEvents.RaiseDataLoadedEvent();
	}
	
	public void SetGachaEvent(GachaEventVO gachaEvent)
	{
        this.gachaEvent = gachaEvent;
	}
	
	/// <summary>
	/// Picks the texts from gachaButtonType and gacha_type. For a gacha_type other than "character"
	/// or "equipment", the title and message stay empty; in Single mode the price stays empty too,
	/// while Multiple mode always sets it from currency_price_multi.
	/// </summary>
	private void FillDialog()
	{
		string dialogMessage = string.Empty;
		string dialogTitle = string.Empty;
		string price = string.Empty;
		
		if (confirmSummonButton == null)
		{
			confirmSummonButton = ImageDialogButton.CreateObject("DarkButtonWithImage", buttonsContainer);
			// The currency icon is set only here, when the button is first built.
			Sprite image = SpriteManager.Instance.GetItemSprite(gachaEvent.currency_type);
			confirmSummonButton.image.sprite = image;
		}
		
		if (gachaButtonType == GachaButtonType.Single)
		{
			if (gachaEvent.gacha_type == "character")
			{
				dialogTitle = Util.GetWord("confirm_single_summon_character_title", "Summon 1 hero?");
				dialogMessage = Util.GetWord("summon_character_single", "Would you like to summon 1 hero?") + "\n\n" + Util.GetWord("guaranteed_3_stars", "Guaranteed 3 stars or above");
				price = gachaEvent.currency_price.ToString();
			}
			else if (gachaEvent.gacha_type == "equipment")
			{
				dialogTitle = Util.GetWord("confirm_single_summon_equipment_title", "Summon 1 item?");
				dialogMessage = Util.GetWord("summon_equipment_single", "Would you like to summon 1 item?") + "\n\n" + Util.GetWord("guaranteed_3_stars", "Guaranteed 3 stars or above");
				price = gachaEvent.currency_price.ToString();
			}
		}
		else
		{
			if (gachaEvent.gacha_type == "character")
			{
				dialogTitle = Util.GetWord("confirm_multiple_summon_character_title", "Summon 10 heroes?");
				dialogMessage = Util.GetWord("summon_character_multiple", "Would you like to summon 10 heroes?") + "\n\n" + Util.GetWord("guaranteed_3_stars", "Guaranteed 3 stars or above");
			}
			else if (gachaEvent.gacha_type == "equipment")
			{
				dialogTitle = Util.GetWord("confirm_multiple_summon_equipment_title", "Summon 10 items?");
				dialogMessage = Util.GetWord("summon_equipment_multiple", "Would you like to summon 10 items?") + "\n\n" + Util.GetWord("guaranteed_3_stars", "Guaranteed 3 stars or above");
			}
			price = gachaEvent.currency_price_multi.ToString();
		}
		// Listeners are cleared before one is added, so repeated showings keep a single handler
		// and one click starts only one gacha request.
		confirmSummonButton.button.onClick.RemoveAllListeners();
		confirmSummonButton.button.onClick.AddListener(StartGachaEvent);
		
		title.text = dialogTitle;
		content.text = dialogMessage;
		confirmSummonButton.SetTitle(price);
		// Cancel is wired to Back, which closes this dialog.
		SetButton(noButton, Back, Util.GetWord("text_button_cancel", "Cancel"));
		
		if (confirmButton == null)
		{
			confirmButton = confirmSummonButton.gameObject;
		}
	}
	
	/// <summary>
	/// Inventory space is checked first, only for the inventory matching gacha_type, and the
	/// balance is checked after that. A currency_type other than the three named ones passes with
	/// no balance check. For example, a single price of 300 in hard_currency against a balance of
	/// 299 opens the gem dialog.
	/// </summary>
	private void StartGachaEvent()
	{
		if (CSharpSingleton<InventoryService>.Instance.IsCharacterInventoryFull() && gachaEvent.gacha_type == "character")
		{
			SimpleMessageDialog.ShowNotEnoughCharacterInventoryDialog(dialogSet);
			return;
		}
		
		if (CSharpSingleton<InventoryService>.Instance.IsEquipmentInventoryFull() && gachaEvent.gacha_type == "equipment")
		{
			SimpleMessageDialog.ShowNotEnoughEquipmentInventoryDialog(dialogSet);
			return;
		}
		
		string currencyType = gachaEvent.currency_type;
		if (gachaButtonType == LondonSummonConfirmDialog.GachaButtonType.Single)
		{
			int cost = gachaEvent.currency_price;
			
			if (currencyType.Equals("hard_currency") && Singleton<BalanceService>.Instance.GetHardCurrency() < cost)
			{
				ShowNotEnoughGemDialog();
				return;
			}
			
			if (currencyType.Equals("soft_currency2") && Singleton<BalanceService>.Instance.GetSoftCurrency2() < cost)
			{
				ShowNotEnoughFameDialog();
				return;
			}
			
			if (currencyType.Equals("soft_currency1") && Singleton<BalanceService>.Instance.GetSoftCurrency1() < cost)
			{
				ShowNotEnoughCoinDialog();
				return;
			}
			
			StartSingleGachaEvent();
		}
		else
		{
			int cost = gachaEvent.currency_price_multi;
			
			if (currencyType.Equals("hard_currency") && Singleton<BalanceService>.Instance.GetHardCurrency() < cost)
			{
				ShowNotEnoughGemDialog();
				return;
			}
			
			if (currencyType.Equals("soft_currency2") && Singleton<BalanceService>.Instance.GetSoftCurrency2() < cost)
			{
				ShowNotEnoughFameDialog();
				return;
			}
			
			if (currencyType.Equals("soft_currency1") && Singleton<BalanceService>.Instance.GetSoftCurrency1() < cost)
			{
				ShowNotEnoughCoinDialog();
				return;
			}
			
			StartMultipleGachaEvent();
		}
	}
	
	/// <summary>
	/// Once PlayGachaTutorial is finished, success only removes the loader and opens the scene.
	/// Otherwise the success path also closes the dialog, finishes that lesson and unblocks the
	/// screen. Both failure paths remove the loader and close the dialog.
	/// </summary>
	private void StartSingleGachaEvent()
	{
		LondonLoaderModal loaderDialog = ShowLoader();
		if (ApiHandleService<TutorialService>.Instance.IsLessonFinished(PlayGachaTutorial.TutorialKey))
		{
			ApiHandleService<GachaService>.Instance.SingleGacha(gachaEventID, delegate()
			                                                    {
				Singleton<AnalyticsEventReporter>.Instance.HardCurrency1SinkInGacha(gachaEvent.currency_price, gachaEventID);
				loaderDialog.DestroyDialog();
				OpenGachaScene();
			}
			, delegate()
			                                                    {
				loaderDialog.DestroyDialog();
				Back();
			});
		}
		else
		{
			ApiHandleService<GachaService>.Instance.SingleGacha(gachaEventID, delegate()
			                                                    {
				Back();
				Singleton<AnalyticsEventReporter>.Instance.HardCurrency1SinkInGacha(gachaEvent.currency_price, gachaEventID);
				ApiHandleService<TutorialService>.Instance.FinishLesson(PlayGachaTutorial.TutorialKey);
				ApiHandleService<TutorialService>.Instance.UnBlockScreen();
				loaderDialog.DestroyDialog();
				OpenGachaScene();
			}
			, delegate()
			                                                    {
				loaderDialog.DestroyDialog();
				Back();
			});
		}
	}
	
	private void StartMultipleGachaEvent()
	{
		LondonLoaderModal loaderDialog = ShowLoader();
		ApiHandleService<GachaService>.Instance.MultipleGacha(gachaEventID, delegate()
		                                                      {
			Singleton<AnalyticsEventReporter>.Instance.HardCurrency1SinkInGacha(gachaEvent.currency_price_multi, gachaEventID);
			loaderDialog.DestroyDialog();
			OpenGachaScene();
		}
		, delegate()
		                                                      {
			loaderDialog.DestroyDialog();
			Back();
		});
	}
	
	private void OpenGachaScene()
	{
		// ReturnState is set before the UIManager is asked to switch scenes.
		SceneWorldMap.ReturnState = SceneWorldMap.ReturnWorldMapState.OpeningGachaDialog;
		// The UIManager is found by tag on every call; if nothing carries the tag,
		// FindGameObjectWithTag returns null and GetComponent throws.
		GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager> ().OpenGachaScene ();
	}
	
	private void ShowNotEnoughCoinDialog()
	{
		// The message dialog opens only after this dialog's Hide has completed.
		Hide(delegate()
		     {
			SimpleMessageDialog.ShowNotEnoughCoinDialog(dialogSet);
		});
	}
	
	private void ShowNotEnoughGemDialog()
	{
		Hide(delegate()
		     {
			SimpleMessageDialog.ShowNotEnoughGemDialog(dialogSet);
		});
	}
	
	private void ShowNotEnoughFameDialog()
	{
		Hide(delegate()
		     {
			SimpleMessageDialog.ShowNotEnougnFameDialog(dialogSet);
		});
	}
	
	/// <summary>
	/// The loader is returned so that the service callbacks can destroy it whichever way the
	/// request ends.
	/// </summary>
	private LondonLoaderModal ShowLoader()
	{
		LondonLoaderModal loader = LondonLoaderModal.Init();
		loader.Show();
		return loader;
	}
}

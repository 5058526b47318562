using UnityEngine;
using System.Linq;

public class LondonIAPDialog : InfinityVerticalList
{
	public IAPDialogMode dialogMode;
	public IAPDialogScene dialogScene;
	public GameObject facebookLoginContainer;
    public GameObject topupList;
    public ToggleButtonWithoutCheck iapTabButton;
    public ToggleButtonWithoutCheck topupTabButton;
    public GameObject iapTabContent;
    public GameObject topupTabContent;
    public LondonIAPDialogController controller;
    public string offerId;

	#region Init

	public static LondonIAPDialog Init(MainDialogsSet ds)
	{
		var dialog = Init<LondonIAPDialog>(prefab: AppConfig.Instance.DialogSettings.simpleDialog, ds: ds, content: AppConfig.Instance.DialogSettings.verticalList);
        dialog.controller.SetDialog(dialog);
        return dialog;
	}

	public static LondonIAPDialog InitByDialogMode(MainDialogsSet ds, IAPDialogMode dialogMode)
	{
		switch (dialogMode)
		{
		case IAPDialogMode.PurchaseOnly:
			return InitForPurchaseOnly(ds);
		case IAPDialogMode.ExchangeOnly:
			return InitForExchangeOnly(ds);
		default:
			return Init(ds);
		}
	}

	public static LondonIAPDialog InitForPurchaseOnly(MainDialogsSet ds)
	{
		var dialog = Init<LondonIAPDialog>(prefab: "LondonSimpleDarkDialog", ds: ds, content: "DarkIAPPurchaseOnlyDialog");
		dialog.dialogMode = IAPDialogMode.PurchaseOnly;
        dialog.controller.SetDialog(dialog);
        return dialog;
	}

	public static LondonIAPDialog InitForExchangeOnly(MainDialogsSet ds)
	{
		var dialog = Init<LondonIAPDialog>(prefab: "LondonSimpleDarkDialog", ds: ds, content: "DarkIAPExchangeOnlyDialog");
		dialog.dialogMode = IAPDialogMode.ExchangeOnly;
        dialog.controller.SetDialog(dialog);
        return dialog;
	}
	#endregion

	public override void InitializeDialog()
	{
		base.InitializeDialog();
		IAPService.Instance.SetCallbackAction(OnPurchaseFinish);
		title.text = Util.GetWord("shop_title", "Shop");
		SetOnShowingAction(CreateList);
        AnalyticsEventReporter.Instance.OpenedIAPStore();
	}

    public void ActiveIAPTab()
    {
        iapTabButton.SetState(true);
        topupTabButton.SetState(false);
        iapTabContent.SetActive(true);
        topupTabContent.SetActive(false);

    }

    public void ActiveOfferTab()
    {
        iapTabButton.SetState(false);
        topupTabButton.SetState(true);
        iapTabContent.SetActive(false);
        topupTabContent.SetActive(true);
    }

    private void CreateList()
	{
		EraseList(list.transform);
		switch (dialogMode)
		{
		case IAPDialogMode.PurchaseOnly:
			CreateIAPList();
			break;
		case IAPDialogMode.ExchangeOnly:
			CreateExchangeList();
			break;
		case IAPDialogMode.Normal:
			CreateIAPList();
			CreateExchangeList();
			break;
		}
	}

	private void CreateIAPList()
	{
		if (IAPService.Instance.isReady)
		{
			var list = IAPService.Instance.GetIAPCurrencyPackList(IAPOfferType.Normal, offerId);

			if (dialogScene == IAPDialogScene.Worldmap)
			{
				if (!FB.IsLoggedIn)
				{
					var item = FacebookLoginItem.CreateItem(facebookLoginContainer);
					item.description.text = Util.GetWord("facebook_login_description", "Log in to Facebook to save your game progress");
					item.facebookButtonText.text = Util.GetWord("facebook_login", "Connect");
				}
				else
				{
					var item = FacebookLoggedinItem.CreateItem(facebookLoginContainer);
					item.description.text = Util.GetWord("facebook_loggedin_description" , "Your game progress is saved to Facebook. You can log in to Facebook to restore your saved progress");
				}

                if (tabButtonsContainer != null)
                {
                    tabButtonsContainer.SetActive(false);
                }

                bool canShowTopper = false;
                var countryIso = CellularOperator.GetCountryISO();
#if UNITY_EDITOR
                countryIso = "th";
#endif
                if (!string.IsNullOrEmpty(countryIso) && ApiHandleService<PlayerService>.Instance.player.user.Level >= GameConfig.Instance.TopUpMinLevel)
                {
                    countryIso = countryIso.ToLower();
                    if (GameConfig.Instance.TopUpCountries.Contains(countryIso))
                    {
                        canShowTopper = true;
                    }
                }

                if (canShowTopper == true)
                {
                    if (tabButtonsContainer != null)
                    {
                        tabButtonsContainer.SetActive(true);
                    }
                    if (topupList != null)
                    {
                        TopUpItem.CreateItem(topupList);
                    }
                }
                ActiveIAPTab();
            }

			foreach (var iap in list)
			{
				var item = IAPItem.CreateItem(this.list);
				item.SetupItem(iap);
				item.BuyProductEvent += (productID) =>
				{
					AnalyticsEventReporter.Instance.IAPItemClicked();
					OpenLoadingDialog("LondonLoader");
				};
			}
		}
		else
		{
			ConsoleLog.LogError("In-App Purchase is not ready!");
		}
	}

	private void CreateExchangeList()
	{
		if (dialogScene == IAPDialogScene.Worldmap)
		{
			if (!FB.IsLoggedIn)
			{
				var item = FacebookLoginItem.CreateItem(facebookLoginContainer);
				item.description.text = Util.GetWord("facebook_login_description", "Log in to Facebook to save your game progress");
				item.facebookButtonText.text = Util.GetWord("facebook_login", "Connect");
			}
			else
			{
				var item = FacebookLoggedinItem.CreateItem(facebookLoginContainer);
				item.description.text = Util.GetWord("facebook_loggedin_description" , "Your game progress is saved to Facebook. You can log in to Facebook to restore your saved progress");
			}
		}

		foreach (var product in ApiHandleService<ExchangeCurrencyService>.Instance.CurrencyExchangeProducts)
		{
			var item = CurrencyExchangeItem.CreateItem(list);
			item.SetupInfo(product);
			item.ExchangeClickEvent += () => OpenLoadingDialog("LondonLoader");
			item.ExchangeEndEvent += () => CloseLoadingDialog();
		}
	}

	private void OnPurchaseFinish(bool success)
	{
		if (success)
		{
			AnalyticsEventReporter.Instance.IAPItemValidated();
		}
		else if (IAPService.Instance.CurrentErrorMessage != string.Empty)
		{
			InGameNotificationManager.Instance.ShowMessage(IAPService.Instance.CurrentErrorMessage, InGameNotificationManager.MessageColor.Red);
		}
        ApiHandleService<TopupMilestoneService>.Instance.GetMileStone(null, null);
        CloseLoadingDialog();
		DestroyDialog();
	}
}

/*
 * Static helpers that build and show common modal dialogs: plain messages, OK/Cancel
 * confirmations, reward notices, out-of-currency prompts, inventory expansion offers and an update
 * notice. Each builder configures a LondonRibbonDialog or a confirm dialog, wires its buttons and
 * calls Show; most buttons close their dialog before running any follow-up action. Inventory
 * expansion goes from a not-enough-space check to a priced confirm dialog and a hard-currency
 * check. It then sends an InventoryRequestManager request while the shared static spinner stays up
 * until the completion event.
 */
using UnityEngine;

public class SimpleMessageDialog
{
	/// <summary>
	/// At most one spinner is tracked: ShowSpinner reuses it and HideSpinner destroys it and clears
	/// the field.
	/// </summary>
	private static LondonLoaderModal spinner;

	static InventoryRequestManager.RequestCompletedHandler OnCharacterExpansionCompleted;
	static InventoryRequestManager.RequestCompletedHandler OnEquipmentExpansionCompleted;

    public SimpleMessageDialog()
    {
    }

	/// <summary>
	/// The background does not respond to taps and only the OK button is shown. OK closes the
	/// dialog before running the optional callback, so the callback runs with the dialog already
	/// closing.
	/// </summary>
	public static LondonRibbonDialog ShowDialog(string title, string description, UnityEngine.Events.UnityAction callback = null)
    {
        LondonRibbonDialog modal = LondonRibbonDialog.Init(string.Empty);
        modal.dialogSet.dialogsBackground.interactable = false;
		modal.disableCButton = true;
		modal.disableNButton = true;
		modal.dialogSize = InfinityDialogAbstractClass.DialogSize.MiddleSmall;
        modal.contentImage.gameObject.SetActive(false);
        modal.content.text = description;
        modal.title.text = title;

        // A null or empty title hides the header instead of showing a blank one.
        if (string.IsNullOrEmpty(title))
        {
            modal.disableHeader = true;
        }

        modal.yesButtonText.text = Util.GetWord("text_button_ok", "OK");

        modal.yesButton.onClick.AddListener(() =>
        {
            modal.Back();
            if (callback != null)
            {
                callback();
            }
        });
			
        modal.Show();
        return modal;
    }

	/// <summary>
	/// Unlike ShowDialog, the header is disabled whatever title is passed.
	/// </summary>
	public static LondonRibbonDialog ShowOkCancelDialog(string title, string description, UnityEngine.Events.UnityAction callback)
	{
		LondonRibbonDialog modal = LondonRibbonDialog.Init(string.Empty);
		modal.dialogSet.dialogsBackground.interactable = false;
		modal.disableCButton = true;
		modal.dialogSize = InfinityDialogAbstractClass.DialogSize.MiddleSmall;
		modal.contentImage.gameObject.SetActive(false);
		modal.content.text = description;
		modal.title.text = title;
		modal.disableHeader = true;

		modal.yesButtonText.text = Util.GetWord("text_button_ok", "OK");
		modal.noButtonText.text = Util.GetWord("text_button_cancel", "Cancel");

		modal.yesButton.onClick.AddListener(() =>
			{
				modal.Back();
				if (callback != null)
				{
					callback();
				}
			});

		// Cancel only closes the dialog; the callback runs solely on OK.
		modal.noButton.onClick.AddListener(() =>
			{
				modal.Back();
			});

		modal.Show();
		return modal;
	}

    /// <summary>
    /// The coin and gem prompts share ShowNotEnoughCurrencyDialog and differ only in word key, icon
    /// and the UIManager action used for buying.
    /// </summary>
    public static LondonRibbonDialog ShowNotEnoughCoinDialog(MainDialogsSet dialogSet)
    {
        string message = Util.GetWord("not_enough_coins", "You don't have enough coins. Do you want to buy some?");
        Sprite icon = SpriteManager.Instance.GetImage("coin", true);

        return ShowNotEnoughCurrencyDialog(dialogSet, message, icon, UIManager.ShowIAPDialogCoins);
    }

    public static LondonRibbonDialog ShowNotEnoughGemDialog(MainDialogsSet dialogSet)
    {
        string message = Util.GetWord("not_enough_gems", "You don't have enough gems. Do you want to buy some?");
        Sprite icon = SpriteManager.Instance.GetImage("gem", true);

        return ShowNotEnoughCurrencyDialog(dialogSet, message, icon, UIManager.ShowIAPDialogGemsNoOffer);
    }

    /// <summary>
    /// Unlike the coin and gem prompts, this offers no purchase, only an OK button that closes it.
    /// </summary>
    public static LondonRibbonDialog ShowNotEnougnFameDialog(MainDialogsSet dialogSet)
    {
        string message = Util.GetWord("not_enough_fame", "You don't have enough fame points");
        Sprite icon = SpriteManager.Instance.GetImage("fame", true);

        LondonRibbonDialog modal = LondonRibbonDialog.Init(dialogSet, string.Empty);
        modal.disableCButton = true;
        modal.disableNButton = true;
        modal.disableHeader = true;
        modal.content.text = message;
        modal.contentImage.sprite = icon;
        modal.contentMode = LondonRibbonDialog.ContentMode.ImageAndText;

        modal.yesButtonText.text = Util.GetWord("text_button_ok", "OK");

        modal.yesButton.onClick.AddListener(() =>
            {
                modal.Back();
            });

        modal.Show();
        return modal;
    }

    /// <summary>
    /// Buy closes this dialog and then calls CloseAllDialogs with purchaseDialogAction; No only
    /// closes it.
    /// </summary>
    private static LondonRibbonDialog ShowNotEnoughCurrencyDialog(MainDialogsSet dialogSet, string description, Sprite sprite, MainDialogsSet.ClosedDialogsAction purchaseDialogAction)
    {
        LondonRibbonDialog buyCurrencyDialog = LondonRibbonDialog.Init(dialogSet, string.Empty);
        buyCurrencyDialog.content.text = description;
        buyCurrencyDialog.contentImage.sprite = sprite;
        buyCurrencyDialog.contentMode = LondonRibbonDialog.ContentMode.ImageAndText;

        buyCurrencyDialog.SetButton(buyCurrencyDialog.yesButton, delegate()
            {
                buyCurrencyDialog.Back();
                dialogSet.CloseAllDialogs(purchaseDialogAction);
            }, Util.GetWord("text_button_buy", "Buy"));

        buyCurrencyDialog.SetButton(buyCurrencyDialog.noButton, delegate()
            {
                buyCurrencyDialog.Back();
            }, Util.GetWord("text_button_no", "No"));

        buyCurrencyDialog.Show();

        buyCurrencyDialog.title.text = Util.GetWord("buy_currency", "Buy Currency");
        return buyCurrencyDialog;
    }

	/// <summary>
	/// The No button is disabled and the icon comes from the item sprite for rewardType; OK closes
	/// the dialog, then runs the callback if one is given.
	/// </summary>
	public static LondonRibbonDialog ShowRewardDialog(string title, string description, string rewardType, UnityEngine.Events.UnityAction callback)
    {
        LondonRibbonDialog rewardDialog = LondonRibbonDialog.Init(string.Empty);
		rewardDialog.disableNButton = true;
		rewardDialog.contentMode = LondonRibbonDialog.ContentMode.ImageAndText;

        rewardDialog.title.text = title;
        rewardDialog.content.text = description;
        rewardDialog.contentImage.sprite = SpriteManager.Instance.GetItemSprite(rewardType);

		rewardDialog.yesButton.onClick.AddListener(() => {
			rewardDialog.Back();

			if (callback != null)
				callback();
		});

        rewardDialog.yesButtonText.text = Util.GetWord("text_button_ok", "Ok");

        rewardDialog.Show();

        return rewardDialog;
    }

	/// <summary>
	/// When expansion is possible, {0} becomes the capacity after expansion: a capacity of 100 with
	/// an expand amount of 20 shows 120. Otherwise a plain message is shown with no expansion
	/// offer.
	/// </summary>
	public static void ShowNotEnoughCharacterInventoryDialog(MainDialogsSet dialogSet)
	{
		if (CSharpSingleton<InventoryService>.Instance.IsCharacterInventoryExpandable())
		{
			string title = Util.GetWord("inventory_expand_confirm_title", "Expand Inventory");
			string description = Util.GetWord("inventory_expand_cause_no_space_confirm_description", "You have no enough inventory space\nDo you want to expand your heroes inventory to {0}?");

			int capcity = ApiHandleService<PlayerService>.Instance.player.user.CharacterCapacity;
			int changeAmount = GameConfig.Instance.CharacterInventoryMaxCapacityExpandAmount;

			description = string.Format(description, (capcity+changeAmount).ToString());

			ShowCharacterInventoryExpandDialog(dialogSet, title, description);
		}
		else
		{
			string title = Util.GetWord("not_enough_character_inventory_title", "Not enough space");
			string description = Util.GetWord("not_enough_character_inventory_description", "You have no space to collects characters\nPlease clear your inventory.");
			ShowDialog(title, description, null);
		}
	}

	public static void ShowCharacterInventoryExpandDialog(MainDialogsSet dialogSet, string title, string description, InventoryRequestManager.RequestCompletedHandler callback = null)
	{
		int cost = GameConfig.Instance.CharacterInventoryMaxCapacityExpandHC1Price;
		// Declining returns at once. On confirm the balance is read again, and a balance equal to
		// the cost is enough: a cost of 50 with a balance of 50 sends the request.
		var dialog = LondonSimpleConfirmDialog.ShowForResult (title, description, delegate(LondonBaseConfirmDialog sender, bool confirmed) {
			if (!confirmed) { 
				return;
			}

			bool isEnoughFuel = ApiHandleService<PlayerService>.Instance.player.balance.HardCurrency >= cost;
			if (isEnoughFuel)
			{
				RequestExpandCharacterInventory(callback);
			}
			else
			{
				ShowNotEnoughGemDialog(dialogSet);
			}
		}
		);

		// The price is attached to the confirm dialog after it has been created by ShowForResult.
		dialog.SetCurrencyInfo (LondonSimpleConfirmDialog.DialogCurrency.HardCurrency, cost);
	}

	/// <summary>
	/// Nothing happens when ExpandCharacterInventory returns false: no spinner appears and the
	/// callback is never subscribed. Otherwise, the built-in handler hides the spinner and shows a
	/// red notice on failure, and the caller's callback is subscribed after it.
	/// </summary>
	static void RequestExpandCharacterInventory(InventoryRequestManager.RequestCompletedHandler callback)
	{
		InventoryRequestManager request = new InventoryRequestManager();
		bool isCharaExpanding = request.ExpandCharacterInventory();
		if(isCharaExpanding)
		{
			ShowSpinner();
			request.OnCharacterExpansionCompleted += delegate(bool success, string error) {
				HideSpinner();
				if(!success)
				{
					Singleton<InGameNotificationManager>.Instance.ShowMessage(error, InGameNotificationManager.MessageColor.Red, null);
				}
			};

			if (callback != null)
			{
				request.OnCharacterExpansionCompleted += callback;
			}
		}
	}

	/// <summary>
	/// Same flow as the character version, using the equipment capacity, expand amount and price.
	/// </summary>
	public static void ShowNotEnoughEquipmentInventoryDialog(MainDialogsSet dialogSet)
	{
		if (CSharpSingleton<InventoryService>.Instance.IsEquipmentInventoryExpandable())
		{
			string title = Util.GetWord("inventory_expand_confirm_title", "Expand Inventory");
			string description = Util.GetWord("inventory_expand_cause_no_space_confirm_description", "You have no enough inventory space\nDo you want to expand your heroes inventory to {0}?");

			int capacity = ApiHandleService<PlayerService>.Instance.player.user.EquipmentCapacity;
			int changeAmount = GameConfig.Instance.EquipmentInventoryMaxCapacityExpandAmount;

			description = string.Format(description, (capacity+changeAmount).ToString());

			ShowEquipmentInventoryExpandDialog(dialogSet, title, description);
		}
		else
		{
			string title = Util.GetWord("not_enough_equipment_inventory_title", "Not enough space");
			string description = Util.GetWord("not_enough_equipment_inventory_description", "You have no space to collects equipments\nPlease clear your inventory.");
			ShowDialog(title, description, null);
		}
	}

	/// <summary>
	/// Mirrors ShowCharacterInventoryExpandDialog, with the equipment price and the equipment
	/// request.
	/// </summary>
	public static void ShowEquipmentInventoryExpandDialog(MainDialogsSet dialogSet, string title, string description, InventoryRequestManager.RequestCompletedHandler callback = null)
	{
		int cost = GameConfig.Instance.EquipmentInventoryMaxCapacityExpandHC1Price;
		var dialog = LondonSimpleConfirmDialog.ShowForResult (title, description, delegate(LondonBaseConfirmDialog sender, bool confirmed) {
			if (!confirmed) { 
				return;
			}

			bool isEnoughFuel = ApiHandleService<PlayerService>.Instance.player.balance.HardCurrency >= cost;
			if (isEnoughFuel)
			{
				RequestExpandEquipmentInventory(callback);
			}
			else
			{
				ShowNotEnoughGemDialog(dialogSet);
			}
		}
		);

		dialog.SetCurrencyInfo (LondonSimpleConfirmDialog.DialogCurrency.HardCurrency, cost);
	}

	/// <summary>
	/// As with characters, a false result from ExpandEquipmentInventory leaves no spinner and no
	/// subscribed callback.
	/// </summary>
	static void RequestExpandEquipmentInventory(InventoryRequestManager.RequestCompletedHandler callback)
	{
		InventoryRequestManager request = new InventoryRequestManager();
		bool isEquipExpanding = request.ExpandEquipmentInventory();
		if(isEquipExpanding)
		{
			ShowSpinner();
			request.OnEquipmentExpansionCompleted += delegate(bool success, string error) {
				HideSpinner();
				if(!success)
				{
					Singleton<InGameNotificationManager>.Instance.ShowMessage(error, InGameNotificationManager.MessageColor.Red, null);
				}
			};

			if (callback != null) {
				request.OnEquipmentExpansionCompleted += callback;
			}
		}
	}

	public static void ShowSpinner()
	{	
		// A second call while a spinner exists shows the same instance again instead of creating
		// another.
		if (spinner == null) {
			spinner = LondonLoaderModal.Init ();
		}
		spinner.Show();
	}

	public static void HideSpinner()
	{	
		// Does nothing when no spinner exists, so extra calls return quietly.
		if (spinner == null) {
			return;
		}
		spinner.DestroyDialog();
		spinner = null;
	}
	
	/// <summary>
	/// The background is hidden and does not respond to taps, and the initially empty content is
	/// replaced with fixed text. OK only opens the store link and does not close the dialog.
	/// </summary>
	public static void DisplayUpdateClientDialog()
	{
		string message = string.Empty;

		string storeLink = string.Empty;
		LondonRibbonYesDialog updateView = LondonRibbonYesDialog.Init(string.Empty); 
		updateView.dialogSet.dialogsBackground.gameObject.SetActive(false);
		updateView.content.text = message;
		updateView.dialogSet.dialogsBackground.interactable = false;
		
		storeLink = GameConfig.Instance.GooglePlayStoreURL;

		updateView.title.text = Util.GetWord("update_title", "Update Required");
		updateView.content.text = "New version is out!";
		updateView.dialogSize = InfinityDialogAbstractClass.DialogSize.MiddleSmall;
		
		updateView.SetButton(updateView.yesButton,delegate() {
			OpenStore(storeLink);
		}, Util.GetWord("text_button_ok", "Ok"));
		
		updateView.Show();	
	}

	/// <summary>
	/// A null or empty link opens nothing.
	/// </summary>
	private static void OpenStore(string storeLink)
	{
		if (!string.IsNullOrEmpty(storeLink))
		{
			Application.OpenURL(storeLink);
		}
	}
}

/*
 * Offers to refill stamina for gems. InitializeDialog hides the yes, cancel, back and question
 * buttons, adds an image button showing the refill price that passes StaminaRefill to Hide, and
 * turns the no button into Cancel. Showing sets the localized title and text. If CanRefillStamina
 * allows it, StaminaRefill shows a loader and calls the refill service. On success it rewires the
 * stamina bar feedback, reports analytics and opens a success dialog; on failure it resets the
 * service state and opens an error dialog. Otherwise it opens the not-enough-gems dialog.
 */
using UnityEngine;

public class LondonStaminaDialog : LondonRibbonDialog
{
	private ProgressBar staminaBar;
	private StaminaManager staminaManager;

	public static LondonStaminaDialog Init(MainDialogsSet ds)
	{
		return Init<LondonStaminaDialog>(layoutPrefabName, ds, string.Empty);
	}

	public override void InitializeDialog()
	{
		disableYButton = true;
		disableCButton = true;
		disableBackButton = true;
		disableQuestionButton = true;
		
		// The content mode is set before base.InitializeDialog, together with the button flags.
		contentMode = ContentMode.ImageAndText;

		ImageDialogButton dialogButtonGems = ImageDialogButton.CreateObject("DarkButtonWithImage", buttonsContainer);
		dialogButtonGems.SetImage("gem");
		dialogButtonGems.SetTitle(GameConfig.Instance.StaminaRefillPrice.ToString());
		// Existing listeners are cleared first, so only the refill action is bound to this button.
		dialogButtonGems.button.onClick.RemoveAllListeners();
		dialogButtonGems.button.onClick.AddListener(delegate()
		{
			Hide(StaminaRefill);
		});

		// The no button becomes a Cancel button that simply goes back.
		SetButton(noButton, Back, Util.GetWord("text_button_cancel", "Cancel"));

		base.InitializeDialog();
	}

	protected override void Showing()
	{
		base.Showing();

		title.text = Util.GetWord("stamina_dialog_title", "Refill Energy");
		content.text = Util.GetWord("stamina_dialog_info", "Would you like to fully refill your energy?");
	}

	// CALLBACK / LISTENER
	public void StaminaRefill()
	{
		if (ApiHandleService<RefillStaminaService>.Instance.CanRefillStamina())
		{
			yesButton.interactable = false;
			// The loader is opened on this dialog's own dialog set.
			LondonLoaderModal loaderDialog = ShowLoader(this.dialogSet);
			ApiHandleService<RefillStaminaService>.Instance.RefillStamina(()=>
			{
				// The bar and manager are looked up by the "StaminaBar" tag when the callback
				// runs. Each handler is removed before being added, so repeated refills never
				// subscribe it twice.
				staminaBar = GameObject.FindGameObjectWithTag("StaminaBar").GetComponent<ProgressBar>();
				staminaManager = GameObject.FindGameObjectWithTag("StaminaBar").GetComponent<StaminaManager>();
				staminaBar.ProgressbarFullEvent -= staminaManager.PlayStaminaFullFeedback;
				staminaBar.ProgressbarFillingEvent -= staminaManager.PlayStaminaFillingFeedback;
				staminaBar.ProgressbarFullEvent += staminaManager.PlayStaminaFullFeedback;//playing sparks for stamina bar
				staminaBar.ProgressbarFillingEvent += staminaManager.PlayStaminaFillingFeedback;

				// The analytics event records the level currently being played.
				Singleton<AnalyticsEventReporter>.Instance.EnergyRefilledByGameLevel(ApiHandleService<LevelService>.Instance.playLevelId);

				// The loader is destroyed before a result dialog appears, in both the success and
				// failure callbacks.
				loaderDialog.DestroyDialog();
				ShowSuccessDialog();
				
			}, () =>
			{
				loaderDialog.DestroyDialog();
				ShowFailDialog();
			});
		}
		else
		{
			// When CanRefillStamina is false, this dialog is destroyed and a separate message is
			// opened on the set returned by Utilities.GetDS.
			DestroyDialog();
			SimpleMessageDialog.ShowNotEnoughGemDialog(Utilities.GetDS());
		}
	}

	LondonLoaderModal ShowLoader(MainDialogsSet dialogSet)
	{
		LondonLoaderModal loaderDialog = LondonLoaderModal.Init(dialogSet);
		loaderDialog.Show();

		return loaderDialog;
	}

	void ShowSuccessDialog()
	{
		// The stamina dialog is destroyed first, and the success message is a new
		// LondonRibbonYesDialog on the same dialog set.
		DestroyDialog();
		var successDialog = LondonRibbonYesDialog.Init(dialogSet);

		successDialog.contentMode = ContentMode.ImageAndText;
		successDialog.content.text = Util.GetWord("energy_refilled", "Your energy has been refilled successfully");
		SetButton(successDialog.yesButton, delegate ()
		{
			successDialog.Back();
		}, Util.GetWord("text_button_ok", "Ok"));
		successDialog.Show();

		// The title is written only after Show.
		successDialog.title.text = Util.GetWord("refill_complete", "Refill Complete");
	}

	void ShowFailDialog()
	{
		DestroyDialog();
		// Resetting the service state to Idle is part of handling the failure, before the error
		// message is built.
		ApiHandleService<RefillStaminaService>.Instance.refillStaminaState = RefillStaminaService.RefillStaminaState.Idle;

		var messageDialog = LondonRibbonYesDialog.Init(dialogSet);

		messageDialog.contentMode = ContentMode.ImageAndText;
		messageDialog.content.text = CSharpSingleton<GameWordService>.Instance.GameWords("stamina_dialog_fail");
		messageDialog.yesButtonText.text = CSharpSingleton<GameWordService>.Instance.GameWords("text_button_ok");
		// The content image is replaced with the "error" sprite.
		messageDialog.contentImage.sprite = SpriteManager.Instance.GetImage("error", true);

		messageDialog.SetButton(messageDialog.yesButton, delegate()
		{
			messageDialog.Back();
		}, string.Empty);

		messageDialog.Show();

		// The title is cleared after Show, so the failure message appears without a heading.
		messageDialog.title.text = string.Empty;
	}
}

/*
 * Promo code entry (AIS builds): OK sends the code; the reward or the reason of the refusal is
 * shown as a notice, and a claimed code takes the player back to the settings.
 */
using System;
using UnityEngine.UI;

public class LondonAISPromoCodeDialog : LondonRibbonDialog
{
	public InputField codeInput;
	public Text inputLabel;

	private bool isSending;

	public static LondonAISPromoCodeDialog Init(MainDialogsSet ds, string contentPrefab = "")
	{
		return Init<LondonAISPromoCodeDialog>(layoutPrefabName, ds, string.IsNullOrEmpty(contentPrefab) ? "DarkPromoCodeDialog" : contentPrefab);
	}

	public override void InitializeDialog()
	{
		disableNButton = true;
		disableCButton = true;
		base.InitializeDialog();

		title.text = Util.GetWord("promo_code_title", "Promo Code");
		if (inputLabel != null)
		{
			inputLabel.text = Util.GetWord("promo_code_label", "Enter your promo code");
		}
		codeInput.text = string.Empty;
		SetButton(yesButton, OnOkButton, Util.GetWord("text_button_ok", "OK"));

		ApiHandleService<PromoService>.Instance.SuccessPromoCode += OnPromoCodeSuccess;
		ApiHandleService<PromoService>.Instance.FailPromoCode += OnPromoCodeFail;
	}

	private void OnDestroy()
	{
		ApiHandleService<PromoService>.Instance.SuccessPromoCode -= OnPromoCodeSuccess;
		ApiHandleService<PromoService>.Instance.FailPromoCode -= OnPromoCodeFail;
	}

	private void OnOkButton()
	{
		string code = codeInput.text.Trim();
		if (isSending || string.IsNullOrEmpty(code))
		{
			return;
		}
		isSending = true;
		yesButton.interactable = false;
		OpenLoadingDialog("LondonLoader");
		ApiHandleService<PromoService>.Instance.SendPromoCode(code, new Action[]
		{
			() =>
			{
				CloseLoadingDialog();
				isSending = false;
				Back();
			},
			() =>
			{
				CloseLoadingDialog();
				isSending = false;
				yesButton.interactable = true;
			}
		});
	}

	private void OnPromoCodeSuccess(AISPromoCodeReward reward)
	{
		InGameNotificationManager.Instance.ShowMessage(Util.GetWord("promo_code_success", "Promo code accepted! Your reward has been added."), InGameNotificationManager.MessageColor.Yellow);
	}

	/// <summary>
	/// failType is the response code of the refusal; each code may have its own word.
	/// </summary>
	private void OnPromoCodeFail(string failType)
	{
		string message = Util.GetWord("promo_code_fail_" + failType, Util.GetWord("promo_code_fail", "This promo code cannot be used"));
		InGameNotificationManager.Instance.ShowMessage(message, InGameNotificationManager.MessageColor.Red);
	}
}

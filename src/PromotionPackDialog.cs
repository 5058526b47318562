/*
 * Promotion packs still on sale for this player: the list is asked from the backend each time the
 * dialog shows, and each row sells its pack through the store.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PromotionPackDialog : InfinityVerticalList
{
	public Text emptyListText;

	public static PromotionPackDialog Init(MainDialogsSet ds)
	{
		return Init<PromotionPackDialog>("LondonSimpleDarkDialog", ds, "DarkPromotionPackDialog");
	}

	public override void InitializeDialog()
	{
		disableYCNButtonsContainer = true;
		disableQuestionButton = true;
		base.InitializeDialog();

		title.text = Util.GetWord("promotion_pack_title", "Special Packs");
		SetOnShowingAction(() => StartCoroutine(CreatePackageList()));
	}

	private void OnPurchaseFinish(bool success)
	{
		if (!success && IAPService.Instance.CurrentErrorMessage != string.Empty)
		{
			InGameNotificationManager.Instance.ShowMessage(IAPService.Instance.CurrentErrorMessage, InGameNotificationManager.MessageColor.Red);
		}
		ApiHandleService<TopupMilestoneService>.Instance.GetMileStone(null, null);
		if (success)
		{
			StartCoroutine(CreatePackageList());
		}
	}

	private IEnumerator CreatePackageList()
	{
		EraseList(list.transform);
		if (emptyListText != null)
		{
			emptyListText.gameObject.SetActive(false);
		}

		OpenLoadingDialog("LondonLoader");
		ApiHandleService<PromotionPackService>.Instance.GetNoneExpiredPackage();
		while (!ApiHandleService<PromotionPackService>.Instance.getNoneExpiredPackageDone)
		{
			yield return null;
		}
		CloseLoadingDialog();

		foreach (PromotionPackVO pack in ApiHandleService<PromotionPackService>.Instance.noneExpiredPackages)
		{
			PromotionPackEntry entry = PromotionPackEntry.Init(list.transform);
			entry.SetupInfo(pack);
			entry.BuyProductEvent += purchased => IAPService.Instance.SetCallbackAction(OnPurchaseFinish);
		}

		if (emptyListText != null && ApiHandleService<PromotionPackService>.Instance.noneExpiredPackages.Count == 0)
		{
			emptyListText.text = Util.GetWord("promotion_pack_empty", "No pack on sale now");
			emptyListText.gameObject.SetActive(true);
		}
	}
}

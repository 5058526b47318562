/*
 * Switches an inventory dialog between idle and selling states, shows the objects that belong to
 * each state, and shows the value of the current sale. Init must run first, because the dialog and
 * its request manager come from it. The sell-completed handler either reports an error or leaves
 * sell mode and refreshes the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseInventorySellController : MonoBehaviour
{
	public Text sellValueText;
	public GameObject[] nonSellModeObjects;
	public GameObject[] sellModeObjects;

	protected BaseInventoryDialog dialog;

	/// <summary>
	/// Read through the dialog on each access, so it cannot be used before Init sets the dialog.
	/// </summary>
	protected InventoryRequestManager RequestManager { get { return dialog.RequestManager; } }

    public virtual void Init(BaseInventoryDialog dialog)
	{
		this.dialog = dialog;
		RequestManager.OnSellItemsCompleted += HandleOnSellItemsCompleted;
	}

    public void UpdateSellingGraphics()
	{		
		SetObjectsVisibility(sellModeObjects, dialog.IsSelling);
		SetObjectsVisibility(nonSellModeObjects, !dialog.IsSelling);

		UpdateValueLabel();
	}

	/// <summary>
	/// The grid selection is cleared before the state changes, so the value label redrawn at the
	/// end starts from an empty selection.
	/// </summary>
	public void StartSellMode()
	{
        dialog.InventoryItemGrid.UnSelectAll();
		dialog.ChangeDialogState (BaseInventoryDialog.DialogState.Selling);
		UpdateSellingGraphics();
	}

	public void EndSellMode()
	{
        dialog.InventoryItemGrid.UnSelectAll();
		dialog.ChangeDialogState (BaseInventoryDialog.DialogState.Idle);
		UpdateSellingGraphics();
	}

	protected void UpdateValueLabel()
	{
		int sellValue = GetTotalSellValue();
		sellValueText.text = sellValue.ToString();
	}

	/// <summary>
	/// On failure the dialog stays in sell mode, and a message is shown only if the server sent a
	/// non-empty one. On success the selection is cleared, the state goes back to idle, and the
	/// dialog is refreshed.
	/// </summary>
	private void HandleOnSellItemsCompleted(bool success, string errorMessage)
	{
		dialog.HideSpinner();

		if(!success)
		{
			if(!string.IsNullOrEmpty(errorMessage))
			{
				Singleton<InGameNotificationManager>.Instance.ShowMessage(errorMessage, InGameNotificationManager.MessageColor.Red);
			}

			return;
		}

		EndSellMode();
		dialog.RefreshDialog();
	}

	/// <summary>
	/// A null array is ignored, and SetActive is only called on objects whose state differs.
	/// </summary>
	private void SetObjectsVisibility(GameObject[] objects, bool visible)
	{
		if(objects == null) return;

		foreach(GameObject g in objects)
		{
			if(g.activeSelf != visible)
			{
				g.SetActive(visible);
			}
		}
	}

	protected virtual void OnDestroy()
	{
		RequestManager.OnSellItemsCompleted -= HandleOnSellItemsCompleted;
	}

    protected abstract int GetTotalSellValue();
	public abstract void HandleConfirmButton();

}

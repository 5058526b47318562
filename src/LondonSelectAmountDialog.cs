/// <summary>
/// Ribbon dialog that lets the player pick a count with a SelectAmountController and reports it
/// through OnAmountSelectedEvent. The count-based Init shows the dialog before initialising the
/// controller with the starting and maximum amounts. Pressing yes raises the event with the current
/// amount, then clears every subscriber so each handler fires at most once, and goes back.
/// </summary>
public class LondonSelectAmountDialog : LondonRibbonDialog
{
	public static string prefabName = "SelectAmountDialog";

	public delegate void OnAmountSelectedHandler(int amount);
	public event OnAmountSelectedHandler OnAmountSelectedEvent;

	public SelectAmountController amountController;

	public static LondonSelectAmountDialog Init(MainDialogsSet ds)
	{
		return Init<LondonSelectAmountDialog> (layoutPrefabName, ds, prefabName);
	}

	public static LondonSelectAmountDialog Init(int currentAmount, int maxAmount)
	{
		LondonSelectAmountDialog dialog = Init<LondonSelectAmountDialog> (layoutPrefabName, prefabName);
		dialog.Show ();
		dialog.amountController.Init (currentAmount, maxAmount);

		return dialog;
	}

	public void RaiseOnAmountSelectedEvent()
	{
		if (this.OnAmountSelectedEvent != null) {
			this.OnAmountSelectedEvent (this.amountController.GetCurrentAmount ());
		}
		this.OnAmountSelectedEvent = null;

		this.Back ();
	}

	public override void InitializeDialog()
	{
		base.InitializeDialog ();
		SetButton (yesButton, () =>
			{
				RaiseOnAmountSelectedEvent();
			},
			Util.GetWord("ok_button", "Ok")
		);
	}
}

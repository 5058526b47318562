/*
 * Forwards only the first confirm result to the base handler; because isBusy is never reset, later
 * results are ignored.
 */
using UnityEngine;

public class LondonGiveUpDialogController : LondonBaseConfirmDialogController
{
    private bool isBusy = false;

	protected override void OnConfirmResult(LondonBaseConfirmDialog sender, bool confirmed)
	{
		if (isBusy) {
			return;
		}

		isBusy = true;
		base.OnConfirmResult(this.dialog, confirmed);

	}

}

/*
 * A confirm dialog asking whether to give up, marked obsolete. ShowForResult opens it from the
 * dialog named DarkGiveUpDialog, and Controller returns null unless the base controller is a
 * LondonGiveUpDialogController.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ObsoleteAttribute]
public class LondonGiveUpDialog : LondonBaseConfirmDialog
{

    protected override string TitleText
    {
        get
        {
            return Util.GetWord("gameplay_giveup_title", "Are you sure?");
        }
    }

	public new LondonGiveUpDialogController Controller
	{
        get
        {
            return this.controller as LondonGiveUpDialogController;
        }
	}

	public static LondonGiveUpDialog ShowForResult(MainDialogsSet ds, LondonBaseConfirmDialog.OnConfirmResultHandler resultHandler)
	{
		return LondonBaseConfirmDialog.ShowForResult<LondonGiveUpDialog>(ds, "DarkGiveUpDialog", resultHandler);
	}

    protected override void Start()
    {
        base.Start();
    }
}

/*
 * Shows the message dialog from the DialogMessage prefab. Its close button closes all dialogs, and
 * OpenFriends closes them too, plays a click sound and opens the friends dialog.
 */
using UnityEngine;
using UnityEngine.UI;


public class LondonInboxDialog : InfinityDialogAbstractClass
{
	public Button inviteButton;
	public Button acceptAllButton;
	public Button closeButton;

	#region Init

	public static LondonInboxDialog Init(MainDialogsSet ds, string contentPrefab = "")
	{
		return Init<LondonInboxDialog>(prefab: "DialogMessage", ds: ds);
	}
	#endregion

	public override void InitializeDialog()
	{
		base.InitializeDialog();
		SetButton(closeButton, () =>
		{
			CloseAllDialogs();
		});
	}

	public void OpenFriends()
	{

		CloseAllDialogs();
		SoundManager.Instance.PlayFx(SoundFx.Click);
		var dialog = LondonFriendsDialog.Init();
		dialog.Show();
	}

}

/*
 * Name entry: the player types a name and OK sends it to the backend. A player without a name yet
 * (first start) cannot leave without choosing one; otherwise the dialog goes back on success.
 */
using System;
using UnityEngine.UI;

public class LondonChangeNameDialog : LondonRibbonDialog
{
	public InputField nameInput;
	public Text inputLabel;
	public int maxNameLength = 16;

	private bool isSending;

	public static LondonChangeNameDialog Init(MainDialogsSet ds, string contentPrefab = "")
	{
		// Both Init overloads fall back to the default content prefab through ContentOf when none
		// is given.
		return Init<LondonChangeNameDialog>(layoutPrefabName, ds, ContentOf(contentPrefab));
	}

	public static LondonChangeNameDialog Init(string contentPrefab = "")
	{
		return Init<LondonChangeNameDialog>(layoutPrefabName, ContentOf(contentPrefab));
	}

	private static string ContentOf(string contentPrefab)
	{
		return string.IsNullOrEmpty(contentPrefab) ? "DarkChangeNameDialog" : contentPrefab;
	}

	public override void InitializeDialog()
	{
		disableNButton = true;
		disableCButton = true;
		bool hasName = !string.IsNullOrEmpty(ApiHandleService<PlayerService>.Instance.player.user.username);
		// A player with no username yet gets neither a back button nor an exit button, so the only
		// way out is OK with a name.
		disableBackButton = !hasName;
		disableExitButton = !hasName;
		base.InitializeDialog();

		title.text = Util.GetWord("change_name_title", "Your Name");
		if (inputLabel != null)
		{
			inputLabel.text = Util.GetWord("change_name_label", "Enter your name");
		}
		// Caps the typed length, which is 16 unless changed in the inspector.
		nameInput.characterLimit = maxNameLength;
		nameInput.text = hasName ? ApiHandleService<PlayerService>.Instance.player.user.username : string.Empty;
		SetButton(yesButton, OnOkButton, Util.GetWord("text_button_ok", "OK"));
	}

	private void OnOkButton()
	{
		if (isSending)
		{
			return;
		}
		// Trimmed, so "  Ann " is sent as "Ann" and a name of only spaces counts as empty.
		string newName = nameInput.text.Trim();
		if (string.IsNullOrEmpty(newName))
		{
			InGameNotificationManager.Instance.ShowMessage(Util.GetWord("change_name_empty", "Please enter a name"), InGameNotificationManager.MessageColor.Red);
			return;
		}
		// An unchanged name closes the dialog without a request.
		if (newName == ApiHandleService<PlayerService>.Instance.player.user.username)
		{
			Back();
			return;
		}

		isSending = true;
		yesButton.interactable = false;
		// The first callback closes the dialog. The second re-enables OK for another try.
		ApiHandleService<PlayerSettingService>.Instance.ChangeUserName(newName, new Action[]
		{
			() =>
			{
				isSending = false;
				Back();
			},
			() =>
			{
				isSending = false;
				yesButton.interactable = true;
			}
		});
	}
}

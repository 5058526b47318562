/*
 * Another player's profile: name, level, trophies, leader and heroes, loaded from the backend
 * when the dialog first shows. A hero opens read-only in the character preview.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The profile request goes out from Showing, not Init, so uuid must be set before the first Show,
/// which both Init overloads do right after creating the dialog.
/// </summary>
public class LondonProfileDialog : LondonBaseDarkDialog
{
	public Text userName;
	public Text userLevel;
	public Text trophies;
	public Text heroesTitle;
	[Tooltip("Parent of the leader's card")]
	public GameObject leaderContainer;
	[Tooltip("Parent of the heroes' cards")]
	public GameObject characterList;

	private int uuid;
	/// <summary>
	/// Set before the request is sent, so showing the dialog again (for example on returning from
	/// the character preview) neither reloads nor rebuilds the cards.
	/// </summary>
	private bool loaded;

	public static LondonProfileDialog Init(MainDialogsSet ds, int uuid)
	{
		LondonProfileDialog dialog = Init<LondonProfileDialog>("LondonSimpleDarkDialog", ds, "DarkProfileDialog");
		dialog.uuid = uuid;
		return dialog;
	}

	public static LondonProfileDialog Init(int uuid)
	{
		LondonProfileDialog dialog = Init<LondonProfileDialog>("LondonSimpleDarkDialog", "DarkProfileDialog");
		dialog.uuid = uuid;
		return dialog;
	}

	public override void InitializeDialog()
	{
		// These flags are set ahead of base.InitializeDialog so they are already in place when it
		// runs.
		disableYCNButtonsContainer = true;
		disableQuestionButton = true;
		base.InitializeDialog();

		title.text = Util.GetWord("profile_title", "Profile");
		heroesTitle.text = Util.GetWord("profile_heroes", "Heroes");
	}

	protected override void Showing()
	{
		base.Showing();
		if (loaded)
		{
			return;
		}
		loaded = true;
		OpenLoadingDialog("LondonLoader");
		new ProfileRequestManager().GetPlayerInfo(uuid, OnProfileLoaded);
	}

	private void OnProfileLoaded(bool success, string errorMessage, PlayerRO profile)
	{
		// The loader opened in Showing is closed on success and on failure alike.
		CloseLoadingDialog();
		if (!success)
		{
			InGameNotificationManager.Instance.ShowMessage(Util.GetWord("profile_load_error", "Cannot load the profile"), InGameNotificationManager.MessageColor.Red);
			// On failure the dialog goes back right away; loaded stays true, so nothing is
			// requested again.
			Back();
			return;
		}
		FillProfile(profile);
	}

	private void FillProfile(PlayerRO profile)
	{
		userName.text = profile.user.username;
		userLevel.text = string.Format(Util.GetWord("profile_level", "Level {0}"), profile.user.Level);
		trophies.text = profile.user.Trophies.ToString("N0");

		// Both containers are emptied first, so filling again does not stack a second set of
		// cards.
		EraseList(leaderContainer.transform);
		EraseList(characterList.transform);
		if (profile.characters == null)
		{
			return;
		}
		foreach (PlayerCharacterRO character in profile.characters)
		{
			// The leader gets two cards: one under leaderContainer and one in the full hero list,
			// since the second call runs for every character.
			if (character.IUID == profile.user.leader)
			{
				CreateCharacterButton(character, leaderContainer);
			}
			CreateCharacterButton(character, characterList);
		}
	}

	private void CreateCharacterButton(PlayerCharacterRO character, GameObject parent)
	{
		CharacterButton characterButton = CharacterButton.CreateObject(parent);
		characterButton.SetItem(character);
		characterButton.button.onClick.AddListener(() => OpenCharacterPreview(character));
	}

	private void OpenCharacterPreview(PlayerCharacterRO character)
	{
		LondonCharacterPreviewDialog previewDialog = LondonCharacterPreviewDialog.Init(dialogSet);
		previewDialog.SetCharacter(character);
		// The preview is shown only once this dialog has finished hiding.
		Hide(() => previewDialog.Show());
	}
}

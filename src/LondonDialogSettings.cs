/*
 * Settings panel: shows the version and user id, reflects music, sound and Facebook state through
 * toggles, and reveals a reset-id button in debug builds and promo controls when isAISBuild is
 * set. Both Init overloads hand the dialog to its controller. Start subscribes to the controller's
 * change notification and OnDestroy unsubscribes, so the toggles refresh whenever the controller
 * reports a change.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonDialogSettings : InfinityFrameDialog {
	[Header("Setting Label")]
	public Text versionLabel;
	public Text userID;

	[Header("Setting Button")]
	public ToggleButton soundFXButton;
	public ToggleButton musicButton;
	public ToggleButtonWithoutCheck facebookButton;

	[Header("Debug Button")]
	public Button resetIDButton;

    public LondonDialogSettingsController controller;

	[Header("AIS Build")]
	public bool isAISBuild = false;
	public GameObject promoCodeLabel;
	public GameObject promoButton;

	public static LondonDialogSettings Init(MainDialogsSet ds) {
		LondonDialogSettings dialog = Init<LondonDialogSettings>("LondonSimpleDarkDialog", ds, "DarkDialogSettings");

		// The controller is given this dialog right after creation, before Unity calls Start.
		dialog.controller.SetDialog(dialog);
		return dialog;
	}
	
	public static LondonDialogSettings Init() {
		LondonDialogSettings dialog = Init<LondonDialogSettings>("LondonSimpleDarkDialog", "DarkDialogSettings");

		dialog.controller.SetDialog(dialog);
		return dialog;
	}
	
	private void Start () {
		controller.OnPropertyChanged += OnPropertyChanged;
		versionLabel.text = controller.VersionNumber;
		userID.text = string.Format(Util.GetWord("user_id", "User ID: {0}"), ApiHandleService<PlayerService>.Instance.player.user.uuid);

		// The reset-id button is only ever switched on here; in other builds its prefab state
		// applies.
		if (Debug.isDebugBuild) {
			resetIDButton.gameObject.SetActive(true);
		}

		if (isAISBuild) {
			promoCodeLabel.SetActive (true);
			promoButton.SetActive (true);
        }
    }
    
    private void OnDestroy () {
		// Unsubscribing stops the controller from calling into a destroyed dialog.
		controller.OnPropertyChanged -= OnPropertyChanged;
	}

	protected override void Showing () {
		base.Showing ();

		title.text = Util.GetWord("setting_title", "Settings");
	}
	
	private void OnPropertyChanged(LondonDialogSettingsController sender) {
		musicButton.SetCheckBox(controller.IsMusicOn);
		soundFXButton.SetCheckBox(controller.IsFxOn);
		// The Facebook button receives true when the user is not logged in to Facebook.
		facebookButton.SetState(!controller.IsFacebookLoggedIn);
	}

}

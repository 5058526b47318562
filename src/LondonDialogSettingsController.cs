/*
 * Backs a settings dialog. It reads the music and effects mute flags from the sound manager and
 * flips them, and it handles the buttons for name change, Facebook login and logout, privacy,
 * languages, promo code, support mail and ID reset. After each state change it raises
 * OnPropertyChanged so the view can reread the properties. SetDialog must be called before any
 * button that hides or opens dialogs. An isBusy flag, held during a Facebook login, makes the two
 * toggles and the name-change, Facebook and help buttons return early.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LondonDialogSettingsController : MonoBehaviour
{
	/// <summary>
	/// Listeners receive the controller itself and read its properties to get the new state.
	/// </summary>
	public delegate void OnPropertyChangedHandler(LondonDialogSettingsController sender);
    public OnPropertyChangedHandler OnPropertyChanged;

    private LondonDialogSettings dialog;
    /// <summary>
    /// Set from the start of a Facebook login until its success, failure or warning callback runs.
    /// </summary>
    private bool isBusy;

    #region Property

    /// <summary>
    /// Fills the localized template, with fallback "Version {0}", from the client version in the
    /// app settings; the support mail body reuses it.
    /// </summary>
    public string VersionNumber { get { return string.Format(Util.GetWord("setting_version", "Version {0}"), AppConfig.Instance.AppSettings.clientVersion); } }

    public bool IsMusicOn
    {
        get
        {
            return !Singleton<SoundManager>.Instance.IsBgMuted;
        }
    }

    public bool IsFxOn
    {
        get
        {
            return !Singleton<SoundManager>.Instance.IsFxMuted;
        }
    }

    /// <summary>
    /// Needs both the helper's session and a stored initial Facebook ID. If the stored ID is empty
    /// this reports false even when the helper is logged in, so the Facebook button starts a login.
    /// </summary>
    public bool IsFacebookLoggedIn { get { return Singleton<FacebookHelper>.Instance.IsLoggedIn() && !string.IsNullOrEmpty(ClientSetting.Instance.InitialFacebookID); } }

    #endregion Property

    public void SetDialog(LondonDialogSettings dialog)
    {
        this.dialog = dialog;
    }

    void Start()
    {
        // Fires once, one frame after Start, so the view shows the current sound and login state
        // before any input.
        StartCoroutine(RaisePropertyChangedNextFrame());
    }

    private System.Collections.IEnumerator RaisePropertyChangedNextFrame()
    {
        yield return null;
        RaisePropertyChanged();
    }

    #region Dialog Properties

    public void OnMusicToggle()
    {
        if (isBusy)
            return;

        // Writes the sound manager's flag directly; IsMusicOn reads the same flag, so listeners
        // see the change when the event fires below.
        Singleton<SoundManager>.Instance.IsBgMuted = !Singleton<SoundManager>.Instance.IsBgMuted;

        RaisePropertyChanged();
    }

    public void OnSoundFxToggle()
    {
        if (isBusy)
            return;
        Singleton<SoundManager>.Instance.IsFxMuted = !Singleton<SoundManager>.Instance.IsFxMuted;

        RaisePropertyChanged();
    }

    #endregion Dialog Properties

    #region Dialog Buttons

    public void OnChangeNameButton()
    {
        if (isBusy)
            return;

        // The change-name dialog is created first but shown only in the hide callback, once this
        // dialog has finished hiding.
        LondonChangeNameDialog dialogChangeName = LondonChangeNameDialog.Init(dialog.dialogSet, "");
        dialog.Hide(delegate
        {
            dialogChangeName.Show();
        });
    }

    public void OnFacebookButton()
    {
        if (isBusy)
            return;

        // Logged in, as defined by IsFacebookLoggedIn, means log out; anything else starts a
        // login.
        if (IsFacebookLoggedIn)
        {
            DoFacebookLogOut();
        }
        else
        {
            DoFacebookLogin();
        }
    }

    public void OnPrivacyButton()
    {
        string url = GameConfig.Instance.PrivacyURL;
        Application.OpenURL(url);
    }

    public void OnLanguagesButton()
    {
        // Like the promo code button, this does not check isBusy, and the next dialog opens only
        // after the hide completes.
        dialog.Hide(delegate
        {
            OpenlanguageDialog();
        });
    }

    public void OpenlanguageDialog()
    {
        LondonLanguagesDialog langDialog = LondonLanguagesDialog.Init(dialog.dialogSet);
        langDialog.Show();
    }

    public void OnPromoCodeButton()
    {
        dialog.Hide(delegate
        {
            OpenPromoCodeDialog();
        });
    }

    public void OpenPromoCodeDialog()
    {
        LondonAISPromoCodeDialog promoCodeDialog = LondonAISPromoCodeDialog.Init(dialog.dialogSet, "");
        promoCodeDialog.Show();
    }

    public void OnSupportButton()
	{
        Dictionary<string, string> queryParameters = new Dictionary<string, string>();

        string platform = "";
        // Only Android and iPhone get a name; on any other platform the subject template is
        // formatted with an empty string.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                platform = "Android";
                break;
            case RuntimePlatform.IPhonePlayer:
                platform = "IOS";
                break;
        }
        string subject = GameConfig.Instance.SupportSubject;
        subject = string.Format(subject, platform);
        queryParameters.Add("subject", subject);

        // The body opens with three blank lines, and the Game ID and version follow below them.
        string body = "" + System.Environment.NewLine + System.Environment.NewLine + System.Environment.NewLine;
        body += "Game ID: " + ApiHandleService<PlayerService>.Instance.player.user.uuid + System.Environment.NewLine;
        body += "Version: " + VersionNumber + System.Environment.NewLine;
        body += Util.GetWord("setting_support_dont_remove", "Please don't remove the Game ID & Version above as we need them to identify your problem. Thanks!");
        queryParameters.Add("body", body);

        // Builds the query by hand: the first pair follows "?" and later pairs follow "&". Values
        // pass through Uri.EscapeDataString and keys are added as they are, so a subject "Help me"
        // becomes subject=Help%20me.
        string url = GameConfig.Instance.SupportURL + "?";
        bool first = true;
        foreach (var pair in queryParameters)
        {
            if (!first) url += "&";
            else first = false;

            url += pair.Key + "=";
            url += System.Uri.EscapeDataString(pair.Value);
        }
        Application.OpenURL(url);
    }

    void DoFacebookLogin()
    {
        // Locks input by showing a loader, setting isBusy and disabling the dialogs background;
        // each of the three callbacks below undoes all three.
        dialog.OpenLoadingDialog("LondonLoader");
        isBusy = true;
        dialog.dialogSet.dialogsBackground.interactable = false;
        Singleton<AnalyticsEventReporter>.Instance.FacebookLoginStart("Settings");

        // On success it reports analytics and refreshes listeners. On failure it shows the
        // service's current error message in red. The third callback hands any warning prompt to
        // OpenWarningDialog.
        ApiHandleService<FacebookService>.Instance.FacebookLogin(() =>
        {
            isBusy = false;
            Singleton<AnalyticsEventReporter>.Instance.FacebookLoginSuccess("Settings");
            dialog.dialogSet.dialogsBackground.interactable = true;
            RaisePropertyChanged();
            dialog.CloseLoadingDialog();
        }, () =>
        {
            isBusy = false;
            dialog.dialogSet.dialogsBackground.interactable = true;

            Singleton<InGameNotificationManager>.Instance.ShowMessage(ApiHandleService<FacebookService>.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
            dialog.CloseLoadingDialog();
        }, OpenWarningDialog);
    }

    /// <summary>
    /// Releases the lock and closes the loader before the Facebook manager shows its warning, so
    /// input is not left disabled while the user answers.
    /// </summary>
    void OpenWarningDialog(string content, System.Action yesCallback, System.Action noCallback)
    {
        isBusy = false;
        dialog.dialogSet.dialogsBackground.interactable = true;
        dialog.CloseLoadingDialog();
        Singleton<FacebookManager>.Instance.OpenWarningDialog(content, yesCallback, noCallback);
    }

    void OnLoginCompleted(FacebookManager sender, bool success, string resultMessage, System.Exception ex)
    {
        isBusy = false;
        Singleton<AnalyticsEventReporter>.Instance.FacebookLoginSuccess("Settings");
        dialog.dialogSet.dialogsBackground.interactable = true;
        RaisePropertyChanged();
    }

    /// <summary>
    /// After the service logout, the change event lets the view show the logged-out state.
    /// </summary>
    private void DoFacebookLogOut()
    {
        isBusy = false;
        ApiHandleService<FacebookService>.Instance.FacebookLogout();
        dialog.dialogSet.dialogsBackground.interactable = true;
        RaisePropertyChanged();
    }

    public void OnHelpButton()
    {
        if (isBusy)
            return;
    }

    private void RaisePropertyChanged()
    {
        // Does nothing when no listener is subscribed.
        if (OnPropertyChanged != null)
            OnPropertyChanged(this);
    }
    #endregion

    public void OnResetIdButton()
    {
        // Clearing the stored Facebook ID also makes IsFacebookLoggedIn report false.
        ClientSetting.Instance.InitialFacebookID = "";
        ClientSetting.Instance.InitialUUID = -1;
        Singleton<NetworkUIManager>.Instance.Restart();
    }
}

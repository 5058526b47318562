using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script that controls the main Clan UI button sprite and open/close clan dialogs
/// </summary>
/// 
public class ClanUIManager : MonoBehaviour
{
    /// <summary>
    /// Handlers take no arguments; subscribers learn only that the user has just joined a clan.
    /// </summary>
    public delegate void JoinedClanHandler();
    public event JoinedClanHandler JoinedClanEvent;

    private ClanTabDialog clanTabDialog;

    public Image clanButtonImage;
    public Text clanText;
    /// <summary>
    /// Starts at -1 so the first ChangeClanButton call always differs and sets the sprite, since a
    /// real flag is 0 or more.
    /// </summary>
    private int currentClanFlag = -1; // The current flag of the user's clan or -1 if not on a clan

    /// <summary>
    /// Raised when the user joins the clan
    /// </summary>
    private void OnJoinedClan()
    {
        if (JoinedClanEvent != null)
            JoinedClanEvent();
    }

    /// <summary>
    /// Builds the clan button, sets the onClick event and connects to the global clan changed state event
    /// </summary>
    void Start()
    {
        ChangeClanButton();

        if(!ApiHandleService<ClanService>.Instance.IsClanUnlocked)
        {
            if(clanText != null)
                clanText.text = string.Format(Util.GetWord("clan_unlocked_at", "Unlocked at {0}") , ApiHandleService<ClanService>.Instance.LevelUnlockClan);
        }
        else
        {
            // hide clan button
            if(clanText != null)
                clanText.gameObject.SetActive(false);
            
            // Shown once per install: the saved flag stops the dialog reappearing, and it only
            // appears after the last tutorial lesson is finished.
            if (!ClientSetting.Instance.WasClanUnlocked
                && ApiHandleService<TutorialService>.Instance.IsLessonFinished(GameConfig.Instance.LastTutorialId))
            {
                LondonClanUnlockedDialog dialog = LondonClanUnlockedDialog.Init();
                dialog.content.text = Util.GetWord("clan_unlocked", "Clans are now unlocked!");
                dialog.Show();
                ClientSetting.Instance.WasClanUnlocked = true;
            }
        }
        // Subscribed after the first ChangeClanButton so the button is already drawn; OnDestroy
        // removes the handler so the service keeps no reference to a destroyed object.
        ApiHandleService<ClanService>.Instance.ChangedStateEvent += ChangeClanButton;
    }

    void OnDestroy()
    {
        ApiHandleService<ClanService>.Instance.ChangedStateEvent -= ChangeClanButton;
    }

    /// <summary>
    /// Used for closing all clan dialogs
    /// </summary>
    public void CloseClanWindow()
    {
        if (clanTabDialog != null)
            clanTabDialog.CloseAllDialogs();
    }

    /// <summary>
    /// Opens the ClanTabDialog which serves as a basis for all other clan dialogs
    /// </summary>
    public void OpenClanWindow()
    {
        Singleton<SoundManager>.Instance.PlayFx("Positive", 1, 1);

        // A fresh dialog is created on every open, and clanTabDialog always points at the latest
        // one, which CloseClanWindow then closes.
        clanTabDialog = ClanTabDialog.Init();

        // Having a clan ID means a member: show a loader, hide tabs 0 and 2, and load clan data
        // before choosing tab 1.
        if (!string.IsNullOrEmpty(BaseUserService.ClanID))
        {
            clanTabDialog.OpenLoadingDialog("LondonLoader");
            clanTabDialog.Show();
            clanTabDialog.HideButtons(0, 2);
            ApiHandleService<ClanService>.Instance.GetMyClanInfo(BaseUserService.ClanID, () =>
            {
                clanTabDialog.SetInitialTab(1);
                clanTabDialog.CloseLoadingDialog();
            }, () =>
            {
                clanTabDialog.CloseLoadingDialog();
                Singleton<InGameNotificationManager>.Instance.ShowMessage(ApiHandleService<ClanService>.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
                clanTabDialog.CloseAllDialogs();
            });
   
        }
        else
        {
            // Only the no-clan path listens for joins; members have nothing to join.
            clanTabDialog.JoinedClanEvent += OnJoinedClan;
            clanTabDialog.Show();
            clanTabDialog.HideButtons(1);
            clanTabDialog.SetInitialTab(0);
        }
    }

    /// <summary>
    /// Used for accepting a join request
    /// </summary>
    /// <param name="uuid">The Uuid of the user that wants to join the clan</param>
    /// <param name="timestamp">The timestamp that the user requested to join</param>
    public void AcceptJoinRequest(string uuid, string timestamp)
    {
        ApiHandleService<ClanService>.Instance.AcceptJoinRequest(uuid, timestamp, () =>
            {
                ConsoleLog.Log("Join request accepted with success!");
            }, 
            () =>
            {
                 // An already-in-a-clan error gets its own localized text; other errors show the
                 // server message as is.
                 if(ApiHandleService<ClanService>.Instance.CurrentErrorCode == ApiHandleService<ClanService>.Instance.userAlreadyHasClanErrorCode)
                      Singleton<InGameNotificationManager>.Instance.ShowMessage(Util.GetWord("user_in_other_clan_error", "User is already in another Clan!"), InGameNotificationManager.MessageColor.Red);
                 else
                      Singleton<InGameNotificationManager>.Instance.ShowMessage(ApiHandleService<ClanService>.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
                // Chat is reloaded on failure, presumably so the request message reflects the
                // server's current state.
                ChatManager.Instance.RaiseReloadChat (BaseUserService.ClanID);
            }
        );
    }

    /// <summary>
    /// Used for rejecting a join request
    /// </summary>
    /// <param name="uuid">The Uuid of the user that wants to join the clan</param>
    public void RejectJoinRequest(string uuid, string timestamp)
    {
        ApiHandleService<ClanService>.Instance.RejectJoinRequest(uuid, timestamp, () =>
        {
            ConsoleLog.Log("Join request rejected with success!");
        }, 
            () =>
        {
            Singleton<InGameNotificationManager>.Instance.ShowMessage(ApiHandleService<ClanService>.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
            ChatManager.Instance.RaiseReloadChat (BaseUserService.ClanID);
        });
    }

    /// <summary>
    /// Changes the clan image on top of the clan button if my clan has changed
    /// </summary>
    public void ChangeClanButton()
    {
        // 0 means no clan and maps to the "no flag" sprite.
        int flag = 0;

        if (ApiHandleService<ClanService>.Instance.MyClan != null)
            flag = int.Parse(ApiHandleService<ClanService>.Instance.MyClan.clan_logo);

        // Sprite is only swapped on a real change, so repeated state events with the same flag
        // cost nothing.
        if (flag != currentClanFlag)
        {
            currentClanFlag = flag;
            if (clanButtonImage != null)
            {
                clanButtonImage.sprite = ClanUtils.GetBadgeSpriteByIndex(currentClanFlag);
            }
        }
    }
}

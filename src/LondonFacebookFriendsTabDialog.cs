/*
 * Tab-based variant of the friends dialog that takes the base class's UI fields from two tab
 * objects. During tab setup it looks up the invite tab and the friend list tab, subscribes the
 * inherited handlers to their events and copies their widget references into the inherited fields.
 * OnDestroy unsubscribes the same handlers. On each show it resets select-all and switches to the
 * loading panel. In test mode it then builds and shows the invite list directly; otherwise it
 * continues through OnFacebookInitialFinish, initializing the Facebook helper first if needed.
 */
using UnityEngine;
using UnityEngine.UI;

public class LondonFacebookFriendsTabDialog : LondonFriendsDialog
{
    private LondonTabInviteAllFriends inviteAllFriendsTab;
    private LondonTabFriendsList friendListTab;

    public static LondonFacebookFriendsTabDialog Init()
    {
        var dialog = InfinityDialogAbstractClass.Init<LondonFacebookFriendsTabDialog>("LondonSimpleDarkDialog", "FacebookFriendsTabDialog");
        return dialog;
    }

    public override void InitializeDialog()
    {
        base.InitializeDialog();
        SetOnShowingAction(delegate
        {
            FinishTabsLoading();
        });
    }

    private void InitializeFriendsInviteTab()
    {
        // Every field assigned here is inherited, so the base dialog's invite logic works on the
        // tab's widgets.
        pnlFacebookLogin = inviteAllFriendsTab.pnlFacebookLogin;
        inviteFriends = inviteAllFriendsTab.inviteFriends;

        loading = inviteAllFriendsTab.loading;

        friendListParent = inviteAllFriendsTab.friendListParent;
        btnSelectAll = inviteAllFriendsTab.btnSelectAll;
        txtSelectedCount = inviteAllFriendsTab.txtSelectedCount;
        txtFooter = inviteAllFriendsTab.txtFooter;

        txtTotalPrizeInvite = inviteAllFriendsTab.txtTotalPrizeInvite;
        txtJoined = inviteAllFriendsTab.txtJoined;
        txtInvited = inviteAllFriendsTab.txtInvited;
        progressInvited1 = inviteAllFriendsTab.progressInvited1;
        progressInvited2 = inviteAllFriendsTab.progressInvited2;
        progressInvited3 = inviteAllFriendsTab.progressInvited3;
        progressJoined1 = inviteAllFriendsTab.progressJoined1;
        progressJoined2 = inviteAllFriendsTab.progressJoined2;
        progressJoined3 = inviteAllFriendsTab.progressJoined3;

        // The invite prize comes from the game config rather than from the tab.
        prizeInvite = GameConfig.Instance.FacebookInviteReward;

        friendsInviteLoopScroll = inviteAllFriendsTab.friendsInviteScroll;
    }

    private void InitializeFriendsListTab()
    {
        friendsGamersListItems = friendListTab.friendsGamersListItems;

        friendPlayerListParent = friendListTab.friendPlayerListParent;
        friendPlayerInviteItemPrefab = friendListTab.friendPlayerInviteItemPrefab;
        friendPlayerItemPrefab = friendListTab.friendPlayerItemPrefab;
        friendPlayerLoginFacebookDummyContainer = friendListTab.friendPlayerLoginFacebookDummyContainer;
        friendPlayerFooter = friendListTab.friendPlayerFooter;
        friendPlayerMainContainer = friendListTab.friendPlayerMainContainer;

        // The item prefabs live in the tab and are deactivated so the templates themselves stay
        // hidden.
        friendPlayerItemPrefab.SetActive(false);
        friendPlayerInviteItemPrefab.SetActive(false);
    }

    private void FinishTabsLoading()
    {
        // Runs on every show, before the loading panel appears.
        SelectAllInvitableFriendsButton sai = btnSelectAll.GetComponent<SelectAllInvitableFriendsButton>();
        sai.ShowSelectNone();

        SetPanelShow(LondonFriendsDialog.ShowStatus.Loading);

        // The test path skips Facebook entirely and calls ShowInviteList with an empty string.
        if (isTest)
        {
            InitialInviteFriendObjAllList();
            ShowInviteList("");
        }
        else if (Singleton<FacebookHelper>.Instance.IsInitialized())
        {
            // When the helper is already initialized, the finish handler runs at once with true;
            // otherwise the helper calls it when its initialization finishes.
            OnFacebookInitialFinish(true);
        }
        else
        {
            Singleton<FacebookHelper>.Instance.Initial(OnFacebookInitialFinish);
        }
    }

    public override void InitializeTabDialog()
    {
        base.InitializeTabDialog();
        // The tabs are looked up only after the base tab setup has run.
        InitializeFriendsDialog();
    }

    private void InitializeFriendsDialog()
    {
        inviteAllFriendsTab = this.GetTab<LondonTabInviteAllFriends>();
        // Both tabs send their login click to the same DoFacebookLogin handler.
        inviteAllFriendsTab.FacebookLoginClick += DoFacebookLogin;
        inviteAllFriendsTab.SelectAllClick += DoSelectAll;
        inviteAllFriendsTab.FBLogoutClick += DoFacebookLogOut;
        inviteAllFriendsTab.SearchFriendValueChange += DoFilterData;
        inviteAllFriendsTab.FriendToggleClick += OnToggleFriendChange;
        inviteAllFriendsTab.InviteClick += DoInviteFriend;
        InitializeFriendsInviteTab();

        friendListTab = this.GetTab<LondonTabFriendsList>();
        friendListTab.SendStaminaClick += DoSendStamina;
        friendListTab.FacebookLoginClick += DoFacebookLogin;
        InitializeFriendsListTab();
    }

    private void OnDestroy()
    {
        // Both tabs are assigned in InitializeFriendsDialog, so a non-null invite tab means setup
        // ran. If setup never ran, there is nothing to unsubscribe.
        if (inviteAllFriendsTab != null)
        {
            inviteAllFriendsTab.FacebookLoginClick -= DoFacebookLogin;
            inviteAllFriendsTab.SelectAllClick -= DoSelectAll;
            inviteAllFriendsTab.FBLogoutClick -= DoFacebookLogOut;
            inviteAllFriendsTab.SearchFriendValueChange -= DoFilterData;
            inviteAllFriendsTab.FriendToggleClick -= OnToggleFriendChange;
            inviteAllFriendsTab.InviteClick -= DoInviteFriend;
            friendListTab.SendStaminaClick -= DoSendStamina;
            friendListTab.FacebookLoginClick -= DoFacebookLogin;
        }
    }
}

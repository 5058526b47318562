/// <summary>
/// Clan dialog that wires the create, join and clan info tabs to ClanService calls.
/// InitializeTabDialog subscribes its handlers to the tabs' events and stores the create and info
/// tabs, which later handlers use, so it must run before any of them. Most server actions follow
/// the same path: open the loader, call ClanService with success and error callbacks, close the
/// loader, and on error show ClanService.currentErrorMessage in red. A successful create or open
/// join raises JoinedClanEvent before closing every dialog, while role changes and kicks only
/// refresh the info tab from MyClan.
/// </summary>
public class ClanTabDialog : TabBaseDialogClass 
{
	public delegate void JoinedClanHandler();
	/// <summary>
	/// Raised after a clan is created or an open clan is joined, just before CloseAllDialogs.
	/// </summary>
	public event JoinedClanHandler JoinedClanEvent;

	private TabCreateClanUI createClanTab;
	private TabClanInfoUI clanInfoTab;

	public static ClanTabDialog Init() 
	{
		return InfinityDialogAbstractClass.Init<ClanTabDialog> ("LondonSimpleDarkDialog", "DarkClanTabDialog");
	}
	
	public void CreateClan(ClanVO clanInfo) 
	{
		long price = ClanService.Instance.ClanCreatePrice;
		
		// Only a balance below the price is refused. A balance equal to the price passes; for
		// example, 500 coins against a price of 500 is allowed.
		if (BaseUserService.GetSoftCurrency() < price)
		{
			InGameNotificationManager.Instance.ShowMessage(Util.GetWord("not_enough_sc_create_clan", "You don't have enough coins to create a clan!"), InGameNotificationManager.MessageColor.Red);
		}
		else
		{
			LondonCreateClanConfirmation dialog = LondonCreateClanConfirmation.Init(string.Empty);
			dialog.content.text = Util.GetWord("create_clan_confirmation", "Create your Clan for");
			dialog.title.text = Util.GetWord("create_clan_confirmation_title", "Are you sure?");
			dialog.SetButton(dialog.yesButton, () =>
			             {
				dialog.Back();
				OpenLoadingDialog("LondonLoader");
				// The create button stays disabled while the request runs and is re-enabled only
				// on error, which blocks a second submission.
				createClanTab.DisableButton();
				
				ClanService.Instance.CreateClan(clanInfo, 
				                                ()=> //Success
				                                {
					CloseLoadingDialog();

					if(JoinedClanEvent != null)
					{
						JoinedClanEvent();
					}
					
					CloseAllDialogs();
				},
				                                ()=> //Error
				                                {
					CloseLoadingDialog();
					InGameNotificationManager.Instance.ShowMessage(ClanService.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
					createClanTab.EnableButton();
				});
				
			}, Util.GetWord("create_clan_yes", "Create"));
			dialog.SetButton(dialog.noButton, () =>
			             {
				dialog.Back();
			}, Util.GetWord("create_clan_no", "Cancel"));
			dialog.priceText.text = ClanService.Instance.ClanCreatePrice.ToString();
			dialog.Show();
		}
	}

	public void JoinClan(ClanVO clanVO)
	{
		OpenLoadingDialog("LondonLoader");

		// Open clans are joined at once; invite-only clans send a request. Any other clan type
		// sends nothing and closes the loading dialog.
		if(clanVO.clan_type_enum == ClanType.Open)
		{
			// On success this raises JoinedClanEvent and closes every dialog. On failure it also
			// closes every dialog but raises nothing.
			ClanService.Instance.JoinClanImmediately(clanVO, 
			                                         () => {//Success callback
				InGameNotificationManager.Instance.ShowMessage(string.Format(Util.GetWord("join_immediately_feedback", "You are now a member of clan {0}!"), clanVO.clan_name), InGameNotificationManager.MessageColor.White);
				CloseLoadingDialog();

				if(JoinedClanEvent != null)
				{
					JoinedClanEvent();
				}
				
				CloseAllDialogs();
			}, () => {//Error callback
				CloseLoadingDialog();
				InGameNotificationManager.Instance.ShowMessage(ClanService.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
				CloseAllDialogs();
			});
		}
		else if(clanVO.clan_type_enum == ClanType.InviteOnly)
		{
			// A sent request only shows a notice and leaves the dialogs open. A failure closes
			// them all.
			ClanService.Instance.JoinClanRequest(clanVO, () => {//Success callback
				CloseLoadingDialog();
				InGameNotificationManager.Instance.ShowMessage(Util.GetWord("join_request_sent", "Join request sent successfully"), InGameNotificationManager.MessageColor.White);
			}, () => {//Error callback
				CloseLoadingDialog();
				InGameNotificationManager.Instance.ShowMessage(ClanService.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
				CloseAllDialogs();
			});
		}
		else
		{
			CloseLoadingDialog();
		}
	}

	public void EditClan(ClanVO clanVO)
	{
		OpenLoadingDialog("LondonLoader");
		
		ClanService.Instance.EditClan(clanVO, () => {//Success callback
			// On success the info tab is rebuilt from ClanService.MyClan, and then the dialog set
			// steps back once.
			this.clanInfoTab.SetupClanData(ClanService.Instance.MyClan);
			this.dialogSet.Back();
			CloseLoadingDialog();
		}, () => {//Error callback
			InGameNotificationManager.Instance.ShowMessage(ClanService.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
			CloseLoadingDialog();
		});
	}

	public override void InitializeTabDialog ()
	{
		base.InitializeTabDialog();
		InitializeClanFunctions();
	}

	private void InitializeClanFunctions()
	{
		// These tabs are stored in fields because CreateClan and the member handlers use them
		// later.
		this.createClanTab = this.GetTab<TabCreateClanUI>();
		this.createClanTab.CreateClanEvent += CreateClan;

		TabJoinClanUI joinClanUI = this.GetTab<TabJoinClanUI>();

		joinClanUI.JoinClanEvent += JoinClan;
		joinClanUI.ShowProfileEvent += ShowProfileDialog;

		this.clanInfoTab = this.GetTab<TabClanInfoUI>();
		this.clanInfoTab.EditClanEvent += EditClan;
		this.clanInfoTab.LeaveClanEvent += LeaveClanConfirmation;
		this.clanInfoTab.ViewProfileEvent += ShowProfileDialog;
		this.clanInfoTab.PromoteMemberEvent += PromoteMemberConfirmation;
		this.clanInfoTab.DemoteMemberEvent += DemoteMemberConfirmation;
		this.clanInfoTab.KickOutMemberEvent += KickOutMemberConfirmation;

		// Clan data is loaded only when the player has a clan ID; otherwise the info tab is left
		// unset.
		if(!string.IsNullOrEmpty(BaseUserService.ClanID))
		{
			this.clanInfoTab.SetupClanData(ClanService.Instance.MyClan);
		}
	}

	private void LeaveClanConfirmation()
	{
		// Leaving goes through a confirmation modal first, and LeaveClan runs only from its
		// confirm callback.
		LondonRibbonDialog.OpenConfirmationModal(Util.GetWord("leave_clan_confirmation_text", "Are you sure?"), 
		                                         () =>
		{ 
			LeaveClan(); 
		});
	}

	private void LeaveClan()
	{
		OpenLoadingDialog("LondonLoader");

		// On success, leaving closes every dialog without showing a notice or raising
		// JoinedClanEvent.
		ClanService.Instance.LeaveClan(()=>
		                               {
			CloseLoadingDialog();
			CloseAllDialogs();
		},()=>
		               {
			CloseLoadingDialog();
			InGameNotificationManager.Instance.ShowMessage(ClanService.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
		});
	}

	private void ShowProfileDialog(ClanMemberVO clanMember)
	{
		SoundManager.Instance.PlayFx("Positive", 1.0f, 1.0f);

		// The profile opens inside the same dialog set, keyed by the member's uuid.
		LondonProfileDialog profileDialog = LondonProfileDialog.Init(this.dialogSet, clanMember.uuid);
		profileDialog.Show();
	}

	private void PromoteMemberConfirmation(ClanMemberVO clanMember)
	{
		// Promotion subtracts one from the role ID, so lower IDs rank higher here; for example, a
		// member with ID 3 would move to 2. When the new ID equals Leader, the leader warning is
		// appended.
		int newRoleID = (int) clanMember.memberRole.roleID - 1;
		// The role name is looked up under "clan_role_" plus the new ID, the same key pattern the
		// member rows use.
		string confirmationMessage = string.Format(Util.GetWord("promotion_confirmation_text", "Promote {0} to {1}?"),clanMember.username, Util.GetWord("clan_role_" + newRoleID, string.Empty));

		if(newRoleID == (int) ClanMemberRole.ROLE_ID.Leader)
		{
			//Add leader warning at the end
			confirmationMessage = confirmationMessage + "\n" + Util.GetWord("leader_warning_text", "You will quit being the leader.");
		}

		LondonRibbonDialog.OpenConfirmationModal(confirmationMessage, 
		                                         () =>
		{ 
			ChangeMemberRole(clanMember, newRoleID);
		});
	}

	private void DemoteMemberConfirmation(ClanMemberVO clanMember)
	{
		// Demotion adds one to the role ID, the opposite direction to PromoteMemberConfirmation;
		// for example, ID 2 becomes 3.
		int newRoleID = (int) clanMember.memberRole.roleID + 1;
		string confirmationMessage = string.Format(Util.GetWord("demotion_confirmation_text", "Demote {0} to {1}?"),clanMember.username, Util.GetWord("clan_role_" + newRoleID, string.Empty));

		LondonRibbonDialog.OpenConfirmationModal(confirmationMessage, 
		                                         () =>
		                                         { 
			ChangeMemberRole(clanMember, newRoleID);
		});
	}

	private void KickOutMemberConfirmation(ClanMemberVO clanMember)
	{
		LondonRibbonDialog.OpenConfirmationModal(string.Format(Util.GetWord("kick_out_confimation_text", "Kick {0} from the clan?"), clanMember.username), 
		                                         () =>
		                                         { 
			// The member is identified to ClanService by the uuid as a string.
			KickOutMember(clanMember.uuid.ToString());
		});
	}

	private void KickOutMember(string memberID)
	{
		OpenLoadingDialog("LondonLoader");
		
		ClanService.Instance.KickFromClan(memberID, () => {//Success callback
			this.clanInfoTab.SetupClanData(ClanService.Instance.MyClan);
			CloseLoadingDialog();
		}, () => {//Error callback
			InGameNotificationManager.Instance.ShowMessage(ClanService.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
			CloseLoadingDialog();
		});
	}
	
	private void ChangeMemberRole(ClanMemberVO clanMember, int newRoleID)
	{
		OpenLoadingDialog("LondonLoader");
		
		// The current and new role IDs are sent along with the member's uuid string and username.
		// On success the info tab is rebuilt from MyClan.
		ClanService.Instance.ChangeMemberRole(clanMember.uuid.ToString(), (int)clanMember.memberRole.roleID, 
		                                      newRoleID, clanMember.username, () => {//Success callback
			this.clanInfoTab.SetupClanData(ClanService.Instance.MyClan);
			CloseLoadingDialog();
		}, () => {//Error callback
			CloseLoadingDialog();
			InGameNotificationManager.Instance.ShowMessage(ClanService.Instance.currentErrorMessage, InGameNotificationManager.MessageColor.Red);
		});
	}
}

/*
 * Fills one clan's info tab from a ClanVO and forwards the user's actions as events. SetupClanData
 * writes the texts and badge, rewires the buttons, picks which of join, leave and edit are shown
 * from the user's clan membership and role, and rebuilds the member list. Each member entry opens
 * a single shared context menu, and the menu's actions come back out through this class's member
 * events. SetupClanData stores the clan in clanInfo, so it must run before any button click or
 * context menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

/// <summary>
/// Script for the clan information in the MyClan Dialog
/// </summary>
public class TabClanInfoUI : TabContent
{
	#region Labels
	public Text totalTrophiesLabel;
	public Text membersLabel;
	public Text clanTypeLabel;
	public Text requiredTrophiesLabel;
	public Text clanTagLabel;
	public Text editButtonLabel;
	public Text leaveButtonLabel;
	public Text joinButtonLabel;
    #endregion

    #region UI Elements
    public Text clanName;
	public Text totalTrophyNumber;
	public Text memberNumber;
	public Text clanType;
	public Text clanTrophyRequirement;
	public Text clanTag;
	public Text clanDescription;
	public Image clanBadge;
    public Button editButton;
    public Button leaveButton;
    public Button joinButton;
    #endregion

    #region Members list
    public ClanMemberUIEntry clanMemberEntryModel;
	public RectTransform membersList;
    private ClanMemberContextMenu contextMenu;

    public delegate void LeaveClanHandler();
    public event LeaveClanHandler LeaveClanEvent;

    public delegate void ClanProfileHandler(ClanVO clan);
    public event ClanProfileHandler EditClanEvent;
    public event ClanProfileHandler JoinClanEvent;

    public delegate void ClanMemberHandler(ClanMemberVO clanMember);
    public event ClanMemberHandler ViewProfileEvent;
    public event ClanMemberHandler PromoteMemberEvent;
    public event ClanMemberHandler DemoteMemberEvent;
    public event ClanMemberHandler KickOutMemberEvent;
    #endregion

    /// <summary>
    /// Set only by SetupClanData. The edit and join handlers and CreateClanMemberContextMenu read
    /// it; before that first call it is null, and clanInfo.id would throw.
    /// </summary>
    ClanVO clanInfo;


    /// <summary>
    /// Used to setup the UI for the clan information
    /// </summary>
    void SetupTexts()
	{
		totalTrophiesLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("clan_info_trophy_total");
		membersLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("clan_info_members");
		clanTypeLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("clan_info_type");
		requiredTrophiesLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("clan_info_required_trophies");
		clanTagLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("clan_info_tag");
		editButtonLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("my_clan_edit");
		leaveButtonLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords ("my_clan_leave");
        joinButtonLabel.text = CSharpSingleton<GameWordService>.Instance.GameWords("clan_info_join");
    }

    /// <summary>
    /// Used to setup the clan information with the initial data of the clan as received from the server
    /// </summary>
    /// <param name="clan">The ClanVO that contains the clan data</param>
    public void SetupClanData(ClanVO clan)
	{
		SetupTexts();

        clanInfo = clan;

        clanName.text = clan.clan_name;
		// Appending string.Empty turns the numeric total into its text form.
		totalTrophyNumber.text = clan.GetTotalTrophyPoints() + string.Empty;
		// Shows count over capacity, for example "12/50" when GetMemberNumber gives "12" and
		// MaxClanMembers is 50.
		memberNumber.text = clan.GetMemberNumber() + "/" + ApiHandleService<ClanService>.Instance.MaxClanMembers;
        // The word key comes from the enum's integer value, for example "clan_type_0".
        // TabCreateClanUI builds its keys the same way.
        clanType.text = CSharpSingleton<GameWordService>.Instance.GameWords ("clan_type_" + (int)clan.clan_type_enum);
        clanTrophyRequirement.text = clan.clan_trophy_requirement_number.ToString();
		clanBadge.sprite = ClanUtils.GetBadgeSpriteByIndex(clan.clan_logo);
		clanTag.text = "#" + clan.id;
		clanDescription.text = clan.clan_description;

        // Listeners are cleared before they are added, so calling SetupClanData again for another
        // clan doesn't stack handlers that would fire each event more than once.
        leaveButton.onClick.RemoveAllListeners();
        editButton.onClick.RemoveAllListeners();
        joinButton.onClick.RemoveAllListeners();

        leaveButton.onClick.AddListener(LeaveClanButtonClick);
        editButton.onClick.AddListener(EditClanButtonClick);
        joinButton.onClick.AddListener(JoinClanButtonClick);

        // User isn't part of any clan
        if (BaseUserService.ClanID == null)
        {
            leaveButton.gameObject.SetActive(false);
            editButton.gameObject.SetActive(false);
            joinButton.gameObject.SetActive(true);

            // All four conditions must hold. For example, a user with 900 trophies gets a disabled
            // button on a clan that requires 1000, and so does a user viewing an invite-only clan
            // whose id is already in waitingRequestClanIDs.
            bool isJoinValid = (clan.clan_type_enum != ClanType.Closed &&
                                UserService.Instance.GetTrophyPoints() >= clan.clan_trophy_requirement_number &&
                                int.Parse(clan.GetMemberNumber()) < ApiHandleService<ClanService>.Instance.MaxClanMembers &&
                                !(clan.clan_type_enum == ClanType.InviteOnly && ApiHandleService<ClanService>.Instance.waitingRequestClanIDs.Contains(clan.id)));
            joinButton.interactable = isJoinValid;
        }
        else // User is part of a clan
        {
            joinButton.gameObject.SetActive(false);

            // If viewing the info of another clan
            if (BaseUserService.ClanID != clan.id)
            {
                leaveButton.gameObject.SetActive(false);
                editButton.gameObject.SetActive(false);
            }
            else
            {
                // On the user's own clan, the edit button appears only if the member role grants
                // edit permissions; leave is always shown.
                editButton.gameObject.SetActive(ApiHandleService<ClanService>.Instance.MyClanMember.memberRole.GetEditPermissions());
                leaveButton.gameObject.SetActive(true);
            }
        }
        // ToList makes a separate list, so the sort in LoadMemberList doesn't touch the
        // dictionary.
        LoadMemberList(clan.clanMemberDictionary.Values.ToList());
    }

    /// <summary>
    /// Fills the member list with the clan member information
    /// </summary>
    private void LoadMemberList(List<ClanMemberVO> members)
	{
		EraseList(membersList);

		// Sort the list by trophies, highest first.
		members.Sort((x, y) => y.trophies.CompareTo(x.trophies));

		for (int i = 0; i < members.Count; i++)
		{
			ClanMemberUIEntry entry = Instantiate(clanMemberEntryModel);
			ClanMemberVO member = members[i];

			// SetParent keeps the world transform by default, which can change the local scale
			// under a scaled parent. The scale is reset from the model two lines below for that
			// reason.
			entry.transform.SetParent(membersList);
			// i is the member's position after sorting, so 0 is the member with the most trophies.
			entry.SetupInfo(member, i);
			entry.transform.localScale = clanMemberEntryModel.transform.localScale;
			
			// entry and member are declared inside the loop body, so each closure captures its own
			// copy and not the last iteration's.
			entry.GetComponent<Button>().onClick.AddListener(()
				=> { CreateClanMemberContextMenu(entry.GetComponent<RectTransform>(), this.transform, member); });
		}
	}

	private void CreateClanMemberContextMenu(RectTransform entry, Transform parent, ClanMemberVO targetMember)
	{
		// Only one context menu exists at a time; opening another destroys the previous one.
		if (contextMenu != null)
			Destroy(contextMenu.gameObject);
		
        GameObject gobj = Singleton<PrefabManager>.Instance.GetPrefabInstanceByName("ClanMemberContextMenu");
        contextMenu = gobj.GetComponent<ClanMemberContextMenu>();
		contextMenu.SetPosition(entry, parent);

		// The lambdas read this class's event fields when they run, not when they are attached, so
		// handlers added later are still reached.
		contextMenu.ViewProfileEvent += clanMember => { RaiseClanMemberEvent(ViewProfileEvent, clanMember); };
		contextMenu.PromoteMemberEvent += clanMember => { RaiseClanMemberEvent(PromoteMemberEvent, clanMember); };
		contextMenu.DemoteMemberEvent += clanMember => { RaiseClanMemberEvent(DemoteMemberEvent, clanMember); };
		contextMenu.KickOutMemberEvent += clanMember => { RaiseClanMemberEvent(KickOutMemberEvent, clanMember); };

        // On the user's own clan, the menu is filled using the viewer's role. For another clan, it
        // receives only the target member.
        if (clanInfo.id == BaseUserService.ClanID)
            contextMenu.FillMenu(ApiHandleService<ClanService>.Instance.MyClanMember.memberRole, targetMember);
        else // viewing the info of another clan
            contextMenu.FillMenu(targetMember);
    }

	private string GetTotalTrophyNumber(List<ClanMemberVO> members)
	{
		int trophyNumber = 0;
		// An empty list returns "0".
		foreach (ClanMemberVO member in members)
		{
			trophyNumber += member.trophies;
		}

		return trophyNumber.ToString();
	}

	public void EditClanButtonClick()
	{
        // Opens the create dialog in edit mode inside the same dialogSet. Its EditClanEvent is
        // relayed outward through OnEditClan.
        TabCreateClanUI dialog = InfinityDialogAbstractClass.Init<TabCreateClanUI>(AppConfig.Instance.DialogSettings.simpleDialog, dialogSet, "TabCreateClan");
        dialog.SetupEditClan(clanInfo);
        dialog.EditClanEvent += OnEditClan;
		dialog.Show();
        dialog.title.text = Util.GetWord("edit_clan_title", string.Empty);        
	}

    void OnEditClan(ClanVO editedClan)
    {
        if (EditClanEvent != null)
            EditClanEvent(editedClan);
    }

    public void LeaveClanButtonClick()
	{
        if (LeaveClanEvent != null)
            LeaveClanEvent();        
	}

    public void JoinClanButtonClick()
    {
        if (JoinClanEvent != null)
            JoinClanEvent(clanInfo);
        // The button is disabled even when no handler is attached. It stays disabled until
        // SetupClanData runs again and recomputes it.
        joinButton.interactable = false;
    }

    public void RaiseClanMemberEvent(ClanMemberHandler memberEvent, ClanMemberVO clanMember)
	{
        // An event with no subscribers is null, so it is invoked only after this check.
        if (memberEvent != null)
            memberEvent(clanMember);

    }
}

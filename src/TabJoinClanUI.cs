/*
 * A join-clan tab. On start it sets its texts, wires the search button and requests random clans.
 * Search and random requests both end in LoadClanList, which builds one clickable entry per clan
 * in the service's received list. Clicking an entry fetches that clan's details and opens a clan
 * info dialog, whose join and profile events are passed on through this tab's own events.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
 
public class TabJoinClanUI : TabContent
{
	public delegate void JoinClanHandler(ClanVO clan);
    public event JoinClanHandler JoinClanEvent;
    public event Action<ClanMemberVO> ShowProfileEvent;

    public Text joinClanMessage;
	public Text searchClanMessage;

	public ClanInfoUIEntry clanEntryPrefab;
	public Transform clanListParent;

	public Button searchButton;
	public InputField searchInput;
	public Text noClansFoundMessage;

    public GameObject loadingIcon;

	/// <summary>
	/// loadedRandomClans is set when the random request is sent, not when it completes.
	/// isSearchingClans blocks a new search until the current search's callback runs.
	/// </summary>
	bool loadedRandomClans;
	bool isSearchingClans;


	private void Start()
	{
		SetupTexts();

		searchButton.onClick.AddListener(() => {
			SearchForClans();
		});
		GetRandomClans();
	}

	private void SetupTexts()
	{
		joinClanMessage.text = CSharpSingleton<GameWordService>.Instance.GameWords("join_clan_message");
		searchClanMessage.text = CSharpSingleton<GameWordService>.Instance.GameWords("search_clan");

		noClansFoundMessage.text = Util.GetWord("no_clans_found", "No clans were found");
		noClansFoundMessage.gameObject.SetActive(false);
	}

	private void SearchForClans()
	{
		// Repeat clicks during a search are ignored. EraseList runs on the list parent and the
		// not-found message is hidden before each new query.
		if(!isSearchingClans) {
			EraseList(clanListParent);
			noClansFoundMessage.gameObject.SetActive(false);
			isSearchingClans = true;
			string clanName = searchInput.text;

			// An empty field shows a red notice and clears the busy flag, so the player can search
			// again.
			if (String.IsNullOrEmpty(clanName)) {
				Singleton<InGameNotificationManager>.Instance.ShowMessage(
					Util.GetWord("search_field_empty", "Search field cannot be empty"),
					InGameNotificationManager.MessageColor.Red
				);
				isSearchingClans = false;
				return;
			}

			// The loading icon is hidden by LoadClanList on success and by the failure callback.
			ShowLoadingIcon();
			// The first action loads the received list and the second reports the service's error
			// message; each clears the busy flag.
			ApiHandleService<ClanService>.Instance.SearchClans(clanName, new Action[] {
				() => {
					LoadClanList();
					isSearchingClans = false;
				},
				() => {
					Singleton<InGameNotificationManager>.Instance.ShowMessage(
						ApiHandleService<ClanService>.Instance.currentErrorMessage,
						InGameNotificationManager.MessageColor.Red
					);
					ConsoleLog.LogError(ApiHandleService<ClanService>.Instance.currentErrorMessage);
					HideLoadingIcon();
					isSearchingClans = false;
				}
			});
		}
	}

	private void GetRandomClans()
	{
		ShowLoadingIcon();
		ApiHandleService<ClanService>.Instance.GetRandomClans(new Action[] {
			() => {
				LoadClanList();
			},
			() => {
				HideLoadingIcon();
				Singleton<InGameNotificationManager>.Instance.ShowMessage(
					ApiHandleService<ClanService>.Instance.currentErrorMessage,
					InGameNotificationManager.MessageColor.Red
				);
				ConsoleLog.LogError(ApiHandleService<ClanService>.Instance.currentErrorMessage);
			}
		});
		loadedRandomClans = true;
	}

	private void LoadClanInfoDialog(string clanID)
	{
		OpenLoadingDialog();
		ApiHandleService<ClanService>.Instance.GetClanInfoByID(clanID, new Action[] {
			() => {
				ShowClanInfoDialog(ApiHandleService<ClanService>.Instance.ReceivedClanInfo);
				CloseLoadingDialog();
			},
			() => {
				CloseLoadingDialog();
				Singleton<InGameNotificationManager>.Instance.ShowMessage(
					ApiHandleService<ClanService>.Instance.currentErrorMessage,
					InGameNotificationManager.MessageColor.Red
				);
				ConsoleLog.LogError(ApiHandleService<ClanService>.Instance.currentErrorMessage);
			}
		});
	}

	private void ShowClanInfoDialog(ClanVO clanInfo)
	{
		// The current dialog is hidden before the clan info dialog is created on the same dialog
		// set.
		dialogSet.GetCurrentDialog().Hide();
		TabClanInfoUI clanInfoUI = InfinityDialogAbstractClass.Init<TabClanInfoUI>("LondonSimpleDarkDialog", dialogSet, "DarkTabClanInfo");

		clanInfoUI.SetupClanData(clanInfo);
		// These subscriptions forward join and profile clicks from the info dialog to this tab's
		// listeners; with no listener attached, the forwarders do nothing.
		clanInfoUI.JoinClanEvent += OnJoinedClan;
		clanInfoUI.ViewProfileEvent += OnShowProfile;
		clanInfoUI.Show();

		clanInfoUI.title.text = CSharpSingleton<GameWordService>.Instance.GameWords("join_clan_tab_name");
	}

    void OnShowProfile(ClanMemberVO clanMember)
    {
        if (ShowProfileEvent != null)
        {
			ShowProfileEvent(clanMember);
        }
    }

    void OnJoinedClan(ClanVO clan)
    {
		if(JoinClanEvent != null) {
			JoinClanEvent(clan);
        }
    }

	private void LoadClanList()
	{
		HideLoadingIcon();

		var clanList = ApiHandleService<ClanService>.Instance.ReceivedClanList;
		if(clanList.Count == 0) {
			noClansFoundMessage.gameObject.SetActive(true);
			return;
        }
		noClansFoundMessage.gameObject.SetActive(false);
		
		// Null entries are skipped but keep their position. Each entry therefore gets its index in
		// the received list, for example 0 and 2 when index 1 is null.
		for (int i=0; i < clanList.Count; i++) {
			if (clanList[i] != null) {
				ClanInfoUIEntry clanEntry = Instantiate<ClanInfoUIEntry>(clanEntryPrefab);
				clanEntry.transform.SetParent(clanListParent);
				clanEntry.SetupInfo(clanList[i], i);
				// SetParent keeps the world scale by default, which can change the local scale, so
				// the local scale is set back to one.
				clanEntry.transform.localScale = Vector3.one;
				clanEntry.ClanEntryClickEvent += LoadClanInfoDialog;
			}
		}
	}

	private void ShowLoadingIcon()
	{
		loadingIcon.SetActive(true);
	}

	private void HideLoadingIcon()
	{
		loadingIcon.SetActive(false);
	}
}

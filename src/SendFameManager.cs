/*
 * Sends fame to those friends in a list who can receive it. It collects their uuids, subscribes a
 * one-shot handler to the fame event, shows a loader, and calls FameService.SendFame with two
 * callbacks that both close the loader. When the reply raises the event, the handler unsubscribes
 * itself. It then shows a message naming the friend if there was one receiver, or a total message
 * if there were several.
 */
using System;
using System.Collections.Generic;

public class SendFameManager : Singleton<SendFameManager>
{
	public void SendFameToFriends (List<PlayerRO> friendsGamersListItems)
	{
		List<int> lstUUIDsOfCanReceiveFame = GetFriendsUUIDWhoCanReceiveFame (friendsGamersListItems);
		// When no friend qualifies, no request is sent, no loader is shown and nothing is
		// subscribed.
		if (lstUUIDsOfCanReceiveFame.Count == 0) {
			return;
		}

		// The handler removes itself when first called; if no reward is raised it stays
		// subscribed, and a later send replaces it so it is only subscribed once.
		ApiHandleService<FameService>.Instance.OnReceiveFameForFriendHelpingEvent -= PrepareToShowGotFameDialog;
		ApiHandleService<FameService>.Instance.OnReceiveFameForFriendHelpingEvent += PrepareToShowGotFameDialog;

		var loader = LondonLoaderModal.Init ();
		loader.Show ();

		// Both callbacks close the same loader, so it is dismissed whichever one is invoked.
		ApiHandleService<FameService>.Instance.SendFame (lstUUIDsOfCanReceiveFame.ToArray (), new Action[]{ () => {
			loader.Back ();
		}, () => {
			loader.Back ();
		}});
	}

	public void SendFameToFriend (PlayerRO friend)
	{
		var lstFriends = new List<PlayerRO> ();
		lstFriends.Add (friend);
		SendFameToFriends (lstFriends);
	}

	private void PrepareToShowGotFameDialog (APISendFame.SentFameResult resultOfFameSending)
	{
		ApiHandleService<FameService>.Instance.OnReceiveFameForFriendHelpingEvent -= PrepareToShowGotFameDialog;

		// The count comes from the friend-filtered receiver list that FameService builds. For
		// example, three receivers give the total dialog, and zero give no dialog.
		if (resultOfFameSending.fame_receivers.Count == 1) {
			ShowHelpedOneFriendByFameDialog(resultOfFameSending.fame_reward, resultOfFameSending.fame_receivers[0].user.username);
		}

		if (resultOfFameSending.fame_receivers.Count > 1) {
			ShowHelpedFriendsByFameDialog(resultOfFameSending.fame_reward);
		}
	}

    private void ShowHelpedFriendsByFameDialog(int amountOfFameReward)
    {
        string title = string.Empty;
        string message = Util.GetWord("receive_fame_because_helping_to_friends", "Receive {0} fame points from helping your friends");
        message = string.Format(message, amountOfFameReward);
		SimpleMessageDialog.ShowDialog(title, message);
    }

    private void ShowHelpedOneFriendByFameDialog(int amountOfFameReward, string friendName)
    {
        string title = string.Empty;
        // The reward fills {0} and the friend's username fills {1}.
        string message = Util.GetWord("receive_fame_because_helping_to_friend", "Receive {0} fame points from helping out [{1}]");
        message = string.Format(message, amountOfFameReward, friendName);
        SimpleMessageDialog.ShowDialog(title, message);
    }

	private List<int> GetFriendsUUIDWhoCanReceiveFame (List<PlayerRO> friendsGamersListItems)
	{
		var res = new List<int> ();
		foreach (PlayerRO playerRO in friendsGamersListItems) {
			// Keeps list order; friends who fail the check are skipped without notice.
			if (playerRO.СanReceiveFame ()) {
				res.Add (playerRO.user.uuid);
			}
		}

		return res;
	}
}

/*
 * Sends fame through APISendFame and handles the reply. The player is updated from the reply. When
 * the reply carries a positive fame reward, the receiver list is replaced with the matching local
 * friend entries, each given its fame-sent date, and OnReceiveFameForFriendHelpingEvent is raised
 * with the result.
 */
using System.Collections.Generic;
using System;
using LitJson;

public class FameService : ApiHandleService<FameService>
{
	public delegate void OnReceiveFameForFriendHelpingHandler (APISendFame.SentFameResult resultOfFameSending);

	public event OnReceiveFameForFriendHelpingHandler OnReceiveFameForFriendHelpingEvent;

	public void RaiseReceiveFameForFriendHelpingEvent (APISendFame.SentFameResult resultOfFameSending)
	{
		if (OnReceiveFameForFriendHelpingEvent != null) {
			OnReceiveFameForFriendHelpingEvent (resultOfFameSending);
		}
	}

	public void SendFame (int[] uuids, System.Action[] callbacks)
	{
		#region WORK AROUND
		// requestCallbacks is a single field, so a second send made before the first reply arrives
		// replaces these callbacks.
		requestCallbacks = callbacks;
		APISendFame apiSendFame = new APISendFame (uuids, SendFameCompletedCallback);
		Singleton<NetworkManager>.Instance.Send (apiSendFame);
		#endregion
	}

	private void SendFameCompletedCallback (APIRequestClass.BackendResult backendResult, string backendData, APIRequestClass request)
	{
		// Only the success path parses the reply; the failure path does nothing here.
		ProcessBackendResponse (backendResult, backendData, () =>
		{
			ParseResponse (backendData);
		}, () =>
		{
		}, "Error on send fame item info");
	}

	private void ParseResponse (string backendData)
	{
		APISendFame.SentFameResult result = JsonMapper.ToObject<APISendFame.SentFameResult> (backendData);
		ApiHandleService<PlayerService>.Instance.player.UpdatePlayer (result);
		// With no reward, the friends' dates are left unchanged and no event is raised.
		if (result.fame_reward > 0) {
			UpdateFameSendDateAtFriendsList (result);
			RaiseReceiveFameForFriendHelpingEvent (result);
		}
	}

	private void UpdateFameSendDateAtFriendsList (APISendFame.SentFameResult result)
	{
		// Receivers not found in SocialFriendsService.Instance.friends are dropped. For example,
		// two receivers with one unknown leave a list of one, so listeners only see known friend
		// objects.
		List<PlayerRO> updatedFriendsList = new List<PlayerRO>();
		foreach (PlayerRO friendResult in result.fame_receivers) {
			PlayerRO changedFriend = SocialFriendsService.Instance.friends.Find ((PlayerRO f) => {
				return f.user.uuid == friendResult.user.uuid;
			});
			if (changedFriend != null) {
				changedFriend.fame_sent_date = friendResult.FameSentDate;
				updatedFriendsList.Add (changedFriend);
			}
		}

		result.fame_receivers = updatedFriendsList;
	}
}

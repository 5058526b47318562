/*
 * Loads another user's profile by uuid. The response is walked section by section: the user
 * section replaces profileVO, and the characters section replaces loadCharacterInventoryList.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;

public class UserProfileService : ApiHandleService<UserProfileService>
{
	public UserProfileVO profileVO = new UserProfileVO();

	public List<PlayerCharacterRO> loadCharacterInventoryList;

	public static void GetUserProfile(int uuid, Action[] callbacks)
	{
		// Callbacks are held on the shared instance, so a second request sent before the first
		// returns replaces them.
		Instance.requestCallbacks = callbacks;

		APILondonGetUserProfile request = new APILondonGetUserProfile(uuid, Instance.OnUserProfileRequestSent);
		NetworkManager.Instance.Send(request, false);
	}

	private void OnUserProfileRequestSent(APIRequestClass.BackendResult backendResult, string backendResultData, APIRequestClass request)
	{
		ProcessBackendResponse(backendResult, backendResultData, data =>
		{
			ParseProperties(data);
		}, null, "Error on user profile", true);
	}

	private void ParseProperties(JsonData jsonData)
	{
		if (jsonData["user"] != null)
		{
			// Keys are copied out so that each indexed value can be paired with its section name;
			// null values reach the parser as null strings.
			string[] keys = new string[jsonData.Count];
			jsonData.Keys.CopyTo(keys, 0);
			for (int i = 0; i < jsonData.Count; i++)
			{
				string subData = null;
				if (jsonData[i] != null)
				{
					subData = jsonData[i].ToJson();
				}
				ParseProfileData(keys[i], subData);
			}
		}
	}

	private void ParseProfileData(string section, string data)
	{
		// Sections other than user and characters are ignored.
		switch (section)
		{
			case "user":
				profileVO = JsonMapper.ToObject<UserProfileVO>(data);
				break;
			case "characters":
				loadCharacterInventoryList = JsonMapper.ToObject<List<PlayerCharacterRO>>(data);
				break;
		}
	}
}

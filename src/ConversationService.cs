/*
 * Loads conversation lines from CMS data and plays them in a dialog built from a prefab. Init
 * parses each CMS entry into a ConversationSpeechVO and drops entries that have no id or no
 * message text. StartConversation gathers every line that shares an id, sorts the lines by
 * speech_index, creates the canvas and hands the lines to its controller. Only one conversation
 * runs at a time. When a request is refused, the caller's callback runs at once; otherwise it runs
 * through OnConversationEnded when the controller finishes.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ConversationSpeechVO
{
	public string conversation_id;
	public Dictionary<string, string> messages = new Dictionary<string, string>();
	public int speech_index;
	public string character_cms_id;
	public CharacterPositionEnum position;
	public enum CharacterPositionEnum { Left, Right }

	/// <summary>
	/// Looks up the text for the current locale; when that key is missing or its text is empty, it
	/// falls back to the first stored value, or to null when there are no messages.
	/// </summary>
	public string GetMessage()
	{
		string result = null;
		string currentLanguage = ClientSetting.Instance.GetGameLocale();
		if (messages.ContainsKey(currentLanguage))
		{
			result = messages[currentLanguage];
		}
		if (string.IsNullOrEmpty(result))
		{
			result = messages.Values.FirstOrDefault();
		}
		return result;
	}

	/// <summary>
	/// Known keys fill fields, and every other key is treated as a language code and lowercased.
	/// When two keys differ only by case, for example "EN" followed by "en", the first value is
	/// kept. The result is null when conversation_id or all messages are missing.
	/// </summary>
	public static ConversationSpeechVO Parse(JsonData jsonData)
	{
		var vo = new ConversationSpeechVO();
		foreach (var key in jsonData.Keys)
		{
			switch (key)
			{
				case "conversation_id":
					vo.conversation_id = jsonData["conversation_id"].ToString();
					break;
				case "speech_index":
					vo.speech_index = (int)jsonData["speech_index"];
					break;
				case "character_cms_id":
					vo.character_cms_id = jsonData["character_cms_id"].ToString();
					break;
				case "position":
					vo.position = (CharacterPositionEnum)(int)jsonData["position"];
					break;
				default:
					if (vo.messages.ContainsKey(key.ToLower()))
						break;
					vo.messages.Add(key.ToLower(), jsonData[key].ToString());
					break;
			}
		}
		if (string.IsNullOrEmpty(vo.conversation_id) || vo.messages == null || vo.messages.Count == 0)
		{
			vo = null;
		}
		return vo;
	}
}

public class ConversationService : CSharpSingleton<ConversationService>
{
	private const string conversationCanvasPrefab = "ConversationCanvas";
	private List<ConversationSpeechVO> conversations = new List<ConversationSpeechVO>();
	private ConversationController currentConversation;

	public ConversationController CurrentConversation
	{
		get { return currentConversation; }
	}
	
	public void Init()
	{
		conversations.Clear();
		foreach (var item in CSharpSingleton<CMSinfoService>.Instance.cmsInfo.conversations)
		{
			var conversation = ConversationSpeechVO.Parse(item);
			if (conversation != null)
				conversations.Add(conversation);
		}
	}

	public void StartConversation(string conversationId, Action callback)
	{
		if (currentConversation != null)
		{
			ConsoleLog.LogWarning("Allow only one conversation at a time");
			callback?.Invoke();
			return;
		}

		var conversation = GetConversation(conversationId);
		if (conversation == null || conversation.Count == 0)
		{
			ConsoleLog.LogWarning("Missing Conversation:" + conversationId);
			callback?.Invoke();
			return;
		}

		var container = Util.CreatePrefab(conversationCanvasPrefab);
		currentConversation = container.GetComponent<ConversationController>();
		currentConversation.StartConversation(conversation, () => OnConversationEnded(callback));
	}

	/// <summary>
	/// Clearing currentConversation before the callback runs lets the callback start another
	/// conversation without being refused.
	/// </summary>
	private void OnConversationEnded(Action callback)
	{
		currentConversation = null;
		callback?.Invoke();
	}

	/// <summary>
	/// Returns an empty list, not null, when no line matches. Sorting fixes the playback order, so
	/// speech indexes 2, 0, 1 play as 0, 1, 2.
	/// </summary>
	private List<ConversationSpeechVO> GetConversation(string conversationId)
	{
		var messages = conversations.FindAll(speech => speech.conversation_id == conversationId);
		var orderendMessages = messages.OrderBy(speech => speech.speech_index).ToList();
		return orderendMessages;
	}
}

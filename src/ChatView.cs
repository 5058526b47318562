/*
 * Holds a chat panel's message list, input field and send button, and creates each new panel from
 * the named prefab.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatView : MonoBehaviour {

	public Transform chatMessageList;
	public InputField chatText;
	public Button chatButton;

	public static ChatView GetInstance()
	{
		GameObject viewObject = PrefabManager.Instance.GetPrefabInstanceByName("DarkChatView");
		return viewObject.GetComponent<ChatView>();
	}
}

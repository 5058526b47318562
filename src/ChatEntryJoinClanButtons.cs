/*
 * Holds the accept and reject buttons and their labels for a clan join request.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatEntryJoinClanButtons : MonoBehaviour
{
	public Button acceptButton;
	public Button rejectButton;
	public Text acceptButtonText;
	public Text rejectButtonText;
}

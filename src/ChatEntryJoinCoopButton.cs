/*
 * Holds the join button shown on co-op room invite cells.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatEntryJoinCoopButton : MonoBehaviour
{
    public Button JoinButton;
}

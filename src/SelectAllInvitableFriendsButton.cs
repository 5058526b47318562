/*
 * Label for the select-all button in the invitable friends list; it switches the text between the
 * localized Select All and Select None captions.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectAllInvitableFriendsButton : MonoBehaviour
{
    public Button button;
    public Text buttonText;

    public void ShowSelectAll()
    {
        buttonText.text = Util.GetWord("select_all_button", "Select All");
    }

    public void ShowSelectNone()
    {
        buttonText.text = Util.GetWord("select_none_button", "Select None");
    }
}

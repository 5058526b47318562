/*
 * Facebook login prompt row; ShowFacebookDialog closes all open dialogs, then finds the object
 * tagged "UIManager" and opens the friends screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookLoginItem : MonoBehaviour {
	public Text description;
	public Text facebookButtonText;
	public Button facebookButton;

	public static FacebookLoginItem CreateItem(GameObject parent)
	{
		return Util.CreatePrefab<FacebookLoginItem>("DarkFacebookLoginItem", parent.transform);
	}

	public void ShowFacebookDialog()
	{
		Utilities.GetDS().CloseAllDialogs();
        GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().OpenFriends();
	}
}

/*
 * Fills a Facebook sign-in prompt with text looked up by key through Util.GetWord and forwards
 * clicks on its login button to the FacebookLoginClick event. Each text field is optional and is
 * filled only if assigned. The login button must be assigned, because the listener is added to it
 * without a check.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginFacebookDummy : MonoBehaviour {

	public Text suggestionText;
	public Text titleText;
	public Text advantage1Text;
	public Text advantage2Text;
	public Text advantage3Text;
	public Button facebookLoginButton;
	public Text facebookLoginText;
	public Text notificationText;

	public delegate void ClickEventHandler ();
	public event ClickEventHandler FacebookLoginClick;

	void Start () {
		if(suggestionText != null) {
			suggestionText.text = Util.GetWord("facebook_suggestion","Connect with Facebook save your game progess");
		}

		if(titleText != null) {
			titleText.text = Util.GetWord("facebook_reward_title","Get big rewards for inviting friends!");
		}

		if(advantage1Text != null) {
			advantage1Text.text = Util.GetWord("facebook_advantage1","Play with your friend");
		}

		if(advantage2Text != null) {
			advantage2Text.text = Util.GetWord("facebook_advantage2","Play with your friend lorem ipsum sit dotor");
		}

		if(advantage3Text != null) {
			advantage3Text.text = Util.GetWord("facebook_advantage3","Play with your friend");
		}

		if(facebookLoginText != null) {
			facebookLoginText.text = Util.GetWord("facebook_login","facebook_login");
		}

		if(notificationText != null) {
			notificationText.text = Util.GetWord ("facebook_notification","facebook_notification");
		}

		// Subscribers are checked on each click, so handlers attached after Start still receive
		// it.
		facebookLoginButton.onClick.AddListener(() => {
			if(FacebookLoginClick != null) {
				FacebookLoginClick();
			}
		});
	}
}

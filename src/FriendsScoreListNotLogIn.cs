/*
 * Fills the panel shown to players who are not logged in to Facebook. It shows their username,
 * their best score on the given level, their player level and a prompt. ShowFacebookDialog closes
 * all dialogs and opens the friends screen through the UI manager found by tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsScoreListNotLogIn : MonoBehaviour 
{
    public Text userNameText;
    public Text userScoreText;
    public Text loginFacebookText ;
    public Text userLevelText ;

    public void ShowFacebookDialog()
    {
        Utilities.GetDS().CloseAllDialogs(null);

        GameObject manager = GameObject.FindGameObjectWithTag("UIManager");
        manager.GetComponent<UIManager>().OpenFriends();

    }

    public void FillContainer(string currentDialogLevel )
    {
        SetUserName();
        
        SetUserScore(currentDialogLevel);

        SetUserLevel();

        loginFacebookText.text = Util.GetWord( "find_friends_on_facebook","Find your friends on Facebook!" ) ;
    }

    private void SetUserName()
    {
        // A null or empty username falls back to the localized "Your friend".
        string name = string.IsNullOrEmpty(ApiHandleService<PlayerService>.Instance.player.user.username) ?
                Util.GetWord("friend_score_not_login_username", "Your friend") :
                    ApiHandleService<PlayerService>.Instance.player.user.username;

        userNameText.text = name ;
    }

    private void SetUserScore(string currentDialogLevel )
    {
        int score = ApiHandleService<LevelService>.Instance.GetLevel( currentDialogLevel ).max_score ;
        // A max_score of 0 is read as never scored and shown as localized "No score" text.
        userScoreText.text = score == 0 ?
                Util.GetWord( "friend_score_not_login_score", "No score" ) :
                    score.ToString();
    }

    private void SetUserLevel()
    {
        userLevelText.text = UserService.Instance.Level.ToString();
    }
}

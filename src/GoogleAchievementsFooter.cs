/*
 * Footer that opens the Google Play Games achievements screen. At start it hides itself if the
 * Play Games instance is absent or the player isn't signed in, and it checks again before every
 * open.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoogleAchievementsFooter : MonoBehaviour {

	bool GoogleAchievementAvailable ()
	{
		if (GooglePlayGames.PlayGamesPlatform.Instance == null)
		{
			return false;	
		}

		return GooglePlayGames.PlayGamesPlatform.Instance.IsAuthenticated();
	}

	// Use this for initialization
	void Start ()
	{
		//for ios or android without auth
		if (!GoogleAchievementAvailable()) 
		{
			gameObject.SetActive(false);	
        }
	}
	
	public void ShowAchievementsUI ()
	{
		if (!GoogleAchievementAvailable()) 
		{
			return;	
		}
		GooglePlayGames.PlayGamesPlatform.Instance.ShowAchievementsUI();
	}
}

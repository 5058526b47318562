/*
 * Stand-in for Google Play Games (GooglePlayGames): the platform. There is no Google account
 * here, so the player is never signed in and the achievements screen does not open.
 */
using UnityEngine;

namespace GooglePlayGames {
	public class PlayGamesPlatform {
		static PlayGamesPlatform instance;

		public static PlayGamesPlatform Instance {
			get {
				if (instance == null) {
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		public bool IsAuthenticated() {
			return false;
		}

		public void ShowAchievementsUI() {
			if (!IsAuthenticated()) {
				Debug.LogError("ShowAchievementsUI can only be called after authentication.");
			}
		}
	}
}

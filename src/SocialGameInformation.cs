/*
 * Social login state: authentication and under-age flags, ID, username and avatar texture.
 */
using UnityEngine;

public struct SocialGameInformation {
	public bool isAuthenticated;
	public bool isUnderAge;
	public string id;
	public string username;
	public Texture2D image;
}

/*
 * Places icons for the entries in a level's friend stack next to this object and toggles how
 * widely they are spread. Setup stores the level and builds icons from the stack, or one fake
 * friend icon when the stack is empty and fake friends are enabled. Real friends' icons subscribe
 * to avatar download events, and the matching unsubscribe actions are kept so ClearAllIcons, run
 * before each rebuild and on destroy, removes them with the icons.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldMapFriendManager : MonoBehaviour
{
	public GameObject friendIcon;
	public GameObject friendIconWithStack;
	public bool isEnableFakeFriend;

	List<GameObject> friendsIcon = new List<GameObject>();
	/// <summary>
	/// One unsubscribe action per real-friend icon, run and cleared by ClearAllIcons.
	/// </summary>
	List<System.Action> avatarHandlerRemovals = new List<System.Action>();
	bool isExpanded = false;
	LevelVO level;

	public void Setup(LevelVO setLevel)
	{
		level = setLevel;
		// Marked expanded although the new icons all start at one position, so the first
		// ShowFriendStack call spreads them with the unexpanded offset.
		isExpanded = true;
		CreateFriendsIcon();
	}

	void SetAvatar(FriendItemComponent FriendItemComponent, Sprite avatar)
	{
		FriendItemComponent.SetSprite(avatar, ApiHandleService<LevelService>.Instance.levelComponent.facebookPhotoScale, ApiHandleService<LevelService>.Instance.levelComponent.facebookFrameScale);
	}

	void FillIconsByRealFriends()
	{
		// Sorting value passed to each icon, dropping by 2 per icon: 99, 97, 95 and so on.
		int sorting =  99;
		foreach(KeyValuePair<PlayerRO, FriendPlayedLevelVO> fr in level.friendsStack) {
			GameObject GO = (GameObject) Instantiate(friendIcon);
			FriendItemComponent friendIconComponent = GO.GetComponent<FriendItemComponent>();
			GO.transform.position = transform.position + ApiHandleService<LevelService>.Instance.levelComponent.friendIconOffset;
			// Covers avatars still downloading; ClearAllIcons removes the handler with its icon.
			FacebookPlayerRO facebookPlayer = fr.Value.player.user.FacebookPlayer;
			// Kept in a variable so the same delegate instance can be removed later.
			SocialPlayerRO.OnImageDownloadFinishedHandler onAvatar = (avatar) => SetAvatar(friendIconComponent,avatar);
			facebookPlayer.OnImageDownloadFinishedEvent += onAvatar;
			avatarHandlerRemovals.Add(() => facebookPlayer.OnImageDownloadFinishedEvent -= onAvatar);
			Sprite avatar = fr.Value.player.user.FacebookPlayer.Avatar;
				
			// A cached avatar is shown at once; otherwise the default friend sprite stays until
			// the download event replaces it.
			if (avatar != null)
				friendIconComponent.SetSprite(avatar
					, ApiHandleService<LevelService>.Instance.levelComponent.facebookPhotoScale,
					ApiHandleService<LevelService>.Instance.levelComponent.facebookFrameScale, sorting);
			else
				friendIconComponent.SetSprite(ApiHandleService<LevelService>.Instance.levelComponent.friendSprite
					, ApiHandleService<LevelService>.Instance.levelComponent.facebookPhotoScale,
					ApiHandleService<LevelService>.Instance.levelComponent.facebookFrameScale, sorting);

			GO.GetComponent<FriendItemComponent>().Init(this);
			friendsIcon.Add(GO);
			
			sorting -= 2;

			// Checked after adding, so at least one icon is made; with a maximum of 3 the loop
			// stops after the third friend.
			if (friendsIcon.Count >= ApiHandleService<LevelService>.Instance.levelComponent.maximumFriendDisplay)
				break;
		}
	}
	

	void FillIconsByFakeFriends()
	{
		int sorting =  99;
		// Only one fake icon is made, and only when the level names a fake friend image.
		if (!string.IsNullOrEmpty (level.fake_friend_src)) {
			GameObject GO = (GameObject) Instantiate (friendIcon);
			GO.transform.position = transform.position + ApiHandleService<LevelService>.Instance.levelComponent.friendIconOffset;

			Sprite avatar = SpriteManager.Instance.GetImage (level.fake_friend_src
				                , true);
				
			if (avatar != null)
				GO.GetComponent<FriendItemComponent>().SetSprite(avatar
					, ApiHandleService<LevelService>.Instance.levelComponent.facebookPhotoScale,
					ApiHandleService<LevelService>.Instance.levelComponent.facebookFrameScale, sorting);
			else
				GO.GetComponent<FriendItemComponent>().SetSprite(ApiHandleService<LevelService>.Instance.levelComponent.friendSprite
					, ApiHandleService<LevelService>.Instance.levelComponent.facebookPhotoScale,
					ApiHandleService<LevelService>.Instance.levelComponent.facebookFrameScale, sorting);

			GO.GetComponent<FriendItemComponent>().Init(this);
			friendsIcon.Add(GO);
			
			sorting -= 2;
		}
	}

	void ClearAllIcons()
	{
		if (friendsIcon.Count > 0)
		{
			foreach(GameObject go in friendsIcon)
			{
				Destroy(go);
			}
			friendsIcon.Clear();
		}
		// Runs even when no icons exist, so each stored handler is detached from its avatar event.
		foreach (System.Action removeHandler in avatarHandlerRemovals)
		{
			removeHandler();
		}
		avatarHandlerRemovals.Clear();
	}

	void OnDestroy()
	{
		ClearAllIcons();
	}

	void CreateFriendsIcon()
	{
		ClearAllIcons();

		// Real friends take priority; the fake friend is used only for an empty stack with
		// isEnableFakeFriend set.
		if (level.friendsStack.Count > 0) {
			FillIconsByRealFriends ();
		}
		else if (isEnableFakeFriend) {
			FillIconsByFakeFriends ();
		}
	}

	public void ShowFriendStack()
	{
		if (isExpanded == true) 
		{
			isExpanded = false;
			ShowFriendUnexpandedStack();
		} 
		else 
		{
			isExpanded = true;
			ShowFriendExpandedStack();
		}
	}

	void ShowFriendUnexpandedStack()
	{
		// Icon 0 stays put and each later icon sits one offset right of the one before. Example:
		// offset 0.4 with the first icon at x 2 gives 2, 2.4, 2.8.
		for (int i = 1; i < friendsIcon.Count; i++) 
		{
			friendsIcon[i].transform.position = friendsIcon[i-1].transform.position + Vector3.right * ApiHandleService<LevelService>.Instance.levelComponent.friendStackOffset;
		}
	}

	void ShowFriendExpandedStack()
	{
		for (int i = 1; i < friendsIcon.Count; i++) 
		{
			friendsIcon[i].transform.position = friendsIcon[i-1].transform.position + Vector3.right * ApiHandleService<LevelService>.Instance.levelComponent.friendExpandStackOffset;
		}
	}

}

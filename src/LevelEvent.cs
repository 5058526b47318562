using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level's node on the world map: tells LevelService where the level stands on the map, shows the
/// friends who got furthest at this level beside it (again whenever the friends' levels reload), and
/// a tap picks the level and opens the play dialog, as the tutorial's copy of the node does.
/// </summary>
public class LevelEvent : MonoBehaviour
{
	public int levelIndex;
	public WorldMapFriendManager friendManager;

	void Awake()
	{
		Button button = GetComponent<Button>();
		if (button != null)
		{
			button.onClick.AddListener(SelectLevel);
		}
	}

	void Start()
	{
		ApiHandleService<LevelService>.Instance.UpdateWorldPosition(levelIndex, transform.position);
		SetupFriends();
		ApiHandleService<LevelService>.Instance.ReloadFriendsLevels += SetupFriends;
	}

	void OnDestroy()
	{
		ApiHandleService<LevelService>.Instance.ReloadFriendsLevels -= SetupFriends;
	}

	void SetupFriends()
	{
		LevelVO level = ApiHandleService<LevelService>.Instance.GetLevel(levelIndex);
		if (level != null)
		{
			friendManager.Setup(level);
		}
	}

	public void SelectLevel()
	{
		LevelVO level = ApiHandleService<LevelService>.Instance.GetLevel(levelIndex);
		if (level == null)
		{
			return;
		}
		ApiHandleService<LevelService>.Instance.playLevelId = level.id;
		GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIManager>().ShowPlayGameDialog();
	}
}

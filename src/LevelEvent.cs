using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level's node on the world map: tells LevelService where the level stands on the map, and a tap
/// picks the level and opens the play dialog, as the tutorial's copy of the node does.
/// </summary>
public class LevelEvent : MonoBehaviour
{
	public int levelIndex;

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

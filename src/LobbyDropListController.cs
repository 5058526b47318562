/*
 * Fills a grid with one preserved-aspect image per id in the playing level's drop list, building
 * it at most once per component instance.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class LobbyDropListController : MonoBehaviour
{
	public RectTransform dropGrid;
	private bool populated;

	public void PopulateDropList ()
	{
		// populated is set even when the list is null, so later calls never rebuild the grid.
		if (populated) {
			return;
		}

		Util.EraseList (dropGrid);

		List<string> dropList = this.GetDropList ();
		if (dropList != null) {
			foreach (string character in dropList) {
				GameObject entryObject = new GameObject ("dropListEntry");
				Image entry = entryObject.AddComponent<Image> ();
				entry.preserveAspect = true;
				entry.sprite = SpriteManager.Instance.GetImage (character, true);
				// SetParent keeps the world position by default, so local position and scale are
				// reset afterwards.
				entry.transform.SetParent (dropGrid);
				entry.transform.localPosition = Vector3.zero;
				entry.transform.localScale = Vector3.one;
			}
		}

		populated = true;
	}

	private List<string> GetDropList()
	{
		LevelVO levelVO = ApiHandleService<LevelService>.Instance.GetPlayingLevel ();
		return levelVO.LevelsDropList;
	}
}

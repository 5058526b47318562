/*
 * Shows a candidate stat value and colors it against the current value.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatController : MonoBehaviour {
	public Text statText;


	/// <summary>
	/// With current 12 and new 15, the color is statIsBetter; with current 15 and new 12, it is
	/// statIsWorth. A missing current value or equal values give statIsTheSame. A missing new value
	/// leaves the text untouched.
	/// </summary>
	public void UpdateStat(int? currentStat, int? newStat) {
		if (!newStat.HasValue)
			return;

		statText.text = "" + newStat.Value;
		if ((!currentStat.HasValue) || (currentStat.Value == newStat.Value)) {
			UpdateTextColor (StatColor.statIsTheSame);
		} else
			if (currentStat.Value > newStat.Value) {
				UpdateTextColor (StatColor.statIsWorth);
		} else {
			UpdateTextColor (StatColor.statIsBetter);
		}
	}

	void UpdateTextColor (StatColor color) {
		statText.color = SpriteColorManager.instance.GetStatTextColor (color);
	}
}

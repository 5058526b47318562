using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The number label of a level button.
/// </summary>
public class LevelNumber : MonoBehaviour
{
	public Text number;

	public void SetNumber(string levelNumber)
	{
		number.text = levelNumber;
	}
}

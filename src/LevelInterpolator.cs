using UnityEngine;

/// <summary>
/// Values that grow in a straight line from level 1 to the maximum level.
/// </summary>
public static class LevelInterpolator
{
	/// <summary>
	/// min at level 1, max at maxLevel and above, rounded in between.
	/// </summary>
	public static int GetValue(int min, int max, int maxLevel, int level)
	{
		if (level >= maxLevel)
		{
			return max;
		}
		if (level <= 1)
		{
			return min;
		}

		float progress = (float)(level - 1) / (maxLevel - 1);
		return Mathf.RoundToInt(Mathf.Lerp(min, max, progress));
	}
}

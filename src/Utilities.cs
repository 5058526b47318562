using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game-wide helpers: the dialog set to open dialogs in, weighted picks, tutorial state.
/// </summary>
public static class Utilities
{
	/// <summary>
	/// The dialog set that dialogs open in: the top one on screen, or a new one.
	/// </summary>
	public static MainDialogsSet GetDS()
	{
		return Singleton<DialogManager>.Instance.GetTopDialogsSet();
	}

	public static bool IsDialogOpened()
	{
		return Singleton<DialogManager>.Instance.IsDialogOpened();
	}

	public static bool TutorialInProgress()
	{
		return ApiHandleService<TutorialService>.Instance.IsTutorialInProgress();
	}

	/// <summary>
	/// One key, picked with a chance in proportion to its weight. Uses the shared random service,
	/// so co-op players pick alike.
	/// </summary>
	public static T RandomByWeight<T>(Dictionary<T, float> weights)
	{
		if (weights == null)
		{
			return default(T);
		}

		float total = 0f;
		foreach (float weight in weights.Values)
		{
			total += Mathf.Max(0f, weight);
		}

		if (total <= 0f)
		{
			return default(T);
		}

		float roll = RandomService.Instance.Range("Utilities", 0f, total);
		T last = default(T);
		foreach (KeyValuePair<T, float> pair in weights)
		{
			if (pair.Value <= 0f)
			{
				continue;
			}

			last = pair.Key;
			roll -= pair.Value;
			if (roll < 0f)
			{
				return pair.Key;
			}
		}
		return last;
	}

	/// <summary>
	/// Keeps each coordinate within the box spanned by the two corners.
	/// </summary>
	public static Vector3 Clamp(Vector3 value, Vector3 a, Vector3 b)
	{
		return new Vector3(
			Mathf.Clamp(value.x, Mathf.Min(a.x, b.x), Mathf.Max(a.x, b.x)),
			Mathf.Clamp(value.y, Mathf.Min(a.y, b.y), Mathf.Max(a.y, b.y)),
			Mathf.Clamp(value.z, Mathf.Min(a.z, b.z), Mathf.Max(a.z, b.z)));
	}
}

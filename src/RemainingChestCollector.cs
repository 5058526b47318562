using System.Collections;
using UnityEngine;

/// <summary>
/// When the last wave falls, hands every chest still lying on the field to the first living team
/// member, one chest every collectInterval seconds.
/// </summary>
public class RemainingChestCollector : MonoBehaviour
{
	public TeamController teamController;
	public float collectInterval = 0.2f;

	public void Activate()
	{
		StartCoroutine(CollectRoutine());
	}

	IEnumerator CollectRoutine()
	{
		PlayerCharacterUnit collector = teamController.teamUnits.Find(unit => unit != null && !unit.IsDead);
		if (collector == null)
		{
			yield break;
		}

		ChestUnit[] chests = FindObjectsOfType<ChestUnit>();
		foreach (ChestUnit chest in chests)
		{
			if (chest == null || chest.IsCollected())
			{
				continue;
			}

			chest.AddToCharacter(collector);
			yield return new WaitForSeconds(collectInterval);
		}
	}
}

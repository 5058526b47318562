/*
 * Keeps the Stats given to Init and returns it on request; GetStats gives null until Init has been
 * called.
 */
using UnityEngine;

public class UnitStats : MonoBehaviour
{
	private Stats stats;

	public void Init(Stats stats)
	{
		this.stats = stats;
	}

	public Stats GetStats()
	{
		return stats;
	}
}

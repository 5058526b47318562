/*
 * Spawns chest units around an opponent's main slot when it dies. It uses the opponent's preset
 * chests or, if there are none, the drops from ChestDropController. Init must supply the factory
 * and the drop controller before the death event fires.
 */
using UnityEngine;

public class DeadChestSpawner : MonoBehaviour
{
	private OpponentUnit characterUnit;
	private UnitFactory unitFactory;
	private ChestDropController dropController;

	public void Init(UnitFactory unitFactory, ChestDropController dropController)
	{
		this.unitFactory = unitFactory;
		this.dropController = dropController;
	}

	void Awake()
	{	
		characterUnit = gameObject.GetComponent<OpponentUnit>();
		characterUnit.OnDead += new BaseCharacterUnit.OnDeadHandler(OnOpponentDead);
	}

	void OnDestroy()
	{
		characterUnit.OnDead -= OnOpponentDead;
	}
	
	public void OnOpponentDead(BaseCharacterUnit sender)
	{
		if (characterUnit.chests == null)
		{
			characterUnit.chests = dropController.GetChestDrops(sender as OpponentUnit);
		}

		if (characterUnit.chests != null)
		{
			foreach (ChestReward chestReward in characterUnit.chests)
			{
				// The Vector3 to Vector2 conversion keeps x and y, which become x and z offsets on
				// the ground, scaled by 0.35.
				Vector2 rndOffset2 = Util.GetRandomVector3() * 0.35f;
				Vector3 spawnPos = sender.GetMainSlot().transform.position + new Vector3(rndOffset2.x, 0f, rndOffset2.y);
				unitFactory.CreateChestUnit(chestReward, spawnPos);
			}

			// Cleared after spawning so the same rewards are not spawned again.
			characterUnit.chests = null;
		}
	}
}

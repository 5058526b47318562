/*
 * Rolls for power-up pickups every time a wave is created. Each board column gets an independent
 * chance of an attack or defense pickup, placed a fixed distance from the new wave along z. Column
 * x positions are read from the board once and reused for every later wave.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawn powerup collectible at random certain slot positions
/// </summary>
public class CollectibleSpawner : MonoBehaviour
{
	public TeamController teamController;
	public WaveGenerator waveGenerator;
	public UnitFactory unitFactory;
	public GameObject collectibleContainer;

	private List<float> slotsPositionX;
	private CollectibleTypes[] spawnTypes = new CollectibleTypes[]{CollectibleTypes.AttackIncrease, CollectibleTypes.DefenseIncrease};
	
	/// <summary>
	/// Subtracted from the wave's z, so the default -13 places pickups 13 units beyond the wave.
	/// </summary>
	public float distanceBeforeWave = -13;
	[Range(0, 1)]
	public float chance = 0.5f;
	
	public int ageOffset = -1;


	private void Awake()
	{
		waveGenerator.OnWaveCreated += OnWaveCreated;
	}

	private void OnDestroy()
	{
		waveGenerator.OnWaveCreated -= OnWaveCreated;
	}

	public void OnWaveCreated(WaveGenerator sender, BaseWave newWave, int createdWave)
	{
		DoRandomSpawn(newWave);
	}
	
	private void DoRandomSpawn(BaseWave newWave)
	{
		DefineSlotsPositionX();
		
		// Example: wave z 100 with distanceBeforeWave -13 gives posZ 113.
		float posZ = newWave.transform.position.z - distanceBeforeWave;
		for(int i=0; i < slotsPositionX.Count; i++)
		{
			// Each column rolls separately. With chance 0.5 and 5 columns, about 2 or 3 pickups
			// appear per wave on average.
			bool isSpawnable = UnityEngine.Random.Range(0f, 1f) <= chance;
			if(isSpawnable)
			{
				// The integer Random.Range excludes its maximum, so each of the two types is
				// picked with equal odds.
				CollectibleTypes spawnType = spawnTypes[Random.Range(0, spawnTypes.Length)];
				
				float posX = slotsPositionX[i];
				DoSpawn(posX, posZ, spawnType);
			}
		}
	}
	
	private void DoSpawn(float positionX, float positionZ, CollectibleTypes spawnType)
	{
		BasePowerupUnit powerupUnit = null;
		
		if(spawnType == CollectibleTypes.AttackIncrease)
		{
			powerupUnit = unitFactory.CreatePowerupUnit<AttackIncreaseUnit>();
		}
		else
		{
			powerupUnit = unitFactory.CreatePowerupUnit<DefenseIncreaseUnit>();
		}
		
		// Every pickup gets the same ageOffset from this spawner.
		powerupUnit.ageOffset = ageOffset;
		
		GameObject obj = powerupUnit.gameObject;
		obj.transform.SetParent(collectibleContainer .transform);
		obj.transform.position = new Vector3(positionX, 0, positionZ);
	}
	
	private void DefineSlotsPositionX()
	{
		// Filled only on the first call, so a later change to the board width is not picked up.
		if(slotsPositionX == null)
		{
			slotsPositionX = new List<float>();
			TeamBoardController board = teamController.Board;
			for(int i=0; i < board.Dimension.x; i++)
			{
				slotsPositionX.Add(board.GetWorldXByColumn(i));
			}
		}
	}
}

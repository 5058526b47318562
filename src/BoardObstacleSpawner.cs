/*
 * Places blocking obstacles on the team board each time the game enters Running. Old obstacles are
 * removed with a delay, and then a pattern picked in order or at random is drawn onto board slots.
 * Board slot placement and a z-shift into the current wave are shared by every spawn path. A
 * separate path puts hidden ShieldBreaker blockers on shielded opponents' slots. Player characters
 * pushed out of a slot by an obstacle are placed again at random.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawn obstacle at random board's patterns when the game starts running
/// </summary>
public class BoardObstacleSpawner : MonoBehaviour
{
	public WavesController waveController;
	public GameplayManager gameplay;
	
	/// <summary>
	/// Cap on obstacles kept by SpawnObstacleOnSlot when its limit check is on.
	/// </summary>
	public FightingStateEnum respawnState;
	public BlockingObstacleUnit prefab;
	public GameObject container;
	
	
	public int obstacleCount = 3;
	public float destroyDelay = 3f;
	public int obstacleSpawnLimit = 8;
	
	private TeamBoardController board; 
	private List<BlockingObstacleUnit> obstacles = new List<BlockingObstacleUnit>();
	/// <summary>
	/// Blockers from UpdateIllegalSlotBlocking. They are also in obstacles, so they must be taken
	/// out of both lists.
	/// </summary>
	private List<BlockingObstacleUnit> illegalSlotBlockers = new List<BlockingObstacleUnit>();
	
	private string[] patternIds = new string[0];
	/// <summary>
	/// Starts at -1 so the first sequential pick is index 0.
	/// </summary>
	private int currentPatternIndex = -1;
	private SpawnType normalWaveSorting;
	private SpawnType bossWaveSorting;

	private void Awake()
	{
		board = GetComponent<TeamBoardController>();
		
		
		// gameplay must be set before Awake, because the subscription happens here and is undone
		// in OnDestroy.
		gameplay.OnGameStateChanged += OnGameStateChanged;
	}

	private void OnDestroy()
	{
		gameplay.OnGameStateChanged -= OnGameStateChanged;
	}

	public void Init(string[] patternIds, SpawnType normalWaveSorting, SpawnType bossWaveSorting)
	{
		this.patternIds = patternIds;
		this.normalWaveSorting = normalWaveSorting;
		this.bossWaveSorting = bossWaveSorting;
	}

	private void OnGameStateChanged(GameplayManager sender, GameStateEnum newState, GameStateEnum oldState)
	{
		if(newState == GameStateEnum.Running){
			DoRespawn();
		}
	}
	

	private void DoRespawn()
	{
		// Old obstacles are cleared before the new pattern is drawn. The board removal happens at
		// once and only the GameObject destruction waits destroyDelay, so the new pattern finds
		// the slots free.
		ClearObstacle();
		SpawnObstacle();
	}

	/// <summary>
	/// Prevent ilegal slot rows.
	/// </summary>
	public void UpdateIllegalSlotBlocking()
	{
		//Clear existing illegal slots
		foreach(var obstacle in illegalSlotBlockers){
			// Removed from obstacles first so a later ClearObstacle does not destroy it a second
			// time.
			obstacles.Remove(obstacle);
			DestroyObstacle(obstacle, 0f);
		}
		illegalSlotBlockers.Clear();
		
		//Generate new illegal slots
		BaseWave lastWave = waveController.GetCurrentWave();
		foreach(BaseGameUnit unit in lastWave.waveUnits){
			OpponentUnit opponentUnit = unit as OpponentUnit;
			// Only living opponents with a magical shield get a blocker.
			if(opponentUnit == null || opponentUnit.IsDead || opponentUnit.MagicalShield == false)
				continue;
			
			//Spawn blocker to destroy shield opponent
			IntVector2 attackingSlot = opponentUnit.unitPosition;
			// The limit check is off, so a blocker never evicts an existing obstacle.
			BlockingObstacleUnit blocker = SpawnObstacleOnSlot(attackingSlot, false);
			if(blocker == null)
				continue;
			blocker.Init(PassiveAbilityTypes.ShieldBreaker);
			// The blocker stays on the board but is hidden once it is set up.
			blocker.gameObject.SetActive(false);
			illegalSlotBlockers.Add(blocker); 
		}
		
	}
	
	public BlockingObstacleUnit SpawnObstacleOnSlot(IntVector2 position, bool limitCheck = true)
	{
		// Returns null when the board has no empty slot, so callers must check.
		if(board.GetEmptySlotCount() < 1)
			return null;
		
		// At the limit, one random existing obstacle is removed first. For example, with 8
		// obstacles and a limit of 8, one is destroyed and the new one brings the count back to 8.
		if(limitCheck && obstacles.Count >= obstacleSpawnLimit){
			int index = UnityEngine.Random.Range(0, obstacles.Count);
			BlockingObstacleUnit b = obstacles[index];
			obstacles.RemoveAt(index);
			DestroyObstacle(b, 0f);
		}
		
		List<BaseGameUnit> rollbackSlots = new List<BaseGameUnit>();
		BlockingObstacleUnit obstacle = Util.CreatePrefab<BlockingObstacleUnit>(prefab, transform, false);
		
		//Add obstacle to board
		rollbackSlots.AddRange(board.AddUnitAtPosition(obstacle, position, false));
		
		SetObstaclePosition(obstacle);
		obstacles.Add(obstacle);
		
		//re-assign rollbackedSlots
		foreach(BaseGameUnit unit in rollbackSlots){
			// Displaced player characters are put back at a random slot, and any other displaced
			// units are not placed again.
			if(unit is PlayerCharacterUnit){
				board.AddUnitAtRandom(unit, true);
			}
		}
		
		return obstacle;
	}
	
	/// <summary>
	/// Spawns the obstacle.
	/// </summary>
	private void SpawnObstacle()
	{
		ObstaclePatternVO pattern = GetNextPattern();
		if(pattern == null)
			return;

		// Each board slot appears once, even where parts of the pattern overlap.
		List<UnitSlot> slots = GetSlots(pattern);
		List<BaseGameUnit> rollbackSlots = new List<BaseGameUnit>();

		foreach (UnitSlot slot in slots)
		{
			BlockingObstacleUnit obstacle = Util.CreatePrefab<BlockingObstacleUnit>(prefab, transform, false);
			
			//Add obstacle to board
			rollbackSlots.AddRange(board.AddUnitAtPosition(obstacle, slot.Position, false));
			
			SetObstaclePosition(obstacle);
			
			
			obstacles.Add(obstacle);
		}
		
		//rollbackSlot will differ from slots since slot is containing occupied one
		//while rollbackSlot is containing unoccupied one
		foreach(BaseGameUnit unit in rollbackSlots){
			if(unit is PlayerCharacterUnit){
				board.AddUnitAtRandom(unit, true);
			}
		}
	} 
	
	/// <summary>
	/// Obstacle need to be move to respective wave.
	/// </summary>
	/// <param name="unit">Unit to set</param>
	private void SetObstaclePosition(BaseGameUnit unit)
	{
			// Parents the unit to the board to read its board-local z, then re-parents it to the
			// container keeping its world position. It then shifts z into the current wave. For
			// example, local z 2, wave z 40 and container local z 0 give world z 42.
			BaseWave wave = waveController.GetCurrentWave();
			
			unit.transform.SetParent(board.transform, true);
			Vector3 originalLocalPosition = unit.transform.localPosition;
			
			unit.transform.SetParent(container.transform, true);
			Vector3 pos = unit.transform.position;
			
			pos.z = originalLocalPosition.z + wave.transform.position.z + container.transform.localPosition.z;
			unit.transform.position = pos;
	}
	
	private void ClearObstacle()
	{
		foreach(BlockingObstacleUnit obstacle in obstacles){
			DestroyObstacle(obstacle, destroyDelay);
		}
		
		obstacles.Clear();
	}
	
	private void DestroyObstacle(BlockingObstacleUnit obstacle, float delay)
	{
		if(obstacle != null){
			board.RemoveUnit(obstacle);
		}
		
		// Destroy is given the delay, so with destroyDelay 3 the GameObject disappears three
		// seconds later.
		if(obstacle != null && obstacle.gameObject != null){
			Destroy(obstacle.gameObject, delay);
		}
		
	}
	
	#region Data Obtaining

	private ObstaclePatternVO GetNextPattern()
	{
		if(patternIds == null || patternIds.Length == 0)
			return null;
		
		// Boss waves use bossWaveSorting instead of normalWaveSorting.
		SpawnType spawnSorting = normalWaveSorting;
		if(waveController.IsBossInWave()){
			spawnSorting = bossWaveSorting;
		}

		// Sequential picking wraps around. With three ids the picks are 0, 1, 2, 0, and so on. Any
		// other sorting picks a uniform random index.
		if(spawnSorting == SpawnType.FIFO){
			currentPatternIndex++;
			if(currentPatternIndex >= patternIds.Length){
				currentPatternIndex = 0;
			}
		}
		else{
			currentPatternIndex = UnityEngine.Random.Range(0, patternIds.Length);
		}

		string patternId =  patternIds[currentPatternIndex];
		ObstaclePatternVO pattern = GameContentService.Instance.GetObstaclePattern(patternId);

		return pattern;
	}

	/// <summary>
	/// Gets the slots to spawn.
	/// </summary>
	/// <param name="pattern">Pattern.</param>
	private List<UnitSlot> GetSlots(ObstaclePatternVO pattern)
	{
		ObstaclePart[] parts = pattern.GetParts();
		List<UnitSlot> result = new List<UnitSlot>();
		
		// Collects positions from every part first, then maps them to slots and drops duplicates.
		List<IntVector2> drawnSlots = new List<IntVector2>();
		foreach (ObstaclePart part in parts)
		{
			AddSlotPosition(drawnSlots, part);
		}
		foreach(IntVector2 v in drawnSlots){
			UnitSlot slot = board.GetSlot(v); 
			if(!result.Contains(slot))
				result.Add(slot);
		}
		
		return result;
	}
	
	/// <summary>
	/// Adds the slot position.
	/// </summary>
	private void AddSlotPosition(List<IntVector2> result, ObstaclePart part)
	{
		IntVector2 origin = part.GetCorrectedOrigin (board.Dimension.y);
		// Overwrites the part's length with its absolute value, so the pattern data itself
		// changes.
		part.length = Mathf.Abs (part.length);
		
		// Area parts fill an area around the origin. Any other part is traced along its inverted
		// direction for length slots.
		if(part.type == ObstaclePartType.Area){
			board.InternalBoard.FillArea (origin, null, result, part.length);
		}
		else{
			board.InternalBoard.DoTrace (origin, null, result, 
			                             part.length, part.GetInvertedDirection());
		}
	}
	#endregion
}

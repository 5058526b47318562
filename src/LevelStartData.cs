/*
 * Assembles what a level needs before play from a LevelVO. The constructor parses the level's
 * design JSON into levelDesign, loads the distinct opponents the design names, and rolls this
 * run's chest rewards from the level's ranges and pools. Player characters, the tutorial and a
 * tutorial reward are added afterwards through the setters, and the reward is appended to the list
 * already rolled. The constructor needs a non-null level, because both of its steps read from it.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class LevelStartData{
	public LevelVO level;
	public Dictionary<string, OpponentCharacter> opponentCharacterList;
	public List<PlayerCharacterRO> playerCharacterList;
	public PlayerCharacterRO helper;
	public LevelDesign levelDesign;
	public List<ChestReward> chestRewardList;
	public bool chestDropPossible = true;
	public GameplayTutorialSequence tutorial;

	public LevelStartData(LevelVO level){
		this.level = level;

		ParseLevelDesignData ();
		RandomChest ();
	}

	/// <summary>
	/// Null when there is no level; otherwise the level's raw design JSON.
	/// </summary>
	public string LevelDesignString {
		get {
			string levelDesignString = null;
			if (level != null) {
				levelDesignString = level.level_design;
			}
			return levelDesignString;
		}
	}

	public bool IsChestDropPossible(){
		// Only chest counts decide the quota, since a currency value with no chest count rolls no chests.
		int totalChestQuota = level.max_chest_count_for_boss_chest_pool + 
			level.max_chest_count_for_character_chest_pool + 
			level.max_chest_count_for_equipment_chest_pool + 
			level.max_chest_count_for_sc1 + 
			level.max_chest_count_for_tp;
		return chestRewardList.Count > 0 || totalChestQuota > 0;
	}

	/// <summary>
	/// A non-null string overrides the level's own design. The opponent list is rebuilt either way,
	/// but the chests are not rerolled.
	/// </summary>
	public void ParseLevelDesignData(string levelDesignString = null){
		if(levelDesignString != null){
			// used when user want create did not existing level
			levelDesign = LevelDesign.ParseJson(levelDesignString);
		} else {
			// complete level parse external level design string
			levelDesign = LevelDesign.ParseJson(level.level_design);
		}

		List<string> enemyIdList = new List<string> ();
		// Only normal and boss opponents count, each id once, and empty ids are skipped. For
		// example, queue ids a, a, b with boss c give the list a, b, c.
		foreach(UnitInfoVO unit in levelDesign.unit_queue){
			if(unit.type!=UnitTypeEnum.NormalOpponent &&
			   unit.type!=UnitTypeEnum.BossOpponent)
				continue;
			if (!string.IsNullOrEmpty (unit.id) && !enemyIdList.Contains (unit.id))
				enemyIdList.Add (unit.id);
		}
		
		if (levelDesign.boss_unit != null) {
			if (!string.IsNullOrEmpty (levelDesign.boss_unit.id) && !enemyIdList.Contains (levelDesign.boss_unit.id))
				enemyIdList.Add (levelDesign.boss_unit.id);
		}

		this.opponentCharacterList = new Dictionary<string, OpponentCharacter>();
		List<OpponentCharacter> dictunits = EnemyInfoVO.GetEnemyCharacterList(enemyIdList, levelDesign.stats_multiplier);
		foreach(OpponentCharacter dictunit in dictunits){
			// If the returned list repeats an Id, the first entry is kept.
			if (opponentCharacterList.ContainsKey (dictunit.Id))
				continue;
			opponentCharacterList.Add (dictunit.Id, dictunit);
		}
	}

	public void SetTutorialString(string tutorialJson){
		// A null or empty string clears any earlier tutorial.
		if (string.IsNullOrEmpty (tutorialJson)) {
			tutorial = null;
		} else {
			tutorial = JsonMapper.ToObject<GameplayTutorialSequence> (tutorialJson);
		}
	}

	public void SetTutorialGuaranteedReward(){
		if (tutorial == null || string.IsNullOrEmpty (tutorial.guaranteed_character))
			return;

		// The tutorial's guaranteed character is awarded as a Gold boss character chest of amount
		// 1. Each call appends another one.
		ChestReward reward = new ChestReward (ChestTypeEnum.BossCharacterChest, tutorial.guaranteed_character, 1);
		if (chestRewardList == null) {
			chestRewardList = new List<ChestReward> ();
		}
		chestRewardList.Add (reward);
	}

	
	public void SetCharacters(string characterJson){
		// A null or empty string keeps the current list. A JSON array with no entries replaces it
		// with an empty list.
		if (string.IsNullOrEmpty (characterJson))
			return;
		CharacterSpec[] charSpecArr = null;
		charSpecArr = JsonMapper.ToObject<CharacterSpec[]> (characterJson);
		List<PlayerCharacterRO> charList = new List<PlayerCharacterRO>();
		if (charSpecArr != null && charSpecArr.Length > 0) {
			foreach(CharacterSpec spec in charSpecArr){
				charList.Add (CharacterUtil.GetPlayerCharacter(spec.id, spec.level, spec.abilities));
			}
		}
		playerCharacterList = charList;
	}

	/// <summary>
	/// Rolls five groups in this order, each appended to a fresh list: soft currency, trophy,
	/// character, equipment and boss character chests. Currency chests carry an amount and a null
	/// item id; item chests carry the item id and amount 1.
	/// </summary>
	void RandomChest ()
	{
		ChestPoolHelper helper = new ChestPoolHelper ();
		chestRewardList = new List<ChestReward> ();

		// soft currency chest 1
		List<int> softCurrency1RewardValues = RandomCurrency (level.min_total_chest_value_for_sc1, level.max_total_chest_value_for_sc1, level.min_chest_count_for_sc1, level.max_chest_count_for_sc1);
		AddCurrencyRewards (ChestTypeEnum.SoftCurrency1Chest, softCurrency1RewardValues);

		// trophy chest 1
		List<int> trophyRewardValues = RandomCurrency (level.min_total_chest_value_for_tp, level.max_total_chest_value_for_tp, level.min_chest_count_for_tp, level.max_chest_count_for_tp);
		AddCurrencyRewards (ChestTypeEnum.TrophyChest, trophyRewardValues);

		// normal character chest
		List<ItemInfoVO> characterRewardItems = helper.GetDrops (level.character_chest_pool, InventoryType.Character, level.min_chest_count_for_character_chest_pool, level.max_chest_count_for_character_chest_pool);
		AddItemRewards (ChestTypeEnum.NormalCharacterChest, characterRewardItems);

		// normal equipment chest
		List<ItemInfoVO> equipmentRewardItems = helper.GetDrops (level.equipment_chest_pool, InventoryType.Equipment, level.min_chest_count_for_equipment_chest_pool, level.max_chest_count_for_equipment_chest_pool);
		AddItemRewards (ChestTypeEnum.NormalEquipmentChest, equipmentRewardItems);

		// boss character chest
		List<ItemInfoVO> bossRewardItems = helper.GetDrops (level.boss_chest_pool, InventoryType.Character, level.min_chest_count_for_boss_chest_pool, level.max_chest_count_for_boss_chest_pool);
		AddItemRewards (ChestTypeEnum.BossCharacterChest, bossRewardItems);
	}

	
	void AddCurrencyRewards(ChestTypeEnum chestType, List<int> rewards){
		if (rewards != null) {
			foreach (int rewardAmount in rewards) {
				ChestReward reward = new ChestReward (chestType, null, rewardAmount);
				chestRewardList.Add (reward);
			}
		}
	}
	
	void AddItemRewards(ChestTypeEnum chestType, List<ItemInfoVO> items){
		if (items == null) {
			return;
		}
		foreach(ItemInfoVO itemInfoVO in items){
			ChestReward reward = new ChestReward(chestType, itemInfoVO.id, 1);
			chestRewardList.Add(reward);
		}
	}

	/// <summary>
	/// Picks a total in [minVal, maxVal] and a chest count in [minChest, maxChest], adding 1
	/// because integer Random.Range excludes its max. It then splits the total: every chest but the
	/// last takes the remainder divided by the chests left, varied by plus or minus deviation and
	/// truncated, and the last chest takes what remains. Example: total 100, 3 chests, deviation
	/// 0.2. The first roll of 30 (range 26.7 to 40) leaves 70, the second of 40 (range 28 to 42)
	/// leaves 30, and the last chest gets 30.
	/// </summary>
	List<int> RandomCurrency (int minVal, int maxVal, int minChest, int maxChest)
	{
		int targetVal = UnityEngine.Random.Range (minVal, maxVal + 1);
		int chestCount = UnityEngine.Random.Range (minChest, maxChest + 1);
		float deviation = GameConfig.Instance.ChestValueDeviationPercentage;
		List<int> values = new List<int> ();
		int firstValue = targetVal;
		for (int i = 0; i < chestCount; i++) {
			// Once the total is used up no more chests are made, so the list can be shorter than
			// the rolled count. A count of 0 gives an empty list.
			if (firstValue <= 0)
				break;
			int chestLeftCount = chestCount - i;
			if (chestLeftCount <= 1) {
				values.Add (firstValue);
				break;
			}
			float avg = (float)firstValue / (float)chestLeftCount;
			float lowRange = avg * (1 - deviation);
			float highRange = avg * (1 + deviation);
			int randomValue = (int)UnityEngine.Random.Range (lowRange, highRange);
			values.Add (randomValue);
			firstValue -= randomValue;
		}
		return values;
	}
}

/*
 * Holds a level's gameplay tuning as mapped from JSON by LitJson, with field names matching the
 * JSON keys. ParseJson never returns null. A parse failure is logged and replaced by defaults, and
 * a missing theme, unit queue, element weight table or stats multiplier is filled in. The theme is
 * stored as the name of an EnvironmentTheme value and converted by GetTheme and SetTheme.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using LitJson;

[Serializable]
public class LevelDesign {
	[RangeAttribute(0, 1)]
	public int migrate_at_opponent_count = 3;
	public int boss_migrate_at_turn_count = 4;
	public int boss_wave_spawn_limit = 20;
	public int unit_shuffling = 1;
	public int opponent_max_abilities_usage_in_1_turn = 3;
	public int player_max_abilities_usage_in_1_turn = 3;
	/// <summary>
	/// Nullable, so a design that gives no seed leaves this null rather than 0.
	/// </summary>
	public int? random_seed;

	public string theme;

	// wave settings
	public int waves_quota;
	public int spawn_limit_per_turn;
	public int first_wave_spawn_limit;
	public SpawnType spawn_type;

	// boss settings
	public int boss_spawn_turn;
	public UnitInfoVO boss_unit;

	// unit queue settings
	public List<UnitInfoVO> unit_queue;

	public Dictionary<string, double> element_weight;
	public StatsModifier stats_multiplier;

	/// <summary>
	/// The board is 4 by 3 for every design; no field changes it.
	/// </summary>
	public IntVector2 GetBoardDimension() {
		return new IntVector2(4, 3);
	}

	public static LevelDesign ParseJson(string jsonString) {
		LevelDesign level_design = null;
		try{
			level_design = JsonMapper.ToObject<LevelDesign>(jsonString);
		} catch(Exception e){
			ConsoleLog.LogErrorFormat ("ParseJson >> Parse level_design error, create new level_design instead >> error :{0} >> StackTrace:{1}", e.Message, e.StackTrace);
		}
		if (level_design == null) {
			level_design = new LevelDesign ();
		}
		if (string.IsNullOrEmpty (level_design.theme)) {
			level_design.SetTheme (EnvironmentTheme.hills);
		}
		if (level_design.unit_queue == null) {
			level_design.unit_queue = new List<UnitInfoVO> ();
		}
		if (level_design.element_weight == null) {
			level_design.element_weight = new Dictionary<string, double> ();
		}
		if (level_design.stats_multiplier == null) {
			level_design.stats_multiplier = new StatsModifier (1);
		}
		return level_design;
	}

	public EnvironmentTheme GetTheme() {
		// theme must hold an exact EnvironmentTheme name, or Enum.Parse throws.
		return (EnvironmentTheme)Enum.Parse(typeof(EnvironmentTheme), theme);
	}
	
	public void SetTheme(EnvironmentTheme value) {
		theme = Enum.GetName(typeof(EnvironmentTheme), value);
	}
}

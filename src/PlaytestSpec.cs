/*
 * Describes one playtest batch: the level and team as JSON, the collected results and their
 * averaged statistics. Finished turns true once repeat falls below 1, so the default of 1 starts
 * unfinished.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaytestSpec {
	public int repeat = 1;
	public string levelName;
	public string levelId;
	public string levelJson;
	public string teamJson;
	public bool saved;
	public float winRate;
	public float avgWaveCount;
	public int medianWave;
	public float avgWaveWin;
	public float avgWaveLose;
	public float avgScore;
	public float avgAttack;
	public float avgDamage;
	public int teamTotalHP;
	public float teamAvgAtkStats;
	public List<PlaytestResult> results = new List<PlaytestResult>();
	public bool Finished{
		get{
			return repeat < 1;
		}
	}
}

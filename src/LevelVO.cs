/*
 * Holds one level's settings, costs, chest ranges, rewards and the player's play statistics for
 * it. The play count and score properties merge the stored fields with the player's played-level
 * entry for this id, which is searched for again on every read. Name, description, scouting text
 * and drop list are fetched by id from the level service each time they are read. friendScore
 * turns the friendsPlayed table into a fresh list of scores.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class LevelVO {
	public String id;
	public String type;
	public int index;
	public int stamina_cost;

	public int sc1_cost;
	public int hc1_cost;

	public int min_total_chest_value_for_sc1;
	public int max_total_chest_value_for_sc1;
	public int min_chest_count_for_sc1;
	public int max_chest_count_for_sc1;

	public int min_total_chest_value_for_tp;
	public int max_total_chest_value_for_tp;
	public int min_chest_count_for_tp;
	public int max_chest_count_for_tp;

	public readonly string character_chest_pool;
	public readonly int min_chest_count_for_character_chest_pool;
	public readonly int max_chest_count_for_character_chest_pool;

	public readonly string equipment_chest_pool;
	public readonly int min_chest_count_for_equipment_chest_pool;
	public readonly int max_chest_count_for_equipment_chest_pool;

	public readonly string boss_chest_pool;
	public readonly int min_chest_count_for_boss_chest_pool;
	public readonly int max_chest_count_for_boss_chest_pool;
		
	public int reward_xp;
	public int reward_sc1;
	public int reward_hc1_once;
	public int reward_tp;
	public int reward_fame;

	public int pay_to_continue_enabled;
	public string level_design;
	public int play_count;
	public int last_score;
	public int max_score;

	public string difficulty;
	public string src_url;
	public string tutorial_design;
	public string tutorial_characters;
	public string first_time_reward_image;
	public string first_time_reward_type;
	public string first_time_reward_id;
	public string first_time_reward_amount;

	public List<String> friendFBIDOnLevel = new List<string>();

	public List<FriendScoreVO> fakeFriends = new List<FriendScoreVO>();

	public AttackDistribution attackDistribution;

	/// <summary>
	/// The stored count and the played-level entry's count are added together. For example,
	/// play_count 3 with an entry whose play_count is 5 reads as 8. The setter writes only the
	/// stored field, so after setting 2 a read still adds the entry's count and gives 7.
	/// </summary>
	public int PlayCount {
		get {
			int playCount = play_count;

			// Get played_level (FriendPlayedLevelVO)
			FriendPlayedLevelVO playedLevel = PlayedStatistic;

			// If played_level enabled, add played_level.playcount to current play_count
			if (playedLevel != null) {
				playCount += playedLevel.play_count;
			}
			return playCount;
		}
		set { play_count = value; }
	}

	/// <summary>
	/// When an entry exists, its last score replaces the stored one outright and is not combined
	/// with it.
	/// </summary>
	public int LastScore {
		get {
			int lastScore = last_score;

			// Get played_level (FriendPlayedLevelVO)
			FriendPlayedLevelVO playedLevel = PlayedStatistic;

			// If played_level enabled, use played_level.last_score instead
			if (playedLevel != null) {
				lastScore = playedLevel.last_score;
			}
			return lastScore;
		}
		set { last_score = value; }
	}

	/// <summary>
	/// The higher of the two values wins. A stored 120 with an entry of 90 reads 120, and with an
	/// entry of 150 it reads 150.
	/// </summary>
	public int MaxScore {
		get {
			int maxScore = max_score;

			// Get played_level (FriendPlayedLevelVO)
			FriendPlayedLevelVO playedLevel = PlayedStatistic;

			// If played_level enabled, take the higher of both max scores
			if (playedLevel != null && playedLevel.max_score > maxScore) {
				maxScore = playedLevel.max_score;
			}
			return maxScore;
		}
		set { max_score = value; }
	}

	public bool IsEvent = false;

	/// <summary>
	/// Only a value of 1 changes anything. Any other value leaves IsEvent as it is, so this setter
	/// never turns a true flag back to false.
	/// </summary>
	public int is_event {
		set {
			if (value == 1) {
				IsEvent = true;
			}
		}
	}

	public string localnotif_key;


    public string LevelName
    {
        get 
        {
            return ApiHandleService<LevelService>.Instance.GetLevelName(id);
        }
    }

    public string LevelDescription
    {
        get 
        {
            return ApiHandleService<LevelService>.Instance.GetLevelDescription(id);
        }
    }

    public string LevelScouting
    {
        get 
        {
            return ApiHandleService<LevelService>.Instance.GetLevelScouting(id);
        }
    }

    public List<string> LevelsDropList
    {
        get
        {
            var items = ApiHandleService<LevelService>.Instance.GetLevelsDropList(id);
            return items;            
        }
    }

	public Dictionary<PlayerRO, FriendPlayedLevelVO> friendsPlayed = new Dictionary<PlayerRO, FriendPlayedLevelVO>();
	public Dictionary<PlayerRO, FriendPlayedLevelVO> friendsStack = new Dictionary<PlayerRO, FriendPlayedLevelVO>();
	public String fake_friend_src;

	/// <summary>
	/// The best scores of the friends who played this level, built anew on each read.
	/// </summary>
	public List<FriendScoreVO> friendScore
	{
		get
		{
			List<FriendScoreVO> scores = new List<FriendScoreVO>();
			foreach (KeyValuePair<PlayerRO, FriendPlayedLevelVO> friend in friendsPlayed)
			{
				FriendScoreVO score = new FriendScoreVO();
				// A friend with no user record still adds a score, with a null fbid.
				score.fbid = friend.Key.user != null ? friend.Key.user.facebook_id : null;
				score.score = friend.Value.max_score;
				scores.Add(score);
			}
			return scores;
		}
	}

	public Vector3 worldPosition;

    public FriendPlayedLevelVO PlayedStatistic
    {
        get
        {
            // Entries with an empty level id are skipped. Find returns the first match, or null
            // when there is none, and the stat properties then fall back to the stored fields
            // alone.
            return ApiHandleService<PlayerService>.Instance.player.played_levels.Find(level => !string.IsNullOrEmpty(level.level_id) && level.level_id.Equals(id));
        }
    }

}

/*
 * Reports a finished normal level by POST. It sends the level id, score, chest amount, enemies
 * defeated, highest damage, the chest character string and a friend-helper flag. The constructor
 * stores every argument and then builds the parameters once from them.
 */
using System.Collections.Generic;

public class APILondonFinishNormalLevel : APIRequestClass
{
	private string levelId;
	private int score;
	private int chestSC1;
	private int totalEnemiesDefeated;
	private int highestDamage;
	private string chestCharacterMap;
	private bool isHelperFromFriend;

	public APILondonFinishNormalLevel(string levelId, int score, int chestSC1, int totalEnemiesDefeated, int highestDamage, string chestCharacterMap, bool isHelperFromFriend, ServiceCallbackAction OnServiceCallbacked)
		: base("APILondonFinishNormalLevel", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.levelId = levelId;
		this.score = score;
		this.chestSC1 = chestSC1;
		this.totalEnemiesDefeated = totalEnemiesDefeated;
		this.highestDamage = highestDamage;
		this.chestCharacterMap = chestCharacterMap;
		this.isHelperFromFriend = isHelperFromFriend;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("level_id", levelId));
		// Integers go out as their default ToString text, so a score of 1200 is sent as "1200".
		param.Add(new APIParameter("score", score.ToString()));
		param.Add(new APIParameter("chest_sc1", chestSC1.ToString()));
		param.Add(new APIParameter("total_enemies_defeated", totalEnemiesDefeated.ToString()));
		param.Add(new APIParameter("highest_damage", highestDamage.ToString()));
		// Passed through as given; this class neither builds nor checks its contents.
		param.Add(new APIParameter("chest_characters", chestCharacterMap));
		// The bool is sent as "1" for true and "0" for false.
		param.Add(new APIParameter("used_friends_helper", isHelperFromFriend ? "1" : "0"));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

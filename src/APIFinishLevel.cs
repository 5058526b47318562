/*
 * Builds a POST request reporting a finished level. Three of its values arrive as ready-made JSON
 * strings and pass through untouched, while score, battleWin and usedFriendsHelper are ints turned
 * into decimal text.
 */
using System.Collections.Generic;

public class APIFinishLevel : APIRequestClass
{
	private string levelId;
	private string rewardItemJson;
	private string balanceJson;
	private int score;
	private string statJson;
	private int battleWin;
	private int usedFriendsHelper;

	public APIFinishLevel(string levelId, string rewardItemJson, string balanceJson, int score, string statJson, int battleWin, int usedFriendsHelper, ServiceCallbackAction OnServiceCallbacked)
		: base("APIFinishLevel", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.levelId = levelId;
		this.rewardItemJson = rewardItemJson;
		this.balanceJson = balanceJson;
		this.score = score;
		this.statJson = statJson;
		this.battleWin = battleWin;
		this.usedFriendsHelper = usedFriendsHelper;
		// This comes after all seven assignments because GetBasicParameter reads every field.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("level_id", levelId));
		// rewardItemJson is neither parsed nor checked here; whatever text the caller built is
		// sent as reward_items.
		param.Add(new APIParameter("reward_items", rewardItemJson));
		param.Add(new APIParameter("balance", balanceJson));
		// An int such as 1200 is sent as "1200", and battleWin and usedFriendsHelper below are
		// converted the same way.
		param.Add(new APIParameter("score", score.ToString()));
		param.Add(new APIParameter("stat", statJson));
		param.Add(new APIParameter("battle_win", battleWin.ToString()));
		param.Add(new APIParameter("used_friends_helper", usedFriendsHelper.ToString()));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

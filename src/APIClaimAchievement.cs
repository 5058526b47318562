/*
 * Builds a POST request that sends a single achievement id under the key achievement_id.
 */
using System.Collections.Generic;

public class APIClaimAchievement : APIRequestClass
{
	private string achievementId;

	public APIClaimAchievement(string achievementId, ServiceCallbackAction OnServiceCallbacked)
		: base("APIClaimAchievement", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.achievementId = achievementId;
		// This comes after achievementId is stored because GetBasicParameter reads it.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// The achievementId field is sent under the snake_case key achievement_id.
		param.Add(new APIParameter("achievement_id", achievementId));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

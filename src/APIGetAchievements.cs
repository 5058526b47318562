/*
 * Builds a parameterless GET request named APIGetAchievements and hands the callback to the base
 * class.
 */
using System.Collections.Generic;

public class APIGetAchievements : APIRequestClass
{
	public APIGetAchievements(ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetAchievements", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// Returns an empty array, since this request needs no inputs.
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

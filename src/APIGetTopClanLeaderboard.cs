/*
 * Builds a parameterless GET request named APIGetTopClanLeaderboard and passes the callback on to
 * the base class.
 */
using System.Collections.Generic;

public class APIGetTopClanLeaderboard : APIRequestClass
{
	public APIGetTopClanLeaderboard(ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetTopClanLeaderboard", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// An empty array means no keys are sent by this class.
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

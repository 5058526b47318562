/*
 * Sends a GET to the APILeaderboardGet endpoint with no parameters. Because the parameter array is
 * empty, the base ServicesURL adds no query string.
 */
using System.Collections.Generic;

public class APILeaderboardGet : APIRequestClass
{
	public APILeaderboardGet(ServiceCallbackAction OnServiceCallbacked)
		: base("APILeaderboardGet", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

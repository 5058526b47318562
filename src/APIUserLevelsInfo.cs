/*
 * Sends a GET to the APIUserLevelsInfo endpoint with no parameters, so the address is just the
 * server URL plus the endpoint name.
 */
using System.Collections.Generic;

public class APIUserLevelsInfo : APIRequestClass
{
	public APIUserLevelsInfo(ServiceCallbackAction OnServiceCallbacked)
		: base("APIUserLevelsInfo", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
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

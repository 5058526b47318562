/*
 * Builds a POST request named APIContinueLevel that carries no parameters of its own.
 */
using System.Collections.Generic;

public class APIContinueLevel : APIRequestClass
{
	public APIContinueLevel(ServiceCallbackAction OnServiceCallbacked)
		: base("APIContinueLevel", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// Returns an empty array, so this request adds nothing to what the base sends.
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

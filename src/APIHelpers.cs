/*
 * Builds a parameterless GET request named APIHelpers and hands the callback to the base class.
 */
using System.Collections.Generic;

public class APIHelpers : APIRequestClass
{
	public APIHelpers(ServiceCallbackAction OnServiceCallbacked)
		: base("APIHelpers", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// Returns an empty array, so this class contributes no keys.
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

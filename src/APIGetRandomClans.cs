/*
 * Builds a parameterless GET request named APIGetRandomClans and hands the callback to the base
 * class.
 */
using System.Collections.Generic;

public class APIGetRandomClans : APIRequestClass
{
	public APIGetRandomClans(ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetRandomClans", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// Returns an empty array, so this class adds no parameters.
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

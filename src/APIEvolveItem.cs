/*
 * Builds a POST request that names one item by its iuid string and sends that string as the only
 * parameter.
 */
using System.Collections.Generic;

public class APIEvolveItem : APIRequestClass
{
	private string iuid;

	public APIEvolveItem(string iuid, ServiceCallbackAction OnServiceCallbacked)
		: base("APIEvolveItem", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.iuid = iuid;
		// This is called after iuid is stored; before that assignment the field is still null.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("iuid", iuid));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

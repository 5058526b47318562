/*
 * Builds a POST request that names one character by its cuid string and sends that string as the
 * only parameter.
 */
using System.Collections.Generic;

public class APICharacterEvolve : APIRequestClass
{
	private string cuid;

	public APICharacterEvolve(string cuid, ServiceCallbackAction OnServiceCallbacked)
		: base("APICharacterEvolve", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.cuid = cuid;
		// This is filled after cuid is stored; before that assignment the field is still null.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("cuid", cuid));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

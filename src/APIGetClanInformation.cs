/*
 * Builds a GET request that asks by a single clan id, sent under the key clan_id.
 */
using System.Collections.Generic;

public class APIGetClanInformation : APIRequestClass
{
	private string clanId;

	public APIGetClanInformation(string clanId, ServiceCallbackAction OnServiceCallbacked)
		: base("APIGetClanInformation", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.clanId = clanId;
		// This must follow the assignment so that the clan_id parameter carries the caller's
		// value.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("clan_id", clanId));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

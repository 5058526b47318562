/*
 * Searches clans by name with a GET. The base class escapes the name into the query, so "Red Fox"
 * becomes "clan_name=Red%20Fox" and a null name becomes "clan_name=".
 */
using System.Collections.Generic;

public class APISearchClan : APIRequestClass
{
	private string clanName;

	public APISearchClan(string clanName, ServiceCallbackAction OnServiceCallbacked)
		: base("APISearchClan", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.clanName = clanName;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("clan_name", clanName));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

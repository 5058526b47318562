/*
 * Sends a clan id and a password by POST to the APIJoinClanImmediately endpoint as form fields.
 * The base class turns basicParam into the form and hands the server's reply to the callback.
 */
using System.Collections.Generic;

public class APIJoinClanImmediately : APIRequestClass
{
	private string clanId;
	private string password;

	public APIJoinClanImmediately(string clanId, string password, ServiceCallbackAction OnServiceCallbacked)
		: base("APIJoinClanImmediately", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.clanId = clanId;
		this.password = password;
		// Runs after the assignments because GetBasicParameter reads the fields. basicParam is
		// built only here.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("clan_id", clanId));
		param.Add(new APIParameter("password", password));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

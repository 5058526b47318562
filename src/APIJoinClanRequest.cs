/*
 * Sends a clan id, a password and a message by POST to the APIJoinClanRequest endpoint. It has the
 * same clan_id and password fields as APIJoinClanImmediately, plus the message.
 */
using System.Collections.Generic;

public class APIJoinClanRequest : APIRequestClass
{
	private string clanId;
	private string password;
	private string message;

	public APIJoinClanRequest(string clanId, string password, string message, ServiceCallbackAction OnServiceCallbacked)
		: base("APIJoinClanRequest", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.clanId = clanId;
		this.password = password;
		this.message = message;
		// Must follow the assignments above, since GetBasicParameter copies the fields. The base
		// form sends a null field as an empty value.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("clan_id", clanId));
		param.Add(new APIParameter("password", password));
		param.Add(new APIParameter("message", message));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

/*
 * Builds a POST request with a single parameter, username, which holds the new name exactly as it
 * was passed in.
 */
using System.Collections.Generic;

/// <summary>
/// Sets the player's name; the reply is the changed player: {"user": {...}}.
/// </summary>
public class APIChangeUserName : APIRequestClass
{
	private string username;

	public APIChangeUserName(string username, ServiceCallbackAction OnServiceCallbacked) : base("APIChangeUserName", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.username = username;
		// This is built after username is set, since GetBasicParameter reads that field.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("username", username));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

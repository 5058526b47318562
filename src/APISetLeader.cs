using System.Collections.Generic;

/// <summary>
/// Makes one of the player's characters the leader; the reply is the changed player:
/// {"user": {"leader": iuid, ...}}.
/// </summary>
public class APISetLeader : APIRequestClass
{
	private string iuid;

	public APISetLeader(string iuid, ServiceCallbackAction OnServiceCallbacked) : base("APISetLeader", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.iuid = iuid;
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

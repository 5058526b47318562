/*
 * Sends a POST to the APIRejectClanRequest endpoint naming a clan, a uuid and a timestamp.
 */
using System.Collections.Generic;

public class APIRejectClanRequest : APIRequestClass
{
	private string clanId;
	private string uuid;
	private string timestamp;

	public APIRejectClanRequest(string clanId, string uuid, string timestamp, ServiceCallbackAction OnServiceCallbacked)
		: base("APIRejectClanRequest", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.clanId = clanId;
		this.uuid = uuid;
		this.timestamp = timestamp;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("clan_id", clanId));
		param.Add(new APIParameter("uuid", uuid));
		// The timestamp is a string and goes out unchanged; the base form sends a null value as
		// empty.
		param.Add(new APIParameter("timestamp", timestamp));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

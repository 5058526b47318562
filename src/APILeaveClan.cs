/*
 * Sends a POST to the APILeaveClan endpoint with the clan id, a uuid and a chat message.
 */
using System.Collections.Generic;

public class APILeaveClan : APIRequestClass
{
	private string clanId;
	private string uuid;
	private string chatMessage;

	public APILeaveClan(string clanId, string uuid, string chatMessage, ServiceCallbackAction OnServiceCallbacked)
		: base("APILeaveClan", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.clanId = clanId;
		this.uuid = uuid;
		this.chatMessage = chatMessage;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("clan_id", clanId));
		param.Add(new APIParameter("uuid", uuid));
		// The chatMessage field goes out under the name "message", the same field name that
		// APIJoinClanRequest uses.
		param.Add(new APIParameter("message", chatMessage));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

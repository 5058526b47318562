/*
 * Builds a POST request that changes one member's role in a clan, sending the clan id, the member
 * uuid, an int role and a chat message.
 */
using System.Collections.Generic;

public class APIChangeClanMemberRole : APIRequestClass
{
	private string clanId;
	private string uuid;
	private int roleId;
	private string chatMessage;

	public APIChangeClanMemberRole(string clanId, string uuid, int roleId, string chatMessage, ServiceCallbackAction OnServiceCallbacked)
		: base("APIChangeClanMemberRole", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.clanId = clanId;
		this.uuid = uuid;
		this.roleId = roleId;
		this.chatMessage = chatMessage;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("clan_id", clanId));
		param.Add(new APIParameter("uuid", uuid));
		// The role is an int and is sent as its decimal text, so a roleId of 2 goes out as "2".
		param.Add(new APIParameter("role", roleId.ToString()));
		// The chatMessage field travels under the key message.
		param.Add(new APIParameter("message", chatMessage));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

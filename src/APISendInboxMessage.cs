/*
 * Sends an inbox message by POST from one social id to another. The int type goes out as its
 * decimal text, so type 3 is sent as "3".
 */
using System.Collections.Generic;

public class APISendInboxMessage : APIRequestClass
{
	private string fromSocialId;
	private string toSocialId;
	private int messageType;

	public APISendInboxMessage(string fromSocialId, string toSocialId, int messageType, ServiceCallbackAction OnServiceCallbacked)
		: base("APISendInboxMessage", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.fromSocialId = fromSocialId;
		this.toSocialId = toSocialId;
		this.messageType = messageType;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("from_social_id", fromSocialId));
		param.Add(new APIParameter("to_social_id", toSocialId));
		// The messageType field is sent under the shorter name "type".
		param.Add(new APIParameter("type", messageType.ToString()));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

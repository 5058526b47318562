/*
 * Sends a POST to the APIStartLevel endpoint with a level id, a helper uuid and a
 * used-friends-helper value.
 */
using System.Collections.Generic;

public class APIStartLevel : APIRequestClass
{
	private string levelId;
	private int helperUUID;
	private int usedFriendsHelper;

	public APIStartLevel(string levelId, int helperUUID, int usedFriendsHelper, ServiceCallbackAction OnServiceCallbacked)
		: base("APIStartLevel", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.levelId = levelId;
		this.helperUUID = helperUUID;
		this.usedFriendsHelper = usedFriendsHelper;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("level_id", levelId));
		param.Add(new APIParameter("helper_uuid", helperUUID.ToString()));
		// The finish requests map a bool to "1" or "0", but this sends whatever int the caller
		// passes.
		param.Add(new APIParameter("used_friends_helper", usedFriendsHelper.ToString()));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

/*
 * Builds a POST request that sends a lobby id, a clan id and a message timestamp, all three as
 * plain strings.
 */
using System.Collections.Generic;

public class APIDestroyLobby : APIRequestClass
{
	private string lobbyId;
	private string clanId;
	private string messageTimestamp;

	public APIDestroyLobby(string lobbyId, string clanId, string messageTimestamp, ServiceCallbackAction OnServiceCallbacked)
		: base("APIDestroyLobby", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.lobbyId = lobbyId;
		this.clanId = clanId;
		this.messageTimestamp = messageTimestamp;
		// This comes after the three assignments so that no parameter is left null.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("lobby_id", lobbyId));
		param.Add(new APIParameter("clan_id", clanId));
		// The messageTimestamp field goes out under the key timestamp.
		param.Add(new APIParameter("timestamp", messageTimestamp));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

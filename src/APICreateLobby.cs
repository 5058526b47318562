/*
 * Builds a POST request that sends a single lobby id under the key lobby_id.
 */
using System.Collections.Generic;

public class APICreateLobby : APIRequestClass
{
	private string lobbyId;

	public APICreateLobby(string lobbyId, ServiceCallbackAction OnServiceCallbacked)
		: base("APICreateLobby", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.lobbyId = lobbyId;
		// This must follow the assignment, since GetBasicParameter reads lobbyId.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("lobby_id", lobbyId));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

using System.Collections.Generic;
using LitJson;

/// <summary>
/// Stores the player's teams; teams is the JSON list of {id, characters: [{iuid, position}]}. The
/// reply is the changed player: {"user": {"teams": [...]}}.
/// </summary>
public class APISaveTeams : APIRequestClass
{
	private List<TeamRO> teams;

	public APISaveTeams(List<TeamRO> teams, ServiceCallbackAction OnServiceCallbacked) : base("APISaveTeams", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.teams = teams;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("teams", JsonMapper.ToJson(teams)));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

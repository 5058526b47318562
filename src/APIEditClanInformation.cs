/*
 * Builds a POST request from one ClanVO that sends the same six clan fields as clan creation, plus
 * clan_id read from clanInfo.id.
 */
using System.Collections.Generic;

public class APIEditClanInformation : APIRequestClass
{
	private ClanVO clanInfo;

	public APIEditClanInformation(ClanVO clanInfo, ServiceCallbackAction OnServiceCallbacked)
		: base("APIEditClanInformation", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.clanInfo = clanInfo;
		// clanInfo must be non-null at this point, because GetBasicParameter dereferences it
		// immediately.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// The clan_id key is the one addition over clan creation; without it, the parameter set
		// would match APICreateClan exactly.
		param.Add(new APIParameter("clan_id", clanInfo.id));
		param.Add(new APIParameter("clan_name", clanInfo.clan_name));
		param.Add(new APIParameter("clan_description", clanInfo.clan_description));
		param.Add(new APIParameter("clan_logo", clanInfo.clan_logo));
		// The clan type is the only value here that is turned into text with ToString.
		param.Add(new APIParameter("clan_type", clanInfo.clan_type.ToString()));
		param.Add(new APIParameter("clan_trophies_requirement", clanInfo.clan_trophies_requirement));
		param.Add(new APIParameter("clan_location", clanInfo.clan_location));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

/*
 * Builds a POST request that sends an event id and a GachaType, with the enum's member name as the
 * value.
 */
using System.Collections.Generic;

public class APIGacha : APIRequestClass
{
	public enum GachaType
	{
		single,
		multiple
	}

	private string eventId;
	private GachaType gachaType;

	public APIGacha(string eventId, GachaType gachaType, ServiceCallbackAction OnServiceCallbacked)
		: base("APIGacha", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.eventId = eventId;
		this.gachaType = gachaType;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("event_id", eventId));
		// Enum ToString gives the member name, so GachaType.multiple is sent as "multiple";
		// renaming a member changes what is sent.
		param.Add(new APIParameter("gacha_type", gachaType.ToString()));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

/*
 * Sends the consecutive and total login day counts by POST as two form fields.
 */
using System.Collections.Generic;
using System.Globalization;

public class APISaveLoginDays : APIRequestClass
{
	private float consecutiveLoginDays;
	private float totalLoginDays;

	public APISaveLoginDays(float consecutiveLoginDays, float totalLoginDays, ServiceCallbackAction OnServiceCallbacked)
		: base("APISaveLoginDays", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.consecutiveLoginDays = consecutiveLoginDays;
		this.totalLoginDays = totalLoginDays;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// Invariant culture keeps '.' as the decimal mark. So 2.5 is sent as "2.5" even where the
		// device culture would write "2,5", and a whole count such as 7 goes out as "7".
		param.Add(new APIParameter("consecutive_login_days", consecutiveLoginDays.ToString(CultureInfo.InvariantCulture)));
		param.Add(new APIParameter("total_login_days", totalLoginDays.ToString(CultureInfo.InvariantCulture)));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

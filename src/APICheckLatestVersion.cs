/*
 * Builds a parameterless GET request and declares ResultClass, a shape with a single int field
 * named should_force_update.
 */
using System.Collections.Generic;

public class APICheckLatestVersion : APIRequestClass
{
	/// <summary>
	/// Nothing in this class fills ResultClass; it only declares the field.
	/// </summary>
	public class ResultClass
	{
		public int should_force_update;
	}

	public APICheckLatestVersion(ServiceCallbackAction OnServiceCallbacked)
		: base("APICheckLatestVersion", RequestType.Actual, RequestMethod.GET, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

/*
 * Builds a POST request named APIExpandEquipmentSlot that adds no parameters of its own.
 */
using System.Collections.Generic;

public class APIExpandEquipmentSlot : APIRequestClass
{
	public APIExpandEquipmentSlot(ServiceCallbackAction OnServiceCallbacked)
		: base("APIExpandEquipmentSlot", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		// An empty array means this class contributes no keys.
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

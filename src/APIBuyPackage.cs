/*
 * Builds a POST request that sends a purchase's receipt, signature and store together with a
 * package id, all as plain strings.
 */
using System.Collections.Generic;

public class APIBuyPackage : APIRequestClass
{
	private string receipt;
	private string signature;
	private string store;
	private string packageId;

	public APIBuyPackage(string receipt, string signature, string store, string packageId, ServiceCallbackAction OnServiceCallbacked)
		: base("APIBuyPackage", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.receipt = receipt;
		this.signature = signature;
		this.store = store;
		this.packageId = packageId;
		// This must follow the four assignments because GetBasicParameter reads each field.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("receipt", receipt));
		param.Add(new APIParameter("signature", signature));
		param.Add(new APIParameter("store", store));
		// The packageId field is sent under the snake_case key package_id.
		param.Add(new APIParameter("package_id", packageId));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

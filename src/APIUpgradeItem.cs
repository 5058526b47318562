/*
 * Sends by POST the iuid of the item to upgrade and a JSON array of material iuids, such as
 * ["m1","m2"].
 */
using System.Collections.Generic;
using LitJson;

public class APIUpgradeItem : APIRequestClass
{
	/// <summary>
	/// A result shape that pairs a PlayerRO with an int bonusUpgrade.
	/// </summary>
	public class UpgradeItemResult
	{
		public PlayerRO playerRO;
		public int bonusUpgrade;
	}

	private string iuid;
	private string[] materialIuids;

	public APIUpgradeItem(string iuid, string[] materialIuids, ServiceCallbackAction OnServiceCallbacked)
		: base("APIUpgradeItem", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.iuid = iuid;
		this.materialIuids = materialIuids;
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("iuid", iuid));
		param.Add(new APIParameter("material_iuids", JsonMapper.ToJson(materialIuids)));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

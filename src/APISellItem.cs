/*
 * Sends the items to sell by POST as one JSON field, which LitJson writes from the entry list.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Sells inventory items; items is a JSON array of {iuid, amount}.
/// </summary>
public class APISellItem : APIRequestClass
{
	/// <summary>
	/// Each entry serializes through its public fields, giving objects such as
	/// {"iuid":"a1","amount":2}.
	/// </summary>
	public class APISellItemsEntry
	{
		public string iuid;
		public int amount;

		/// <summary>
		/// A parameterless constructor lets a mapper such as LitJson's create entries when reading
		/// JSON.
		/// </summary>
		public APISellItemsEntry()
		{
		}

		public APISellItemsEntry(string iuid, int amount)
		{
			this.iuid = iuid;
			this.amount = amount;
		}
	}

	private List<APISellItemsEntry> items;

	public APISellItem(List<APISellItemsEntry> items, ServiceCallbackAction OnServiceCallbacked)
		: base("APISellItem", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.items = items;
		// The JSON is written here, so entries added to the list afterwards are not sent.
		basicParam = GetBasicParameter();
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("items", JsonMapper.ToJson(items)));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

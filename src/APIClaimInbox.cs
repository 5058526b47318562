using System.Collections.Generic;
using LitJson;

/// <summary>
/// Claims inbox entries; inbox_ids is a JSON array of the entries' ids.
/// </summary>
public class APIClaimInbox : APIRequestClass
{
	private List<InboxEntryRO> entries;

	public List<InboxEntryRO> Entries
	{
		get { return entries; }
	}

	public APIClaimInbox(List<InboxEntryRO> entries, ServiceCallbackAction OnServiceCallbacked)
		: base("APIClaimInbox", RequestType.Actual, RequestMethod.POST, ServerSpecification.Generic, OnServiceCallbacked)
	{
		this.entries = new List<InboxEntryRO>(entries);
		basicParam = GetBasicParameter();
	}

	/// <summary>
	/// Drops the entries another request has already claimed; the parameters were sent with the
	/// request, so only what this request reports back changes.
	/// </summary>
	public void RemoveDuplicatedClaimed(List<InboxEntryRO> claimedEntries)
	{
		entries.RemoveAll(entry => claimedEntries.Contains(entry));
	}

	protected override APIParameter[] GetBasicParameter()
	{
		List<string> ids = new List<string>();
		foreach (InboxEntryRO entry in entries)
		{
			ids.Add(entry.id);
		}

		List<APIParameter> param = new List<APIParameter>();
		param.Add(new APIParameter("inbox_ids", JsonMapper.ToJson(ids)));
		return param.ToArray();
	}

	public override string DoLogic()
	{
		return string.Empty;
	}
}

/// <summary>
/// A top-up milestone from the CMS (milestones): a reward the player can claim once the gift
/// points of their purchases reach gift_point.
/// </summary>
public class TopupMilestoneVO
{
	public string id;
	public int gift_point;
	public string reward_image;

	public string Name
	{
		get { return ApiHandleService<TopupMilestoneService>.Instance.GetName(id); }
	}

	public string Description
	{
		get { return ApiHandleService<TopupMilestoneService>.Instance.GetDescription(id); }
	}
}

/// <summary>
/// A friend's best score on a level; fake friends fill the list when there are too few real ones.
/// </summary>
public class FriendScoreVO
{
	public string fbid;
	public int score;
	public bool fake;
}

/// <summary>
/// Tabs of the Facebook friends dialog, in the order of its tab contents.
/// </summary>
public enum FbMode
{
    InviteFriends = 0,
    Friends = 1
}

/// <summary>
/// Obsolete record holding a reward's type, reward ID and character ID.
/// </summary>
[System.Obsolete]
public class GachaReward {
    public string rewardType;
    public string rewardID;
    public string characterID;
}

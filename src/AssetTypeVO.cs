/// <summary>
/// The sprite an item id shows (asset_type): currencies, energy, and other rewards.
/// </summary>
public class AssetTypeVO
{
	public string id;
	public string src;
}

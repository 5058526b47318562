/*
 * Ribbon confirmation for creating a guild, loading the "DarkCreateClanConfirmDialog" content.
 */
using UnityEngine.UI;

public class LondonCreateClanConfirmation : LondonRibbonDialog
{
	public static LondonCreateClanConfirmation Init(string contentPrefab = "")
	{
		return Init<LondonCreateClanConfirmation>(LondonRibbonDialog.layoutPrefabName, "DarkCreateClanConfirmDialog");
	}
	
	/// <summary>
	/// Inspector-assigned label; nothing in this class writes to it.
	/// </summary>
	public Text priceText;
	
	public override void InitializeDialog()
	{
		base.InitializeDialog ();
		disableNButton = false;
		
	}
}

/*
 * Ribbon notice that the guild feature is unlocked, with the image above the text and a single OK
 * button that goes back.
 */
public class LondonClanUnlockedDialog : LondonRibbonDialog
{

	public static LondonClanUnlockedDialog Init()
	{
		return Init<LondonClanUnlockedDialog>(LondonRibbonDialog.layoutPrefabName, "DarkClanUnlockedDialog");
	}
	
	public override void InitializeDialog()
	{
		// These flags are set before base.InitializeDialog so the base builds the dialog with no
		// "no" button and no header.
		disableNButton = true;
		disableHeader = true;
		contentMode = LondonRibbonDialog.ContentMode.ImageOnTop;
		base.InitializeDialog ();
		
		SetButton(yesButton, () => { Back();}, Util.GetWord("text_button_ok", "OK"));
	}
}

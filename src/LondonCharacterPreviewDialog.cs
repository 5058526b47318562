/*
 * Shows a hero read-only: it reuses the character dialog content with the upgrade panel hidden and
 * the bottom message shown, and fills only the name, model, element and ability pattern. Showing
 * replaces the base steps, so no lessons, button wiring, slot refresh or data-loaded event run,
 * and this Init does not set a hero, so the caller must call SetCharacter before showing.
 */
public class LondonCharacterPreviewDialog : LondonCharacterDialog
{
	public static LondonCharacterPreviewDialog Init(MainDialogsSet ds) {
		LondonCharacterPreviewDialog dialog = Init<LondonCharacterPreviewDialog>("LondonSimpleDarkDialog", ds, "CharacterDialog");

        dialog.title.text = Util.GetWord("heroes_button", "Heroes");
		dialog.headerBottomBorder.SetActive(true);

		dialog.showUpgradePanel = false;
		dialog.showBottomMessage = true;

		dialog.headerBottomBorder.SetActive(true);
		return dialog;
	}

	protected override void Showing() {
		FillCharacter();
	}

	public override void InitializeDialog() {
        base.InitializeDialog();
	}

	protected override void FillCharacterUpgradeInfo() {

	}
}

/*
 * Base for the dark-styled dialogs: its Init overloads load content into the
 * "LondonSimpleDarkDialog" layout, with or without a dialog set. It also owns a loader spinner
 * that ShowSpinner creates on first use and shows, and HideSpinner destroys.
 */
public class LondonBaseDarkDialog : InfinityBaseDialogClass {

	/// <summary>
	/// Public, static and writable, so changing it affects every later Init through this class.
	/// </summary>
	public static string baseDialogLayoutPrefabName = "LondonSimpleDarkDialog";

	public static LondonBaseDarkDialog Init(MainDialogsSet ds, string contentPrefab = "") {
		return Init<LondonBaseDarkDialog>(baseDialogLayoutPrefabName, ds, contentPrefab);
	}

	public static LondonBaseDarkDialog Init(string contentPrefab = "") {
		return Init<LondonBaseDarkDialog>(baseDialogLayoutPrefabName, contentPrefab);
	}

	protected LondonLoaderModal spinner;

	public void ShowSpinner() {
		if (spinner == null) {
			spinner = LondonLoaderModal.Init();
		}
		spinner.Show();
	}

	public void HideSpinner() {
		if (spinner == null ) return;

		spinner.DestroyDialog();
		spinner = null;

	}

}

/*
 * Offers a grid with English and Thai entries, where the current locale's entry is marked and its
 * button disabled. Tapping the other entry hides this dialog and then asks for confirmation in a
 * ribbon dialog. Yes records the choice, switches the locale, refreshes fonts and restarts the
 * network UI.
 */
using UnityEngine;

public class LondonLanguagesDialog : InfinityGridList
{
	#region Init

	public static LondonLanguagesDialog Init(MainDialogsSet ds)
	{
		return Init<LondonLanguagesDialog>(prefab: "LondonSimpleDarkDialog", ds: ds, content: "DarkLanguagesDialog");
	}
	#endregion

	public override void InitializeDialog()
	{
		disableYButton = true;
		disableNButton = true;
		disableCButton = true;
		disableQuestionButton = true;
		base.InitializeDialog();

		SetOnShowingAction(() =>
		{
			FillDialog();
			dialogEvents.RaiseDataLoadedEvent();
		});

	}

	private void FillDialog()
	{
		EraseList(list.transform);
		title.text = Util.GetWord("languages", "Languages");
		
		#region English
		LanguageItem englishItem = LanguageItem.CreateObject(list);
		englishItem.SetImage("english");
		englishItem.SetTitle("English");
		englishItem.SetLocale("en_US");
		// Removing all listeners first leaves this click handler as the only one on the button.
		englishItem.button.onClick.RemoveAllListeners();
		englishItem.button.onClick.AddListener(()=>
			{
				Hide(new ClosedDialogAction(() =>
					{
						SelectLanguage(englishItem);
					}));
			});
		// The locales are compared case-insensitively, so "EN_us" matches "en_US"; the current
		// language cannot be picked again.
		if (string.Equals(ClientSetting.Instance.GetCurrentLocale().ToLower(), englishItem.locale.ToLower()))
		{
			englishItem.SelectLanguage();
			englishItem.button.interactable = false;
		}
		#endregion

		#region Thai
		LanguageItem thaiItem = LanguageItem.CreateObject(list);
		thaiItem.SetImage("thai");
		thaiItem.SetTitle("Thai");
		thaiItem.SetLocale("th_TH");
		thaiItem.button.onClick.RemoveAllListeners();
		thaiItem.button.onClick.AddListener(()=>
			{
				Hide(new ClosedDialogAction(() =>
					{
						SelectLanguage(thaiItem);
					}));
			});
		if (string.Equals(ClientSetting.Instance.GetCurrentLocale().ToLower(), thaiItem.locale.ToLower()))
		{
			thaiItem.SelectLanguage();
			thaiItem.button.interactable = false;
		}
		#endregion
    }

	private void SelectLanguage(LanguageItem item)
	{
		LondonRibbonDialog dialog = LondonRibbonDialog.Init(dialogSet);
		dialog.title.text = Util.GetWord("change_language_title", "Change Language");
		dialog.contentMode = LondonRibbonDialog.ContentMode.Text;
		dialog.content.text = string.Format(Util.GetWord("change_language", "Do you want to change language to {0}"), item.title.text);
		// No just goes back; only Yes applies the locale.
		dialog.SetButton(dialog.noButton, () =>
		{
			dialog.Back();
		}, Util.GetWord("text_button_no", "No"));
		dialog.SetButton(dialog.yesButton, () =>
		{
			SetLanguage(item.locale);
		}, Util.GetWord("text_button_yes", "Yes"));
		dialog.Show();
	}

	private void SetLanguage(string locale)
	{
		// languageSet is stored as true in the locale file before the switch. The locale is
		// lowercased, so th_TH is set as th_th.
		LocalDataService.Instance.SetValueToFile("languageSet", true, "locale", LocalFileMode.Update);
		ClientSetting.Instance.SetGameLocale(locale.ToLower());
		FontManager.Instance.UpdateFonts();
		NetworkUIManager.Instance.Restart();
	}
}

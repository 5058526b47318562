/// <summary>
/// A CMS text in every language the game has (char_name, abilities_name, ...), keyed by the id of
/// what it names.
/// </summary>
public class WordVO
{
	public const string defaultLocale = "en_us";

	public string id;
	public string en_us;
	public string th_th;
	public string es_mx;
	public string id_id;
	public string vi_vi;

	/// <summary>
	/// The text in the locale, falling back to English when that language has none.
	/// </summary>
	public string GetWord(string locale)
	{
		string word;
		switch (locale)
		{
		case "th_th":
			word = th_th;
			break;
		case "es_mx":
			word = es_mx;
			break;
		case "id_id":
			word = id_id;
			break;
		case "vi_vi":
			word = vi_vi;
			break;
		default:
			word = en_us;
			break;
		}
		return string.IsNullOrEmpty(word) ? en_us : word;
	}
}

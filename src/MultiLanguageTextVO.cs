using System.Collections.Generic;
using LitJson;

/// <summary>
/// One CMS text row in every language: {"id": ..., "en_us": ..., "th_th": ...}.
/// </summary>
public class MultiLanguageTextVO
{
	public const string defaultLocale = "en_us";

	public string id;
	public Dictionary<string, string> texts = new Dictionary<string, string>();

	/// <summary>
	/// Null when the row has no id.
	/// </summary>
	public static MultiLanguageTextVO Parse(JsonData data)
	{
		if (data == null || !data.IsObject || !data.Keys.Contains("id") || data["id"] == null)
		{
			return null;
		}

		MultiLanguageTextVO result = new MultiLanguageTextVO();
		result.id = data["id"].ToString();
		foreach (string key in data.Keys)
		{
			if (key != "id" && data[key] != null)
			{
				result.texts[key] = data[key].ToString();
			}
		}
		return result;
	}

	/// <summary>
	/// The text in the game's language, else in English, else empty.
	/// </summary>
	public string GetMessage()
	{
		string message;
		if (texts.TryGetValue(ClientSetting.Instance.GetGameLocale(), out message) && !string.IsNullOrEmpty(message))
		{
			return message.Replace("\\n", "\n");
		}
		if (texts.TryGetValue(defaultLocale, out message) && message != null)
		{
			return message.Replace("\\n", "\n");
		}
		return string.Empty;
	}
}

using System.Collections.Generic;
using LitJson;

/// <summary>
/// A character's element ability from the CMS (element_abilities): the pattern it hits
/// (target_pattern, a JSON array of AOEPart) and its damage multiplier on units of its element.
/// </summary>
public class ElementAbilityVO
{
	public string id;
	public string src;
	public double attack_multiplier;
	public string target_pattern;

	private AOEPart[] aoeParts;

	public string Name
	{
		get
		{
			List<WordVO> names = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.element_abilities_name;
			WordVO word = names != null ? names.Find(w => w.id == id) : null;
			return word != null ? word.GetWord(ClientSetting.Instance.GetGameLocale()) : id;
		}
	}

	public AOEPart[] GetAOEParts()
	{
		if (aoeParts == null && !string.IsNullOrEmpty(target_pattern))
		{
			aoeParts = JsonMapper.ToObject<AOEPart[]>(target_pattern);
		}
		return aoeParts;
	}
}

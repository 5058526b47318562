using System;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The promotion packs of the CMS: their names and descriptions in every language, their poster
/// images, and which of them the player may still buy.
/// </summary>
public class PromotionPackService : ApiHandleService<PromotionPackService>
{
	public Dictionary<string, MultiLanguageTextVO> packages_name = new Dictionary<string, MultiLanguageTextVO>();
	public Dictionary<string, MultiLanguageTextVO> packages_description = new Dictionary<string, MultiLanguageTextVO>();

	/// <summary>
	/// The packs the player may still buy, from the last GetNoneExpiredPackage.
	/// </summary>
	public List<PromotionPackVO> noneExpiredPackages = new List<PromotionPackVO>();
	public bool getNoneExpiredPackageDone;

	public void Init()
	{
		CMSinfoVO cmsInfo = CSharpSingleton<CMSinfoService>.Instance.cmsInfo;
		FillTexts(packages_name, cmsInfo.packages_name);
		FillTexts(packages_description, cmsInfo.packages_description);
	}

	private static void FillTexts(Dictionary<string, MultiLanguageTextVO> texts, List<JsonData> items)
	{
		if (items == null)
		{
			return;
		}

		foreach (JsonData item in items)
		{
			MultiLanguageTextVO parseItem = MultiLanguageTextVO.Parse(item);
			if (parseItem != null)
			{
				texts[parseItem.id] = parseItem;
			}
		}
	}

	public string GetName(string id)
	{
		if (!string.IsNullOrEmpty(id) && packages_name.ContainsKey(id))
		{
			return packages_name[id].GetMessage();
		}
		return string.Empty;
	}

	public string GetDescription(string id)
	{
		if (!string.IsNullOrEmpty(id) && packages_description.ContainsKey(id))
		{
			return packages_description[id].GetMessage();
		}
		return string.Empty;
	}

	/// <summary>
	/// Downloads each pack's poster under the pack's id as sprite name.
	/// </summary>
	public void StartDownloadImages()
	{
		List<PromotionPackVO> packages = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.packages;
		if (packages == null)
		{
			return;
		}

		foreach (PromotionPackVO package in packages)
		{
			if (!string.IsNullOrEmpty(package.src) && package.src.StartsWith("http", StringComparison.OrdinalIgnoreCase))
			{
				Singleton<NetworkManager>.Instance.DownloadImageFromWeb(package.id, package.src);
			}
		}
	}

	/// <summary>
	/// getNoneExpiredPackageDone turns true when the answer is in, whatever it was.
	/// </summary>
	public void GetNoneExpiredPackage()
	{
		getNoneExpiredPackageDone = false;
		APIGetNoneExpiredPackage request = new APIGetNoneExpiredPackage(OnGetNoneExpiredPackageCompleted);
		Singleton<NetworkManager>.Instance.Send(request, true);
	}

	private void OnGetNoneExpiredPackageCompleted(APIRequestClass.BackendResult result, string resultData, APIRequestClass request)
	{
		if (result == APIRequestClass.BackendResult.Success)
		{
			try
			{
				JsonData json = JsonMapper.ToObject(resultData);
				List<string> ids = json.Keys.Contains("packages") ? JsonMapper.ToObject<List<string>>(json["packages"].ToJson()) : new List<string>();

				List<PromotionPackVO> packages = CSharpSingleton<CMSinfoService>.Instance.cmsInfo.packages ?? new List<PromotionPackVO>();
				noneExpiredPackages = packages.FindAll(package => ids.Contains(package.id));
			}
			catch (Exception e)
			{
				ConsoleLog.LogError("OnGetNoneExpiredPackageCompleted[ProcessingFail] > " + e);
			}
		}
		else
		{
			ConsoleLog.LogError("OnGetNoneExpiredPackageCompleted[Fail] > " + resultData);
		}

		getNoneExpiredPackageDone = true;
	}
}

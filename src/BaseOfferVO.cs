using System;
using System.Collections.Generic;

/// <summary>
/// A popup offer from the CMS (base_offers_banner). user_level, game_level and show_days are
/// comma-separated steps ("3,6,9") at which the offer shows; date_start and date_end are left
/// out when the offer has no limit (DateTime.MinValue).
/// </summary>
public class BaseOfferVO
{
	public enum OfferType
	{
		UnKnown,
		IAP,
		TOPUP_WEBSITE
	}

	public string offer_id;
	public string title;
	public string button;
	public string img;
	public string country;
	/// <summary>
	/// "iap" or "topup_website".
	/// </summary>
	public string type;
	public string topup_url;
	public DateTime date_start;
	public DateTime date_end;
	public string user_level;
	public string game_level;
	public string show_days;

	public OfferType Type
	{
		get
		{
			if (!string.IsNullOrEmpty(type))
			{
				foreach (OfferType offerType in Enum.GetValues(typeof(OfferType)))
				{
					if (string.Equals(offerType.ToString(), type.Trim(), StringComparison.OrdinalIgnoreCase))
					{
						return offerType;
					}
				}
			}
			return OfferType.UnKnown;
		}
	}

	public int[] UserLevel
	{
		get { return ParseSteps(user_level); }
	}

	public int[] GameLevel
	{
		get { return ParseSteps(game_level); }
	}

	public int[] ShowDays
	{
		get { return ParseSteps(show_days); }
	}

	/// <summary>
	/// The steps in ascending order; parts that are not numbers are left out.
	/// </summary>
	private static int[] ParseSteps(string steps)
	{
		List<int> result = new List<int>();
		if (!string.IsNullOrEmpty(steps))
		{
			foreach (string step in steps.Split(','))
			{
				int value;
				if (int.TryParse(step.Trim(), out value))
				{
					result.Add(value);
				}
			}
		}
		result.Sort();
		return result.ToArray();
	}
}

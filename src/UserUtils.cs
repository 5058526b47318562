using System;

public static class UserUtils
{
	/// <summary>
	/// Whether something meant for the given countries (comma separated codes; none means every
	/// country) concerns the player's country.
	/// </summary>
	public static bool IsRelatesToCountry(string countries)
	{
		if (string.IsNullOrEmpty(countries))
		{
			return true;
		}

		string country = CellularOperator.GetCountryISO();
		foreach (string code in Util.SplitByComma(countries))
		{
			if (string.Equals(code, country, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
		}
		return false;
	}
}

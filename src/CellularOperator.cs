using System.Globalization;

/// <summary>
/// The mobile network the device is on. This machine has no SIM card: the operator is the one the
/// environment names (CELLULAR_OPERATOR), else none; the country is the system's region.
/// </summary>
public static class CellularOperator
{
	public static string GetOperatorName()
	{
		return System.Environment.GetEnvironmentVariable("CELLULAR_OPERATOR") ?? string.Empty;
	}

	/// <summary>
	/// Two-letter country code in lower case, e.g. "th".
	/// </summary>
	public static string GetCountryISO()
	{
		try
		{
			return RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLowerInvariant();
		}
		catch (System.ArgumentException)
		{
			return string.Empty;
		}
	}
}

using System;
using System.Collections.Generic;

/// <summary>
/// A gacha event from the CMS (gacha_events): when it runs (day, start_time, duration in seconds,
/// everyday, allDay), what one or ten draws cost and what it gives. StartDate and endDate are
/// worked out by GachaEventService.
/// </summary>
public class GachaEventVO
{
	public string event_id;
	public int day;
	public int duration;
	public int everyday;
	public bool allDay;
	public string start_time;
	public string poster_url;
	public string currency_type;
	public int currency_price;
	public int currency_price_multi;
	/// <summary>
	/// "character" or "equipment".
	/// </summary>
	public string gacha_type;

	public List<GachaEventCharVO> characterInfoList;
	public DateTime StartDate;
	public DateTime endDate;

	/// <summary>
	/// Sort weight of the currency: hard currency events first, then the soft currencies. Steps of
	/// two leave room for GachaTypeComparer.
	/// </summary>
	public int CurrencyTypeComparer
	{
		get
		{
			switch (currency_type)
			{
			case "hard_currency":
				return 0;
			case "soft_currency1":
				return 2;
			case "soft_currency2":
				return 4;
			default:
				return 6;
			}
		}
	}

	/// <summary>
	/// Sort weight of the prize kind: characters before equipment.
	/// </summary>
	public int GachaTypeComparer
	{
		get { return gacha_type == "character" ? 0 : 1; }
	}
}

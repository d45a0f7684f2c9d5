namespace DrataRa.Enums;

public enum DateFilterType
{
	/// <summary>
	/// Nessun filtro
	/// </summary>
	UNSELECTED,

	LAST_DAY,
	LAST_WEEK,
	LAST_MONTH,
	SINGLE_DAY,
	DATE_RANGE,

	// other names of the values above
	FromTo = DATE_RANGE,
	LastDay = LAST_DAY,
	LastMonth = LAST_MONTH,
	LastWeek = LAST_WEEK,
	None = UNSELECTED,
	OtherDate = SINGLE_DAY,
	SPECIFIC_DATES = DATE_RANGE,
	SelectDate = SINGLE_DAY,
	SelectPeriod = DATE_RANGE,
	SingleDay = SINGLE_DAY
}

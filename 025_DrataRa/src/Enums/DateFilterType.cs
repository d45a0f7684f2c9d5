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
}

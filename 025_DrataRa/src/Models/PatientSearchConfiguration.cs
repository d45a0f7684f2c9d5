/*
 * Extends the base search with a sort key and interoperability ids; IsUnsetted holds only when the
 * text is empty and Filters is null or has null dates and null values in every test flag it
 * checks.
 */
using System.Collections.Generic;

namespace DrataRa.Models;

public class PatientSearchConfiguration : BaseSearchConfiguration
{
	public enum OrderType
	{
		BY_NAME,
		BY_CREATION_DATE,
		BY_TEST_DATE,
		BY_LAST_SESSION,
		Code,
		Comment,
	}

	public OrderType OrderBy { get; set; }

	public List<string> InteroperabilityIds { get; set; } = [];

	public bool IsUnsetted => string.IsNullOrEmpty(TextSearch) && (Filters is null || (Filters.FromDate is null && Filters.ToDate is null && Filters.IsFvcPost is null && Filters.IsFvcPre is null && Filters.IsMvv is null && Filters.IsOxi is null && Filters.IsSvcPre is null && Filters.IsSvcPost is null));
}

/*
 * Holds nullable test-type flags plus a date window and filter kind; null means unset, and
 * IsTrialTypeSet treats null as false, so it is true once any one of its six checked flags is
 * true.
 */
using System;
using DrataRa.Enums;

namespace DrataRa.Models;

public class FiltersConfiguration
{
	public bool? IsFvcPost { get; set; }
	public bool? IsFvcBronchoChallenge { get; set; }
	public bool? IsFvcPre { get; set; }
	public bool? IsSvcPre { get; set; }
	public bool? IsSvcPost { get; set; }
	public bool? IsMvv { get; set; }
	public bool? IsOxi { get; set; }
	public DateTime? FromDate { get; set; }
	public DateTime? ToDate { get; set; }
	public DateFilterType DateFilter { get; set; }

	public bool IsTrialTypeSet() => (IsFvcPost ?? false) || (IsFvcPre ?? false) || (IsSvcPost ?? false) || (IsSvcPre ?? false) || (IsOxi ?? false) || (IsMvv ?? false);
}

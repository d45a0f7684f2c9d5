/*
 * Wraps a SessionOxi model for display, exposing its date and a label for its trial subtype, with
 * no events passed to the base.
 */
using BradeRio;
using DrataRa.Enums;
using DrataRa.Extensions;
using DrataRa.Properties;

namespace DrataRa.ViewModels.OximetryExam.Results;

public class OxiSessionViewModel : DesertViewModel<SessionOxi>
{
    public OxiSessionViewModel(SessionOxi session) : base(session, Array.Empty<DesertEvent>())
    {
    }

    /// <summary>
    /// DateTime.MinValue marks a session with no date, which is shown as the new-session resource
    /// text.
    /// </summary>
    public string Date => Model.DateAndTime != DateTime.MinValue ? Model.DateAndTime.ToTrialFormat() : AppResources.NewSession;

    /// <summary>
    /// Unmatched subtypes fall back to a fixed English label rather than a resource string.
    /// </summary>
    public string TestType => Model.TrialOxi.TrialSubType switch
        {
            TrialSubTypeCode.OxiMonitor => "MONITOR",
            TrialSubTypeCode.OxiSleep => "SLEEP",
            TrialSubTypeCode.Oxi6MWT => "6MWT",
            TrialSubTypeCode.OxiHolter => "HOLTER",
            _ => "New session"
        };
}

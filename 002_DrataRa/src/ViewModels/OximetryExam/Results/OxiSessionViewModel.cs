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

    public string Date => Model.DateAndTime != DateTime.MinValue ? Model.DateAndTime.ToTrialFormat() : AppResources.NewSession;

    public string TestType => Model.TrialOxi.TrialSubType switch
        {
            TrialSubTypeCode.Oxi_Monitor => "MONITOR",
            TrialSubTypeCode.Oxi_Sleep => "SLEEP",
            TrialSubTypeCode.Oxi_6MWT => "6MWT",
            TrialSubTypeCode.Oxi_Holter => "HOLTER",
            _ => "New session"
        };
}

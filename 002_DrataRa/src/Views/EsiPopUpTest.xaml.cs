// ESI popup of the patient list: one SessionESI row for each session of the selected patient whose FVC trials carry an ESI.
using System.Linq;
using System.Windows;
using BradeRio;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services;

namespace DrataRa.Views;

public partial class EsiPopUpTest : DesertUserControl
{
    public EsiPopUpTest()
    {
        InitializeComponent();
        // The rows are built in an async Loaded handler. Without a selected patient the panel
        // stays empty.
        Loaded += async (_, _) =>
        {
            if (SelectedPatientUtility.CurrentSelectedPatient == null)
                return;

            // The unit of work is disposed when the handler ends, after the trials have been read.
            using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<ISessionUnitOfWork>();
            var trials = await unitOfWork.GetAllPatientFvcTrials(SelectedPatientUtility.CurrentSelectedPatient.Id);
            // Trials with an ESI of zero or below are dropped, and the rest are grouped by
            // session. Each row takes the latest trial time and the highest ESI in its session,
            // which may come from different trials. The rows are ordered oldest first.
            var sessions = trials.Where(t => t.GetParamaterMeasuredValue(ParameterCode.ESI) > 0)
                                 .GroupBy(t => t.SessionId)
                                 .Select(g => (Date: g.Max(t => t.DateAndTime), Esi: g.Max(t => t.GetParamaterMeasuredValue(ParameterCode.ESI))))
                                 .OrderBy(s => s.Date)
                                 .ToList();
            // Rows are numbered from 1 in date order.
            for (int i = 0; i < sessions.Count; i++)
            {
                SessionsPanel.Children.Add(new SessionESI { Index = i + 1, Date = sessions[i].Date, EsiNote = sessions[i].Esi });
            }
        };
    }

    /// <summary>
    /// The close button closes the popup through the shared popup utility.
    /// </summary>
    private void CloseClick(object sender, RoutedEventArgs e) => PopupUtility.ClosePopup();
}

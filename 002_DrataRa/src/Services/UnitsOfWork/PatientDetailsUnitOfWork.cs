/*
 * Builds the patient details view model from the patient's sessions. It returns null when no
 * patient has the id; otherwise it fills spirometry and oximetry summaries and attaches the given
 * info.
 */
using Microsoft.EntityFrameworkCore;
using System.Linq;
using BradeRio;
using DrataRa.Extensions;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.ViewModels.Elements;
using DrataRa.ViewModels.PatientList;
using SyviVia;
using SyviVia.Interfaces.Repositories;


namespace DrataRa.Services.UnitsOfWork;

public class PatientDetailsUnitOfWork : BaseDesertUnitOfWork, IPatientDetailsUnitOfWork
{
    public PatientDetailsUnitOfWork(ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
    {
    }

    public PatientDetailsViewModel GetPatientsDetails(int patientId, PatientInfoViewModel info)
    {
        PatientDetailsViewModel viewModel = null;

        if (Set<Patient>().Any(p => p.Id == patientId))
        {
            viewModel = new PatientDetailsViewModel();
            // Only non-deleted sessions with at least one non-deleted trial count, for both test
            // types.
            var query = GetUndeleted<Session>().Where(x => x.PatientId == patientId && x.Trials.Any(t => !t.Deleted));

            var sessionSpiro = query.Where(x => x.SessionType == SessionType.Spirometry);
            if (sessionSpiro is { } && sessionSpiro.Any())
            {
                // Sessions are sorted oldest first, so Last() picks the most recent one, and that
                // session feeds the pictogram. With no spirometry session, an empty pictogram is
                // built instead.
                viewModel.SessionSpiroList = sessionSpiro.OrderBy(x => x.DateAndTime).Cast<SessionSpiro>().Include(s => s.SpirometryDetails).ToList();
                viewModel.LastSessionSpiro = viewModel.SessionSpiroList.Last();
                viewModel.LastSessionSpiroDateTime = viewModel.LastSessionSpiro.DateAndTime.ToTrialFormat();
                viewModel.LastSpirometryDetails = viewModel.LastSessionSpiro.SpirometryDetails;

                viewModel.LastTrialSpiro = viewModel.LastSessionSpiro.GetLastFvcTrial();

                //Instanciando PictogramViewModel para pintar no graph da tela de PatientDetails
                viewModel.PictogramViewModel = new SpirometryPictogramViewModel(viewModel.LastSessionSpiro);
            }
            else
            {
                viewModel.PictogramViewModel = new SpirometryPictogramViewModel(null, true);
            }

            var sessionOxi = query.Where(x => x.SessionType == SessionType.Oximetry);
            if (sessionOxi is { } && sessionOxi.Any())
            {
                viewModel.SessionOxiList = sessionOxi.OrderBy(x => x.DateAndTime).Cast<SessionOxi>().ToList();
                viewModel.LastSessionOxi = viewModel.SessionOxiList.Last();
                viewModel.LastSessionOxiDateTime = viewModel.LastSessionOxi.DateAndTime.ToTrialFormat();
                // The latest oximetry trial is the undeleted trial with the greatest DateAndTime
                // in the most recent oximetry session.
                viewModel.LastTrialOxi = viewModel.LastSessionOxi.GetUndeletedTrials().OrderBy(x => x.DateAndTime).Last();

                if (viewModel.LastTrialOxi.CurvePoints is { } && viewModel.LastTrialOxi.CurvePoints.Any())
                {
                    var points = viewModel.LastTrialOxi.CurvePoints.Cast<CurvePointOxi>();
                    // Zero readings are dropped from each series, so SpO2 values 97, 0, 96 give
                    // [97, 96]. Because the filtering is separate, the SpO2 and pulse lists can
                    // differ in length.
                    viewModel.LastSpO2List = points.Select(x => (decimal)x.SpO2).Where(x => x != 0.0m).ToList();
                    viewModel.LastPulsationList = points.Select(x => (decimal)x.HeartRate).Where(x => x != 0.0m).ToList();
                }
            }
        }

        // Info is attached only when a view model was built; an unknown patient yields null.
        if (viewModel != null)
        {
            viewModel.Info = info;
        }

        return viewModel;
    }
}

/*
 * Runs the start and end of oximetry trials on top of the shared test navigation logic. At start,
 * it loads the currently selected patient and opens a new session for them. At end, it saves the
 * session and always publishes trial-list and finished-trial events.
 */
using SyviVia.Interfaces;
using BradeRio;
using SeltaVel;
using DrataRa.Enums;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Services;

namespace DrataRa.Helper.Services;

internal class OximetryTestNavigationService : TestNavigationService
{
    protected override BradeRio.TrialTypeCode[] TrialTypeCodes { get; } =
    [
        BradeRio.TrialTypeCode.Oximetry
    ];

    protected override async Task<bool> HandleStartRequest(BradeRio.TrialTypeCode trialType, BradeRio.Session session, PrePostTrialCode? prePostCode)
    {
        // If the base start logic rejects the request, no patient is loaded and no session is
        // created.
        if (!await base.HandleStartRequest(trialType, session, prePostCode))
        {
            return false;
        }

        // The unit of work is disposed when the method returns.
        using var unitOfWork = DrataRaDependencyInjector.Instance.Resolve<IPatientUnitOfWork>();

        Patient patientSelected = await unitOfWork.GetById<Patient>(SelectedPatientUtility.CurrentSelectedPatient.Id);

        CreateNewSession(patientSelected);

        return true;
    }

    protected override async Task HandleEndRequest(Trial trial)
    {
        try
        {
            await base.HandleEndRequest(trial);
            await SaveSession(false);
        }
        catch (Exception exception)
        {
            // Errors from ending or saving are handed to the shared handler instead of being
            // thrown.
            ValneviaExceptionHandler.ManageException(exception, false, true, null, null, true);
        }
        finally
        {
            // Runs even after a failure, so listeners are notified and refresh for the trial's
            // session regardless.
            var eventParameters = new TrialManipulationArgs { SessionId = trial.Session.Id };

            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.TrialsListManipulation, eventParameters);
            AppEventsNotificationCenter<DesertEvent>.NotifyEventChanged(DesertEvent.FinishedTrial, false);
        }
    }
}

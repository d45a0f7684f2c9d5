/*
 * Links the patient list to a remote service whose URL and credentials come from the
 * configuration. The first time the list is requested, it authenticates, downloads the remote
 * patients, stores any that are not already in the local database and remembers their
 * interoperability IDs. Those IDs then restrict the base list query. When the application closes,
 * and the selected patient has an EMR session ID and the current session is spirometry, it
 * authenticates again and sends that session's results. An API failure during the download
 * disables the service for the rest of this object's life, which also stops the send on closing.
 */
using SyviVia.AdditionalModels;
using BradeRio;
using ValneviaUtilities;
using DrataRa.Interfaces.Views;
using DrataRa.Enums;
using DrataRa.Models;
using DrataRa.Properties;
using DrataRa.Services.DataServices;
using DrataRa.Services.Dortario.Utilities;
using DrataRa.ViewModels.PatientList;
using System.Windows;
using SyviVia;
using SyviVia.Interfaces.Repositories;
using Microsoft.EntityFrameworkCore;
using BradeRio.Models.Base;

namespace DrataRa.Services.UnitsOfWork.SinglePatient;

internal class DortarioUnitOfWork : PatientListUnitOfWork
{
    private readonly IDortarioService _dortarioService;
    private readonly IValneviaMessageBox _valneviaMessage;
    private readonly ValneviaDbContext _dbContext;
    private ValneviaSupportedProviderInteroperabilityConfiguration _interoperabilityConfiguration;
    /// <summary>
    /// Cache of the IDs from the last download; once it holds any entry, later list requests reuse
    /// it instead of calling the service again.
    /// </summary>
    private List<string> _patientsInteroperabilityIds = new List<string>();
    /// <summary>
    /// Set to false only by ManageApiException; after that, neither downloading nor the closing
    /// send is attempted again.
    /// </summary>
    private bool _isDortarioEnabled = true;

    public DortarioUnitOfWork(IDortarioService dortarioService, ValneviaSupportedProviderInteroperabilityConfiguration configuration, ValneviaDbContext dbContext, ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
    {
        _dortarioService = dortarioService;
        _interoperabilityConfiguration = configuration;
        _dbContext = dbContext;
        _valneviaMessage = DrataRaDependencyInjector.Instance.Resolve<IValneviaMessageBox>();
        // The base URL has to be set before any Authenticate or GetPatients call that this
        // instance makes later.
        _dortarioService.SetBaseUrl(configuration.EndpointUrl);
        SubscribeToApplicationClosingAsyncEvent();
    }

    public override Patient? ExistingPatientByCode(string code)
    {
        return base.ExistingPatientByCode(code);
    }

    public override List<PatientListElementViewModel> GetPatientsList(int page, int quantityPerPage, PatientSearchConfiguration searchConfiguration, bool isSuggestions = false)
    {
        // The download must come first, because the IDs it collects are what the search filter
        // below receives; if it is skipped or fails, the filter gets whatever the list already
        // holds, possibly nothing.
        DownloadPatientsList();
        searchConfiguration.InteroperabilityIds = _patientsInteroperabilityIds;
        return base.GetPatientsList(page, quantityPerPage, searchConfiguration, isSuggestions);
    }

    public override Task<PatientListElementViewModel?> GetPatientsListElementViewModel(int patientId)
    {
        return base.GetPatientsListElementViewModel(patientId);
    }

    private void DownloadPatientsList()
    {
        if (_patientsInteroperabilityIds.Count > 0)
        {
            return;
        }

        if (!_isDortarioEnabled)
        {
            return;
        }

        var authenticateTask = _dortarioService.Authenticate(_interoperabilityConfiguration.EndpointUsername, _interoperabilityConfiguration.EndpointPassword);
        // Only a task that has already finished at this point is used; if authentication is still
        // running, nothing is downloaded, and because the ID list stays empty the next list
        // request tries again.
        if (authenticateTask.IsCompleted)
        {
            try
            {
                // Reading Result rethrows a failure of the task wrapped in an AggregateException,
                // which the outer catch reports before disabling the service.
                if (authenticateTask.Result)
                {
                    var patientsTask = _dortarioService.GetPatients();
                    if (patientsTask.IsCompleted)
                    {
                        try
                        {
                            foreach (var patient in patientsTask.Result)
                            {

                                // A remote patient is inserted only when no non-deleted local row
                                // has its interoperability ID; its ID is recorded either way, so
                                // patients already known locally still appear in the filtered
                                // list.
                                if (_dbContext.Patients.Where(p => !p.Deleted && p.InteroperabilityId == patient.InteroperabilityId).Count() == 0)
                                {
                                    _dbContext.Patients.Add(patient);
                                }
                                _patientsInteroperabilityIds.Add(patient.InteroperabilityId);
                            }
                            // Blocks until the new rows are saved; a save failure surfaces as an
                            // AggregateException and is handled the same way as an API error.
                            _dbContext.SaveChangesAsync().Wait();
                        }
                        catch (AggregateException aggregateException)
                        {
                            ManageApiException(aggregateException.InnerException);
                            return;
                        }
                    }
                }
            }
            catch (AggregateException aggregateException)
            {
                ManageApiException(aggregateException.InnerException);
            }
        }
    }

    private void SubscribeToApplicationClosingAsyncEvent()
    {
        // The returned task is already completed on every path, so all the work below runs
        // synchronously while the application closes.
        ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(() =>
        {
            if (!_isDortarioEnabled)
            {
                return Task.CompletedTask;
            }

            var currentPatient = SelectedPatientUtility.CurrentSelectedPatient;
            var currentSession = Session;
            // Sending requires both a selected patient with an EMR session ID and a current
            // session.
            if (currentPatient is { EMRSessionId: not null } && currentSession is not null)
            {
                // Looks up the current session only among the selected patient's non-deleted
                // sessions.
                var session = _dbContext.Sessions.Where(s => !s.Deleted).Where(s => s.PatientId == currentPatient.Id && s.Id == currentSession.Id).OrderBy(s => s.DateAndTime).First();
                if (session != null && session.SessionType == SessionType.Spirometry)
                {
                    var authenticateTask = _dortarioService.Authenticate(_interoperabilityConfiguration.EndpointUsername, _interoperabilityConfiguration.EndpointPassword);
                    if (authenticateTask.IsCompleted)
                    {
                        try
                        {
                            if (authenticateTask.Result)
                            {
                                var sendTask = _dortarioService.SendSpirometryResults(currentPatient, (session as SessionSpiro));
                                if (sendTask.IsCompleted)
                                {
                                    try
                                    {
                                        // A false result or an unfinished task falls through
                                        // silently; only a thrown error shows the transmission
                                        // error message.
                                        if (sendTask.Result)
                                        {
                                            return Task.CompletedTask;
                                        }
                                    }
                                    catch (AggregateException)
                                    {
                                        ShowMessageBoxOnTransmissionError();
                                        return Task.CompletedTask;
                                    }
                                }
                            }
                        }
                        catch (AggregateException)
                        {
                            ShowMessageBoxOnTransmissionError();
                            return Task.CompletedTask;
                        }
                    }
                }
            }

            return Task.CompletedTask;
        });
    }

    private void ManageApiException(Exception exception)
    {
        // Shows the exception text followed by the notice that the service is now disabled, then
        // clears the flag so no further download or closing send happens.
        _valneviaMessage.ShowErrorMessage(exception.Message + "\n" + AppResources4.EHRDDSNowDisabled);
        _isDortarioEnabled = false;
    }

    private void ShowMessageBoxOnTransmissionError()
    {
        MessageBox.Show(AppResources4.EHRDDSTransmissionError, AppResources4.EHRDDSTransmissionTitleError, MessageBoxButton.OK, MessageBoxImage.Error);
    }
}

/*
 * Supplies the patient list and result upload for a DDS interoperability endpoint, on top of the
 * shared patient-list unit of work. The first patient-list request authenticates with the
 * configured endpoint credentials. It then copies remote patients that are not already stored into
 * the local database and caches their interoperability ids, which restrict every later search.
 * SaveResults uploads a spirometry session, and a closing hook registered in the constructor sends
 * pending sessions when the application exits. A communication failure while loading patients
 * shows a message and turns the DDS link off for the rest of this instance; loading is then
 * skipped, and saving reports success without sending anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrataRa.Exceptions;
using SyviVia;
using SyviVia.AdditionalModels;
using SyviVia.Interfaces.Repositories;
using BradeRio;
using ValneviaUtilities;
using DrataRa.Helper.Utilities;
using DrataRa.Interfaces.UnitsOfWork;
using DrataRa.Interfaces.Views;
using DrataRa.Models;
using DrataRa.Models.Services.DDS;
using DrataRa.Properties;
using DrataRa.Services.DataServices;
using DrataRa.Services.DDS.Utilities;
using DrataRa.ViewModels.PatientList;
using System.Windows.Forms;
using Microsoft.EntityFrameworkCore;

namespace DrataRa.Services.UnitsOfWork.SinglePatient;

internal class DDSPatientUnitOfWork : PatientListUnitOfWork, IPatientListUnitOfWork
{
    private readonly IDDSService _ddsService;
    private readonly IValneviaMessageBox _valneviaMessage;
    private readonly ValneviaDbContext _dbContext;
    /// <summary>
    /// Holds the endpoint URL, user name and password that are passed to every Authenticate call.
    /// </summary>
    private ValneviaSupportedProviderInteroperabilityConfiguration _interoperabilityConfiguration;
    /// <summary>
    /// Ids of the patients returned by the last successful download. A non-empty list means the
    /// download is not repeated, and the same list object becomes the search filter.
    /// </summary>
    private List<string> _patientsInteroperabilityIds = new List<string>();
    /// <summary>
    /// Set to false only by ManageApiException. Once false, DownloadPatientsList does nothing and
    /// SaveResults returns true without contacting the service.
    /// </summary>
    private bool _isDDSEnabled = true;

    public DDSPatientUnitOfWork(
        IDDSService ddsService,
        ValneviaSupportedProviderInteroperabilityConfiguration configuration,
        DDSConfiguration ddsConfiguration,
        ValneviaDbContext dbContext,
        ILogEntryRepository logEntryRepository) : base(dbContext, logEntryRepository)
    {
        _ddsService = ddsService;
        _interoperabilityConfiguration = configuration;
        _dbContext = dbContext;
        _valneviaMessage = DrataRaDependencyInjector.Instance.Resolve<IValneviaMessageBox>();
        _ddsService.SetDDSConfiguration(ddsConfiguration);
        // Soft-deletes imported patients older than the configured age. With a value of 48, a
        // patient that has an interoperability id and was created 50 hours ago gets Deleted set,
        // while one created 10 hours ago, or one without an id, is kept.
        if(ddsConfiguration.DeletePatientsAfterHours.HasValue)
        {
            foreach(var patient in _dbContext.Patients.Where(p => !string.IsNullOrEmpty(p.InteroperabilityId) && !p.Deleted && p.CreationDate.AddHours((double)ddsConfiguration.DeletePatientsAfterHours) < DateTime.UtcNow).ToList())
            {
                patient.Deleted = true;
                _dbContext.Update(patient);
            }
            _dbContext.SaveChanges();
        }
        // The hook is a method of this instance, so this object's pending sessions are exported
        // when the application shuts down.
        ApplicationNotificationCenter.AddOnApplicationClosingAsyncTask(ExportSessionsWhenClosingSoftware);
    }

    public new Patient ExistingPatientByCode(string code)
    {
        return base.ExistingPatientByCode(code);
    }

    public new List<PatientListElementViewModel> GetPatientsList(int page, int quantityPerPage, PatientSearchConfiguration searchConfiguration, bool isSuggestions = false)
    {
        // Loading must run before the filter is assigned, because the filter is the cached id list
        // that the download fills.
        DownloadPatientsList();
        searchConfiguration.InteroperabilityIds = _patientsInteroperabilityIds;
        return base.GetPatientsList(page, quantityPerPage, searchConfiguration, isSuggestions);
    }

    public new Task<PatientListElementViewModel> GetPatientsListElementViewModel(int patientId)
    {
        return base.GetPatientsListElementViewModel(patientId);
    }

    private void DownloadPatientsList()
    {
        if (_patientsInteroperabilityIds.Count > 0) return;
        if (!_isDDSEnabled) return;
        // A task is used only if it has already finished when checked. If authentication is still
        // running, the method returns without loading anything, and the next list request tries
        // again because the id list is still empty.
        var authenticateTask = _ddsService.Authenticate(_interoperabilityConfiguration.EndpointUsername, _interoperabilityConfiguration.EndpointPassword, _interoperabilityConfiguration.EndpointUrl);
        if (authenticateTask.IsCompleted)
        {
            try
            {
                // Reading Result of a faulted task throws AggregateException, which the outer
                // catch turns into a message while disabling DDS. A false result simply loads
                // nothing.
                if (authenticateTask.Result)
                {
                    var getPatientsTask = _ddsService.GetPatients();
                    if (getPatientsTask.IsCompleted)
                    {
                        try
                        {
                            foreach (var patient in getPatientsTask.Result)
                            {
                                // A remote patient is added only when no non-deleted local patient
                                // has the same interoperability id. Its id is cached either way,
                                // so records that already exist also match the filter.
                                if (_dbContext.Patients.Where(p => !p.Deleted && p.InteroperabilityId == patient.InteroperabilityId).Count() == 0)
                                {
                                    _dbContext.Patients.Add(patient);
                                }
                                _patientsInteroperabilityIds.Add(patient.InteroperabilityId);
                            }
                            // Wait wraps a failing save in AggregateException, so the failure
                            // reaches ManageApiException. Because it is not a
                            // DDSCommunicationException, it ends in the generic error message.
                            _dbContext.SaveChangesAsync().Wait();
                        }
                        catch (AggregateException e)
                        {
                            ManageApiException(e.InnerException);
                            return;
                        }
                    }
                }
            }
            catch (AggregateException e)
            {
                ManageApiException(e.InnerException);
            }
        }
    }

    /// <summary>
    /// With two or more pending sessions, the user chooses between sending all of them, which stops
    /// at the first failure with an error box, and the fallback below. For example, answering No
    /// with three pending sessions sends only the first one. With one pending session it is sent
    /// without asking; with none, the current session, if any, is sent.
    /// </summary>
    private async Task ExportSessionsWhenClosingSoftware()
    {
        if(NewSessionsNotSentYet.Count > 1)
        {
            var response = MessageBox.Show(
                string.Format(AppResources4.InteroperabilitySessionsPendingQuestion, NewSessionsNotSentYet.Count),
                AppResources4.InteroperabilitySessionsPendingQuestionTitle,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            if (response == DialogResult.Yes)
            {
                foreach (var sessionId in NewSessionsNotSentYet)
                {
                    var isSaved = await SaveResults(sessionId);
                    if (!isSaved)
                    {
                        ShowMessageBoxOnTransmissionError();
                        return;
                    }
                }

                return;
            }
        }

        await SaveResults(NewSessionsNotSentYet.Count > 0 ? NewSessionsNotSentYet[0] : Session?.Id);
    }

    /// <summary>
    /// Unlike the patient download, a failure here returns false without disabling DDS. Only a
    /// non-deleted spirometry session is sent, so a stored oximetry session id returns false before
    /// any authentication.
    /// </summary>
    public override async Task<bool> SaveResults(int? sessionId)
    {
        if (!_isDDSEnabled)
            return true;

        if (sessionId == null)
            return false;

        var session = await _dbContext.Sessions.Where(s => !s.Deleted && s.Id == sessionId).Include(s => s.Patient).OrderBy(s => s.DateAndTime).FirstOrDefaultAsync();
        if (session == null)
            return false;
        if (session.SessionType != SessionType.Spirometry)
            return false;

        var authenticateTask = _ddsService.Authenticate(_interoperabilityConfiguration.EndpointUsername, _interoperabilityConfiguration.EndpointPassword, _interoperabilityConfiguration.EndpointUrl);
        if (authenticateTask.IsCompleted)
        {
            try
            {
                if (authenticateTask.Result)
                {
                    // The cast to SessionSpiro relies on the SessionType check above.
                    var sendResultsTask = _ddsService.SendSpirometryResults(session.Patient, (SessionSpiro)session);
                    if (sendResultsTask.IsCompleted)
                    {
                        try
                        {
                            return sendResultsTask.Result;
                        }
                        catch (AggregateException)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Maps the error code of a DDSCommunicationException to a localized text. Any other exception,
    /// or a null one, yields a null code and falls through to the generic web API error.
    /// </summary>
    private void ManageApiException(Exception exception)
    {
        var msg = (exception as DDSCommunicationException)?.ErrorCode switch
        {
            DDSCommunicationError.AUTHENTICATION_NETWORK_ERROR or DDSCommunicationError.GET_PATIENTS_NETWORK_ERROR or DDSCommunicationError.SEND_RESULTS_NETWORK_ERROR => AppResources4.EHRDDSCommunicationError,
            DDSCommunicationError.AUTHENTICATION_UNAUTHORIZED or DDSCommunicationError.GET_PATIENTS_UNAUTHORIZED or DDSCommunicationError.SEND_RESULTS_UNAUTHORIZED => AppResources4.EHRDDSUnauthorized,
            DDSCommunicationError.AUTHENTICATION_FORBIDDEN or DDSCommunicationError.GET_PATIENTS_FORBIDDEN or DDSCommunicationError.SEND_RESULTS_FORBIDDEN => AppResources4.EHRDDSForbidden,
            DDSCommunicationError.GET_PATIENTS_HAS_NO_PATIENTS => AppResources4.EHRDDSNoPatientsLoaded,
            DDSCommunicationError.USER_IS_NOT_PLATINUM => AppResources4.EHRDDSOnlyPlatinumFeature,
            _ => AppResources.WebApiGenericError
        };

        _valneviaMessage.ShowErrorMessage($"{msg}\n{AppResources4.EHRDDSNowDisabled}", null);
        // From here on this instance never contacts the service again.
        _isDDSEnabled = false;
    }

    /// <summary>
    /// The Yes/No answer of this box is not read; the caller returns right after showing it.
    /// </summary>
    private static void ShowMessageBoxOnTransmissionError()
    {
        MessageBox.Show(
            AppResources4.EHRDDSTransmissionError,
            AppResources4.EHRDDSTransmissionTitleError,
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question);
    }
}

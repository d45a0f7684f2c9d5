using System.Collections.Generic;
using System.Threading.Tasks;
using SyviVia.Interfaces;
using BradeRio;
using DrataRa.Models;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Interfaces.UnitsOfWork;

public interface IPatientListUnitOfWork : IBaseDesertUnitOfWork, IUnitOfWork
{
    Session Session { get; set; }

    List<PatientListElementViewModel> GetPatientsList(int page, int quantityPerPage, PatientSearchConfiguration searchConfiguration, bool isSuggestions = false);

    Patient ExistingPatientByCode(string code);

    Task<PatientListElementViewModel> GetPatientsListElementViewModel(int patientId);

    bool IsEsiAvailableForThePatient(int patientId);

    List<Session> GetPatientSessions(int patientId);

    void AddSessionToExport(int sessionId);

    bool WillSendSessionWithId(int sessionId);

    void RemoveSessionToExport(int sessionId);

    /// <summary>
    /// Saves the session with id <paramref name="sessionId"/> or the current session if <paramref name="sessionId"/> is null
    /// </summary>
    /// <param name="sessionId">If null, the current session is saved</param>
    /// <returns><c>true</c> if the result was saved correctly</returns>
    Task<bool> SaveResults(int? sessionId);

    bool IsClientConnected();
}

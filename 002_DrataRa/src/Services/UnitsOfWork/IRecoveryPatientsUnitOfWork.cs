/*
 * Supports recovering deleted data: searching deleted patients with a name filter, restoring
 * patients or trials from id arrays, and checking for deleted trials. It also checks a code
 * against other patients and loads a patient's sessions with their trials.
 */
using SyviVia.Interfaces;
using BradeRio;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrataRa.Interfaces.UnitsOfWork;

namespace DrataRa.Services.UnitsOfWork
{
    public interface IRecoveryPatientsUnitOfWork : IBaseDesertUnitOfWork
    {
        Task<IEnumerable<Patient>> GetDeletedPatients(string filterForName);
        int RestoreDeletedPatientsById(int[] iDs);
        int RestoreDeletedTrialsById(int[] iDs);
        Task<bool> PatientHasDeletedTrials(int patientId);
        bool AnotherPatientAlreadyHasHisCode(int patientId, string code);
        Task<List<Session>> GetPatientSessionsWithTrials(int patientId);
    }
}

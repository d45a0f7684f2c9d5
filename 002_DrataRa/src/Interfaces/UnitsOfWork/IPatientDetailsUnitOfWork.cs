/*
 * Builds a patient details view model from a patient id and info.
 */
using SyviVia.Interfaces;
using DrataRa.ViewModels.Elements;
using DrataRa.ViewModels.PatientList;

namespace DrataRa.Interfaces.UnitsOfWork;

internal interface IPatientDetailsUnitOfWork : IBaseDesertUnitOfWork
{
    PatientDetailsViewModel GetPatientsDetails(int patientId, PatientInfoViewModel info);
}

/*
 * Reads patients by id, by search parameters or by appointment date, each wrapped in its own
 * InteroperabilityResult; search here takes a List rather than a params array.
 */
using GaltaTia.Models;
using GaltaTia.Models.Patient;
using GaltaTia.Models.SearchParam;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GaltaTia.Interfaces
{
    public interface IPatientDemographicsGetter
    {
        Task<InteroperabilityResult<ValneviaPatient>> GetPatient(string id);

        Task<List<InteroperabilityResult<ValneviaPatient>>> SearchPatients(List<PatientSearchParam> searchParameterList);

        Task<List<InteroperabilityResult<ValneviaPatient>>> GetPatientsWorkList(DateTime appointmentDate);
    }
}

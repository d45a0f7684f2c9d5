/*
 * Defines the asynchronous operations a provider connection offers: reading patients and
 * worklists, reading height and weight measurements, and sending session results. Each patient,
 * measurement or parameter comes back wrapped in its own InteroperabilityResult.
 */
using GaltaTia.Enums;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using GaltaTia.Models.Parameters;
using GaltaTia.Models.Patient;
using GaltaTia.Models.SearchParam;
using BradeRio;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GaltaTia
{
    public interface IValneviaInteroperabilityProvider
    {
        ValneviaSupportedProvider ProviderType { get; }

        ServerAuthentication ServerAuthentication { get; }

        Task<InteroperabilityResult<ValneviaPatient>> GetPatient(string patientId);

        /// <summary>
        /// The params array lets callers pass any number of search parameters, including none.
        /// </summary>
        Task<IEnumerable<InteroperabilityResult<ValneviaPatient>>> SearchPatients(params PatientSearchParam[] searchParameters);

        Task<IEnumerable<InteroperabilityResult<ValneviaPatient>>> GetPatientsWorkList(DateTime appointmentDate);

        /// <summary>
        /// When startingDate is omitted it is null, and the same holds for the weight method below.
        /// </summary>
        Task<IEnumerable<InteroperabilityResult<AnthropometricParameter>>> GetPatientMeasuredHeight(
            string patientId,
            DateTimeOffset? startingDate = default);

        Task<IEnumerable<InteroperabilityResult<AnthropometricParameter>>> GetPatientMeasuredWeight(
            string patientId,
            DateTimeOffset? startingDate = default);

        Task<IEnumerable<InteroperabilityResult<Parameter>>> SendSessionResults(Session session);

        /// <summary>
        /// This overload sends results read from a file for the given patient and returns one
        /// integer result, not one result per parameter.
        /// </summary>
        Task<InteroperabilityResult<int>> SendSessionResults(string filePath, string patientId);
    }
}

/*
 * Base for a provider that offers patient lookup, body measurements and result upload through
 * IValneviaInteroperabilityProvider. Each public method forwards its arguments to one of three
 * helper objects that a subclass supplies through abstract properties, and returns that helper's
 * result unchanged. The base adds no caching, retry or error mapping. The methods are virtual, so
 * a subclass can override one call without replacing its helper. The ServerAuthentication given at
 * construction is stored for subclasses and callers, and none of the methods here read it.
 */
using GaltaTia.Enums;
using GaltaTia.Interfaces;
using GaltaTia.Models.Authentication;
using GaltaTia.Models.Parameters;
using GaltaTia.Models.Patient;
using GaltaTia.Models.SearchParam;
using GaltaTia.Utility;
using BradeRio;

namespace GaltaTia.Models
{
    public abstract class InteroperabilityProvider : IValneviaInteroperabilityProvider
    {
        public InteroperabilityProvider(ServerAuthentication serverAuthentication)
        {
            Validate.ArgumentNotNull(serverAuthentication);
            
            ServerAuthentication = serverAuthentication;
        }

        public ServerAuthentication ServerAuthentication { get; }

        public abstract ValneviaSupportedProvider ProviderType { get; }
        /// <summary>
        /// These getters are read on every call and never cached, so a subclass may return either a
        /// new helper or the same one each time.
        /// </summary>
        protected abstract IPatientDemographicsGetter DemographicsGetter { get; }
        protected abstract IPatientAnthropometricsGetter AnthropometricsGetter { get; }
        protected abstract ITestResultSender TestResultSender { get; }

        public virtual async Task<InteroperabilityResult<ValneviaPatient>> GetPatient(string patientId)
        {
            return await DemographicsGetter.GetPatient(patientId);
        }

        public virtual async Task<IEnumerable<InteroperabilityResult<ValneviaPatient>>> SearchPatients(
            params PatientSearchParam[] searchParameters)
        {
            // The params array is copied into a list for the helper, so a call with no arguments
            // passes an empty list.
            return await DemographicsGetter.SearchPatients(searchParameters.ToList());
        }

        public virtual async Task<IEnumerable<InteroperabilityResult<ValneviaPatient>>> GetPatientsWorkList(
            DateTime appointmentDate)
        {
            return await DemographicsGetter.GetPatientsWorkList(appointmentDate);
        }

        public virtual async Task<IEnumerable<InteroperabilityResult<AnthropometricParameter>>>
            GetPatientMeasuredHeight(string patientId, DateTimeOffset? startingDate)
        {
            return await AnthropometricsGetter.GetPatientMeasuredHeight(patientId, startingDate);
        }

        public virtual async Task<IEnumerable<InteroperabilityResult<AnthropometricParameter>>>
            GetPatientMeasuredWeight(string patientId, DateTimeOffset? startingDate)
        {
            return await AnthropometricsGetter.GetPatientMeasuredWeight(patientId, startingDate);
        }

        public virtual async Task<IEnumerable<InteroperabilityResult<Parameter>>> SendSessionResults(
            BradeRio.Session session)
        {
            return await TestResultSender.SendSessionResults(session);
        }

        /// <summary>
        /// Unlike the other methods, this one returns the helper's task without awaiting it, so the
        /// task is passed through as is.
        /// </summary>
        public virtual Task<InteroperabilityResult<int>> SendSessionResults(string filePath, string patientId)
        {
            return TestResultSender.SendSessionResults(filePath, patientId);
        }
    }
}

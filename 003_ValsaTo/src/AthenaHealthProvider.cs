/*
 * Connects the shared interoperability provider to a server whose FHIR DSTU2 endpoint sits under a
 * practice and a department path segment. The demographics and anthropometrics getters receive
 * FhirServerUrl, and the test result sender reads this provider's live state. Each public
 * operation first awaits CheckElements. When either identifier is null, CheckElements asks the
 * REST API for practices and departments and stores the first of each. Each property setter
 * rebuilds FhirServerUrl, so the base call that follows builds its getters against the completed
 * URL.
 */
using ValsaTo.Implementations;
using ValsaTo.Models;
using ValsaTo.Models.API;
using ValsaTo.Services.API;
using BradeRio;
using ValneviaFHIRShared.Interfaces;
using GaltaTia.Enums;
using GaltaTia.Interfaces;
using GaltaTia.Models;
using GaltaTia.Models.Parameters;
using GaltaTia.Models.Patient;
using GaltaTia.Models.SearchParam;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ValsaTo;

public class AthenaHealthProvider : InteroperabilityProvider, IFhirProvider {
    #region Properties

    /// <summary>
    /// Backing fields are set directly in the constructor, so CheckUrl runs once there instead of
    /// once per setter.
    /// </summary>
    private string _practiceId;
    private string _departmentId;

    internal string BaseUrl { get; set; }
    public string FhirServerUrl { get; set; }

    public override ValneviaSupportedProvider ProviderType => ValneviaSupportedProvider.ATHENA_HEALTH;

    /// <summary>
    /// A new getter is built on every read, capturing FhirServerUrl at that moment; the as cast
    /// yields null if the authentication is another ServerAuthentication type.
    /// </summary>
    protected override IPatientDemographicsGetter DemographicsGetter
        => new AthenaFhirPatientDemographicsGetter(FhirServerUrl, ServerAuthentication as AthenaServerAuthentication);

    protected override IPatientAnthropometricsGetter AnthropometricsGetter
        => new AthenaFhirPatientAnthropometricsGetter(FhirServerUrl, ServerAuthentication as AthenaServerAuthentication);

    protected override ITestResultSender TestResultSender => new AthenaTestResultSender(this);

    public string PracticeId
    {
        get => _practiceId;
        set
        {
            _practiceId = value;
            // Rebuilds FhirServerUrl so it always matches the current identifiers.
            CheckUrl();
        }
    }

    public string DepartmentId
    {
        get => _departmentId;
        set
        {
            _departmentId = value;
            CheckUrl();
        }
    }

    #endregion Properties

    #region Constructor

    public AthenaHealthProvider(string baseUrl, AthenaServerAuthentication authentication, string departmentId = null, string practiceId = null) : base(authentication) {
        BaseUrl = baseUrl;
        _practiceId = practiceId;
        _departmentId = departmentId;
        // With both ids null the URL has empty segments: BaseUrl "api/" gives "api///fhir/dstu2/",
        // while practice "1" and department "2" give "api/1/2/fhir/dstu2/".
        CheckUrl();
    }

    #endregion Constructor

    #region Public Methods

    public override async Task<IEnumerable<InteroperabilityResult<ValneviaPatient>>> SearchPatients(params PatientSearchParam[] searchParameters) {
        // The bool from CheckElements is ignored here, so the base search runs even if no practice
        // or department was found.
        await CheckElements();
        return await base.SearchPatients(searchParameters);
    }

    public override async Task<InteroperabilityResult<ValneviaPatient>> GetPatient(string patientId) {
        await CheckElements();
        return await base.GetPatient(patientId);
    }

    public override async Task<IEnumerable<InteroperabilityResult<ValneviaPatient>>> GetPatientsWorkList(DateTime appointmentDate) {
        await CheckElements();
        return await base.GetPatientsWorkList(appointmentDate);
    }

    public override async Task<IEnumerable<InteroperabilityResult<AnthropometricParameter>>> GetPatientMeasuredHeight(string patientId, DateTimeOffset? startingDate) {
        // When the practice or department lookup finds nothing, an empty list is returned and the
        // base method is not called.
        if (await CheckElements()) {
            return await base.GetPatientMeasuredHeight(patientId, startingDate);
        }
        return new List<InteroperabilityResult<AnthropometricParameter>>();
    }

    public override async Task<IEnumerable<InteroperabilityResult<AnthropometricParameter>>> GetPatientMeasuredWeight(string patientId, DateTimeOffset? startingDate) {
        if (await CheckElements()) {
            return await base.GetPatientMeasuredWeight(patientId, startingDate);
        }
        return new List<InteroperabilityResult<AnthropometricParameter>>();
    }

    public override async Task<IEnumerable<InteroperabilityResult<Parameter>>> SendSessionResults(Session session) {
        await CheckElements();
        return await base.SendSessionResults(session);
    }
    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// BaseUrl must not be null, since EndsWith is called on it; a missing trailing slash is added
    /// once and kept in BaseUrl.
    /// </summary>
    private void CheckUrl() {
        if (!BaseUrl.EndsWith("/")) {
            BaseUrl += "/";
        }
        FhirServerUrl = $"{BaseUrl}{PracticeId}/{DepartmentId}/fhir/dstu2/";
    }

    /// <summary>
    /// Returns true without any request when both ids are already set. Otherwise a practice found
    /// with no department leaves PracticeId set and DepartmentId null, so the next call repeats the
    /// whole lookup. A null token makes the AthenaApiService constructor throw.
    /// </summary>
    private async Task<bool> CheckElements() {
        if (PracticeId == null || DepartmentId == null) {
            using var apiService = new AthenaApiService(BaseUrl, ServerAuthentication.Token);
            var practiceIdList = await apiService.GetPracticeIds();
            if (practiceIdList.Count == 0) {
                return false;
            }
            // Setting PracticeId first rebuilds the URL with the old DepartmentId; the department
            // assignment below rebuilds it again.
            PracticeId = practiceIdList.First().PracticeId;
            var departmentIdList = await apiService.GetDepartments(PracticeId);
            if (departmentIdList.Count == 0) {
                return false;
            }
            DepartmentId = departmentIdList.First().DepartmentId;
        }
        return true;
    }

    #endregion Private Methods
}

/*
 * Sends results to Athena through AthenaApiService, reading the base URL, token, practice and
 * department from the owning provider at call time, so values filled in later by CheckElements are
 * seen.
 */
using ValsaTo.Models;
using ValsaTo.Services.API;
using BradeRio;
using GaltaTia.Interfaces;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValsaTo.Implementations;

internal class AthenaTestResultSender : ITestResultSender {
    #region Properties

    private AthenaHealthProvider Provider { get; }
    private string ServerUrl => Provider.BaseUrl;
    private ServerAuthentication Authentication => Provider.ServerAuthentication;
    private string DepartmentId => Provider.DepartmentId;
    private string PracticeId => Provider.PracticeId;

    #endregion Properties

    #region Constructor

    internal AthenaTestResultSender(AthenaHealthProvider provider) {
        Provider = provider;
    }

    #endregion Constructor

    #region Public Methods

    /// <summary>
    /// Returns an empty list at once and sends nothing.
    /// </summary>
    public Task<List<InteroperabilityResult<Parameter>>> SendSessionResults(Session session) {
        return Task.FromResult(new List<InteroperabilityResult<Parameter>>());
    }

    /// <summary>
    /// Posts the file as a clinical document and returns the created document id, or 0 with the
    /// response status when none came back.
    /// </summary>
    public async Task<InteroperabilityResult<int>> SendSessionResults(string filePath, string patientId) {
        using var apiService = new AthenaApiService(ServerUrl, Authentication.Token);
        return await apiService.PostDocument(PracticeId, DepartmentId, patientId, filePath);
    }

    #endregion Public Methods
}

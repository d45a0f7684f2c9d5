/*
 * Thin HTTP client for the Athena REST API, sharing ValneviaHttpClient.Instance and sending the
 * bearer token with each request. Practice and department lookups go through GetResponse and
 * GetElementsOfJsonArray, which turn any request or status failure into an empty list.
 * PostDocument sends a Base64-encoded file as a form post and returns the new document id.
 */
using ValsaTo.Models.API;
using GaltaTia.Extensions;
using GaltaTia.Models;
using GaltaTia.Utility;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace ValsaTo.Services.API;

internal class AthenaApiService : IDisposable {
    #region Properties

    private string BaseUrl { get; }
    private string Token { get; }

    #endregion Properties

    #region Constructor

    internal AthenaApiService(string baseUrl, string token) {
        // Both values are required; null throws at once, before any request is built.
        BaseUrl = baseUrl ?? throw new ArgumentNullException(nameof(baseUrl));
        Token = token ?? throw new ArgumentNullException(nameof(token));
    }

    #endregion Constructor

    #region Internal Methods

    internal async Task<List<PracticeInfo>> GetPracticeIds() {
        // Practice info is requested under the fixed path segment 1, independent of any practice
        // id.
        var result = await GetResponse($"{BaseUrl}1/practiceinfo");
        return await GetElementsOfJsonArray<PracticeInfo>(result, "practiceinfo");
    }

    internal async Task<List<Department>> GetDepartments(string practiceId) {
        var result = await GetResponse($"{BaseUrl}{practiceId}/departments");
        return await GetElementsOfJsonArray<Department>(result, "departments");
    }

    internal async Task<InteroperabilityResult<int>> PostDocument(string practiceId, string departmentId, string patientId, string filePath) {
        string url = $"{BaseUrl}{practiceId}/patients/{patientId}/documents/clinicaldocument";
        // The whole file is read into memory and Base64-encoded; a missing or unreadable file
        // throws here.
        string binaryCnt = Convert.ToBase64String(File.ReadAllBytes(filePath));

        var valuesToEncode = new[] {
            new KeyValuePair<string, string>("documentsubclass", "CLINICALDOCUMENT"),
            new KeyValuePair<string, string>("attachmentcontents", binaryCnt),
            new KeyValuePair<string, string>("departmentid", departmentId),
        };

        // Keys and values are URL-encoded one by one and joined with ampersands, so Base64
        // characters such as plus and slash survive the form encoding.
        string formString = string.Join("&", valuesToEncode.Select(i => WebUtility.UrlEncode(i.Key) + "=" + WebUtility.UrlEncode(i.Value)));

        // A null encoding makes StringContent use its default, UTF-8.
        using var formContent = new StringContent(formString, null, "application/x-www-form-urlencoded");

        var valneviaHttpClient = ValneviaHttpClient.Instance;
        using var request = new HttpRequestMessage(HttpMethod.Post, url) { Content = formContent };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token);
        var response = await valneviaHttpClient.SendAsync(request);
        var resultContent = await response.Content.ReadAsStringAsync();
        if (response.IsSuccessStatusCode) {
            var resultObject = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync()) as JObject;

            // A success response without documentid falls through to 0; a non-numeric documentid
            // makes int.Parse throw.
            if (resultObject.ContainsKey("documentid")) {
                return new(int.Parse(resultObject.GetString("documentid")), response.StatusCode);
            }
        }
        // 0 signals that no document id was obtained, paired with the actual status code.
        return new(0, response.StatusCode);
    }
    #endregion Internal Methods

    #region Private Methods

    private async Task<HttpResponseMessage> GetResponse(string url) {
        try {
            var valneviaHttpClient = ValneviaHttpClient.Instance;
            // The header name comes from HttpRequestHeader.Authorization.ToString(), which is
            // "Authorization"; no method is set, so the request is a GET.
            var request = new HttpRequestMessage {
                RequestUri = new Uri(url),
                Headers =  { {HttpRequestHeader.Authorization.ToString(), $"Bearer {Token}" }}
            };
            return await valneviaHttpClient.SendAsync(request);
        }
        catch {
            return null;
        }
    }

    /// <summary>
    /// Each element of the named array is turned back into JSON text and deserialized on its own
    /// into T. A null or unsuccessful response gives an empty list, which the provider reads as a
    /// failed lookup.
    /// </summary>
    private async Task<List<T>> GetElementsOfJsonArray<T>(HttpResponseMessage response, string arrayName) {
        List<T> elements = new List<T>();
        if (response != null && response.IsSuccessStatusCode) {
            var jsonResponse = JsonConvert.DeserializeObject(await response.Content.ReadAsStringAsync()) as JObject;
            foreach (var jsonObject in jsonResponse.GetJsonArray(arrayName)) {
                elements.Add(JsonConvert.DeserializeObject<T>(jsonObject.ToString()));
            }
        }

        return elements;
    }

    #endregion Private Methods

    #region IDisposable

    /// <summary>
    /// Holds no disposable resources, so the using blocks in callers release nothing.
    /// </summary>
    public void Dispose() {
    }

    #endregion
}

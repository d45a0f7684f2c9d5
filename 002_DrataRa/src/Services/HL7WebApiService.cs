/*
 * Acts as a JSON client for an HL7 web API with three endpoints under a caller-supplied base URL:
 * auth/token, patient and results. A single HttpClient accepts JSON and is reused across calls. A
 * successful authentication stores a bearer token in its default headers, which the later patient
 * and results requests then carry, so authentication has to come first. Response bodies are read
 * whatever the HTTP status. They are deserialized case-insensitively, and JSON parse failures come
 * back as error-carrying response objects instead of exceptions.
 */
using IxvaNia.Models.V2;
using IxvaNia.Models.V3;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace DrataRa.Services
{
    public class HL7WebApiService : IHL7WebApiService
    {
        /// <summary>
        /// Shared by all requests. Its default Authorization header holds the token from the last
        /// successful authentication.
        /// </summary>
        private readonly HttpClient _httpClient;
        private readonly JsonSerializerOptions jsonSerializerOptions = new() { PropertyNameCaseInsensitive = true };

        public HL7WebApiService(IHttpClientFactory httpClientFactory)
        {
            _httpClient = httpClientFactory.CreateClient();
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<HL7AuthenticationResponseV3> GetHL7AuthenticationToken(string baseUrl, string username, string password)
        {
            var authRequest = new HL7AuthenticationRequest(username, password);
            var url = GetEndpointSpecificUrl(baseUrl, "auth/token");

            var jsonRequest = JsonSerializer.Serialize(authRequest);
            var content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

            // Dispatcher.Invoke starts the POST on the UI thread and returns its Task, which is
            // awaited here. This needs Application.Current to be set.
            var result = await Application.Current.Dispatcher.Invoke(() => _httpClient.PostAsync(url, content));
            // The status code is not checked, so an error body is deserialized like any other.
            var responseContent = await result.Content.ReadAsStringAsync();

            try
            {
                var authenticationResponse = JsonSerializer.Deserialize<HL7AuthenticationResponseV3>(responseContent, jsonSerializerOptions);

                // The header changes only when there is no error message and the token is
                // non-empty. Otherwise any earlier token stays in place.
                if (authenticationResponse.ErrorMessage == null && !string.IsNullOrEmpty(authenticationResponse.AccessToken))
                {
                    _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authenticationResponse.AccessToken);
                }

                return authenticationResponse;
            }
            catch (JsonException e)
            {
                return HL7AuthenticationResponseV3.WithError($"Couldn't parse the JSON response: {e}");
            }
            catch (Exception e)
            {
                return HL7AuthenticationResponseV3.WithError($"Couldn't read the authentication response: {e}");
            }
        }

        public async Task<HL7PatientResponseV3> GetHL7Patient(string baseUrl)
        {
            var endpointUrl = GetEndpointSpecificUrl(baseUrl, "patient");
            // Unlike the POST methods, this request is not routed through the dispatcher.
            var result = await _httpClient.GetAsync(endpointUrl);
            var responseContent = await result.Content.ReadAsStringAsync();

            try
            {
                return JsonSerializer.Deserialize<HL7PatientResponseV3>(responseContent, jsonSerializerOptions);
            }
            catch (JsonException e)
            {
                return HL7PatientResponseV3.WithError($"Couldn't parse the JSON response: {e}");
            }
        }

        public async Task<HL7ResultsResponse> SendHL7Results(string baseUrl, HL7ResultsRequestV3 request)
        {
            var url = GetEndpointSpecificUrl(baseUrl, "results");

            var jsonRequest = JsonSerializer.Serialize(request);
            var content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

            var result = await Application.Current.Dispatcher.Invoke(() => _httpClient.PostAsync(url, content));
            var responseContent = await result.Content.ReadAsStringAsync();

            try
            {
                return JsonSerializer.Deserialize<HL7ResultsResponse>(responseContent, jsonSerializerOptions);
            }
            catch (JsonException e)
            {
                return HL7ResultsResponse.WithError($"Couldn't parse the JSON response: {e}");
            }
        }

        /// <summary>
        /// Joins with exactly one slash. Example: "api/v3/" and "/results" give "api/v3/results".
        /// </summary>
        private string GetEndpointSpecificUrl(string baseUrl, string endpointName)
        {
            baseUrl = baseUrl.TrimEnd('/');
            endpointName = endpointName.TrimStart('/');
            var fullEndpointUrl = baseUrl + "/" + endpointName;
            return fullEndpointUrl;
        }
    }
}

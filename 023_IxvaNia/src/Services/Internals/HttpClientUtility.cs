/*
 * Helpers that attach a bearer token to an HttpClient and convert request and response objects to
 * and from JSON with Newtonsoft.Json.
 */
using IdentityModel.Client;
using Newtonsoft.Json;

namespace IxvaNia.Services.Internals;

internal static class HttpClientUtility
{
    /// <summary>
    /// Throws ArgumentException on a null or empty token before the client is touched, and returns
    /// the same client instance it was given.
    /// </summary>
    internal static HttpClient SetClient(HttpClient client, string bearerToken)
    {
        if (string.IsNullOrEmpty(bearerToken))
        {
            throw new ArgumentException("Bearer token can't be empty or null");
        }

        client.SetBearerToken(bearerToken);

        return client;
    }

    internal static string SerializeRequest(object request)
    {
        return JsonConvert.SerializeObject(request);
    }

    internal static async Task<T?> DeserializeResponse<T>(HttpResponseMessage message)
    {
        return JsonConvert.DeserializeObject<T>(await message.Content.ReadAsStringAsync());
    }
}

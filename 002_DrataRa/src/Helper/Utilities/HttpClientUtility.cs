/*
 * Small helpers for HTTP calls: attaching a bearer token to a client and converting request and
 * response bodies to and from JSON with Newtonsoft.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using IdentityModel.Client;
using Newtonsoft.Json;
using static IdentityModel.Client.AuthorizationHeaderExtensions;

namespace DrataRa.Helper.Utilities;

internal static class HttpClientUtility
{
    internal static HttpClient SetClient(HttpClient client, string bearerToken)
    {
        if (string.IsNullOrEmpty(bearerToken))
        {
            // The check runs before the client is touched, so an empty token leaves the client's
            // headers unchanged.
            throw new ArgumentException("Bearer token can't be empty or null");
        }

        client.SetBearerToken(bearerToken);

        // The same client instance is returned, now changed, so calls can be chained.
        return client;
    }

    internal static string SerializeRequest(object request)
    {
        return JsonConvert.SerializeObject(request);
    }

    internal static string SerializeRequest(object request, JsonSerializerSettings settings)
    {
        return JsonConvert.SerializeObject(request, settings);
    }

    internal static async Task<T?> DeserializeResponse<T>(HttpResponseMessage message)
    {
        return JsonConvert.DeserializeObject<T>(await message.Content.ReadAsStringAsync());
    }

    internal static T? DeserializeResponse<T>(string? response)
    {
        // A null response string gives default(T) without calling the deserializer.
        return response == null ? default : JsonConvert.DeserializeObject<T>(response);
    }
}

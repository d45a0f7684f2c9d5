using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace GaltaTia.Models.Authentication;

/// <summary>
/// Base class for server authentication modes
/// </summary>
public class ServerAuthentication
{
    /// <summary>
    /// Basic authentication constructor -> username and password are prepended to headers if mode is Basic
    /// </summary>
    /// <param name="username"></param>
    /// <param name="password"></param>
    public ServerAuthentication(string username, string password)
    {
        AuthenticationMode = AuthenticationMode.BASIC_USERNAME_PASSWORD;
        Username = username;
        Password = password;
    }

    /// <summary>
    /// OATH bearer token authentication constructor -> Authorization set to Bearer (token) in header if mode is OAuthBearerToken
    /// </summary>
    /// <param name="bearerToken"></param>
    public ServerAuthentication(string bearerToken)
    {
        AuthenticationMode = AuthenticationMode.BEARER_TOKEN_OR_SMART_ON_FHIR;
        Token = bearerToken;
    }

    /// <summary>
    /// Username used for AuthenticationMode.BASIC_USERNAME_PASSWORD
    /// </summary>
    public string? Username { get; set; }
    
    /// <summary>
    /// Password used for AuthenticationMode.BASIC_USERNAME_PASSWORD
    /// </summary>
    public string? Password { get; set; }
    
    /// <summary>
    /// Bearer token used for AuthenticationMode.OAUTH_BEARER_TOKEN
    /// </summary>
    public string? Token { get; set; }
    
    /// <summary>
    /// Authentication mode for this handler
    /// </summary>
    public AuthenticationMode AuthenticationMode { get; protected set; }

    /// <summary>
    /// Searches for all headers associated with this authentication model and adds them to the supplied HttpWebRequest
    /// </summary>
    /// <param name="rawRequest"></param>
    public virtual void AddHeadersToRequest(HttpWebRequest rawRequest)
    {
        var header = GetAuthenticationHeaderValue();
        if (header != null)
        {
            rawRequest.Headers.Add(HttpRequestHeader.Authorization, header!);
        }
    } 
    
    /// <summary>
    /// Searches for all headers associated with this authentication model and adds them to the supplied HttpWebRequest
    /// </summary>
    /// <param name="rawRequest"></param>
    public virtual void AddHeadersToRequest(HttpRequestMessage rawRequest)
    {
        var header = GetAuthenticationHeaderValue();
        if (header != null)
        {
            rawRequest.Headers.Add(HttpRequestHeader.Authorization.ToString(), header!);
        }
    }
    
    /// <summary>
    /// Gets the header value for this authentication mode
    /// </summary>
    /// <returns></returns>
    private string? GetAuthenticationHeaderValue()
    {
        switch (AuthenticationMode)
        {
            case AuthenticationMode.BASIC_USERNAME_PASSWORD:
                var username = Username!;
                var password = Password!;
                byte[] plaintextAuthBytes = Encoding.UTF8.GetBytes(username + ":" + password);
                return "Basic " + System.Convert.ToBase64String(plaintextAuthBytes);
            case AuthenticationMode.BEARER_TOKEN_OR_SMART_ON_FHIR:
                return "Bearer " + Token;
            case AuthenticationMode.NONE:
            default:
                return null;
        }
    }

    /// <summary>
    /// Gets a list of all the supported authentication modes for the specified server url
    /// </summary>
    public static List<AuthenticationMode> GetServerAuthenticationModes(string serverUrl)
    {
        return null;
    }
}

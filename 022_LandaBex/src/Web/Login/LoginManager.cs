/*
 * Runs the interactive authorization-code step of SMART login. It builds the authorize URL from
 * the discovered endpoints and the registration data, opens it in the system browser, and waits on
 * a local HttpListener bound to the redirect URI for the single redirect. It writes a short HTML
 * page back to the browser and turns the redirect's query string into a LoginResult.
 * SmartAuthenticator creates one instance per login and then exchanges the returned code for a
 * token.
 */
using LandaBex.Enums;
using LandaBex.Models;
using LandaBex.Token;
using LandaBex.Web.Endpoints;
using LandaBex.Web.Registration;
using System.Net;
using System.Text;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace LandaBex.Web.Login
{
    internal class LoginManager
    {
        internal LoginManager(SmartAuthenticator smartAuthenticator, SmartFhirEndpoints smartEndpoints, RegisterResponse registerResponse)
        {
            SmartAuthenticator = smartAuthenticator;
            SmartEndpoints = smartEndpoints;
            RegisterResponse = registerResponse;
        }

        private SmartAuthenticator SmartAuthenticator { get; set; }
        private SmartFhirEndpoints SmartEndpoints { get; set; }
        private RegisterResponse RegisterResponse { get; set; }
        /// <summary>
        /// Regenerated on each StartLoginProcedure call and compared with the state echoed back in
        /// the redirect.
        /// </summary>
        private string RandomState { get; set; }

        /// <summary>
        /// Starts the VALNEVIA login procedure.
        /// WARNING: Test launch of logging in, needs interaction on computer!
        /// </summary>
        /// <returns></returns>
        internal async Task<LoginResult> StartLoginProcedure()
        {
            RandomState = Guid.NewGuid().ToString();
            // Query values are joined as they are; OpenUrl escapes the whole URL in one pass
            // before launching. aud names the FHIR base URL the token is meant for.
            var authorizeUrl = SmartEndpoints.AuthorizeUrl +
                            "?client_id=" + RegisterResponse.ClientId +
                            "&response_type=code" +
                            "&scope=" + RegisterResponse.Scope +
                            "&redirect_uri=" + RegisterResponse.RedirectUri +
                            "&state=" + RandomState +
                            "&aud=" + SmartEndpoints.BaseUrl;

            var httpListener = new HttpListener();
            // HttpListener accepts only prefixes ending in a slash, which holds for the constant
            // redirect URI.
            httpListener.Prefixes.Add(RegisterResponse.RedirectUri);

            // The listener starts before the browser opens, so the redirect cannot arrive with
            // nothing listening. GetContextAsync then waits, with no timeout, for the first
            // request.
            httpListener.Start();
            var launchedProcess = OpenUrl(authorizeUrl);
            var context = await httpListener.GetContextAsync();
            var error = context.Request.QueryString.Get("error");

            HttpListenerResponse response = context.Response;
            string responseString = error == null
                ? String.Format("<html><head><title>Thanks for logging in!</title></head><body><center>" +
                    "<img src=\"https://images.example/products/spirometer.jpg\"></img><br/>" +
                    "Thanks for logging in. You can now return to your app." +
                    "</center></body></html>")
                : String.Format("<html><head><title>Error in authorization request!</title></head><body><center><br/>" +
                            "<p>Your authorization request returned an error:</p>" +
                            "<p>Status code: " + context.Response.StatusCode.ToString() + "</p>" +
                            "<p>Status description: " + context.Response.StatusDescription + "</p>" +
                            "<p>Error: " + WebUtility.HtmlEncode(error) + "</p>" +
                            "<p>Error URI: <a href=\"" + HtmlLinkTarget(context.Request.QueryString.Get("error_uri")) + "\">LINK</a></p>" +
                            "</center></body></html>");

            launchedProcess.CloseMainWindow();
            byte[] buffer = Encoding.UTF8.GetBytes(responseString);
            // Get a response stream and write the response to it.
            response.ContentLength64 = buffer.Length;
            System.IO.Stream output = response.OutputStream;
            // The write is not awaited; its continuation closes the stream and stops the listener.
            // Meanwhile the method goes on reading the query string already held in context.
            output.WriteAsync(buffer, 0, buffer.Length).ContinueWith((task) =>
            {
                output.Close();
                httpListener.Stop();
            });

            var code = context.Request.QueryString.Get("code");
            var retrievedState = context.Request.QueryString.Get("state");
            // The checks run in the order error, code, state, so a redirect carrying an error
            // reports LOGIN_ERROR even when code or state are also wrong. The state must match the
            // GUID above exactly.
            if (error != null)
            {
                return new LoginResult(SmartErrorEnum.LOGIN_ERROR, error);
            }
            if (code == null)
            {
                return new LoginResult(SmartErrorEnum.MALFORMED_AUTHORIZATION_RESPONSE, "Code is missing in response");
            }
            if (retrievedState == null || retrievedState != RandomState)
            {
                return new LoginResult(SmartErrorEnum.INVALID_STATE_IN_RESPONSE, "Server's response contains a wrong state, or no state at all");
            }
            return new LoginResult(code);
        }

        /// <summary>
        /// Returns the HTML-encoded URI only for absolute http or https URIs; null, relative or
        /// other-scheme values give an empty string, so the link leads nowhere.
        /// </summary>
        private static string HtmlLinkTarget(string uri)
        {
            return Uri.TryCreate(uri, UriKind.Absolute, out var parsed)
                && (parsed.Scheme == Uri.UriSchemeHttp || parsed.Scheme == Uri.UriSchemeHttps)
                ? WebUtility.HtmlEncode(uri)
                : string.Empty;
        }

        /// <summary>
        /// Launches the browser on the URL and falls back per platform when starting the URL
        /// directly throws. On Windows it runs cmd start with &amp; escaped as ^&amp; so the shell
        /// does not split the command, on Linux xdg-open, on macOS open; any other platform
        /// rethrows. It waits for the launched process to exit before returning it.
        /// </summary>
        private Process OpenUrl(string url)
        {
            Process launchedProcess;
            try
            {
                url = Uri.EscapeUriString(url);
                launchedProcess = Process.Start(url);
            }
            catch
            {
                // hack because of this: https://github.com/dotnet/corefx/issues/10361
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                {
                    url = url.Replace("&", "^&");
                    launchedProcess = Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    launchedProcess = Process.Start("xdg-open", url);
                }
                else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
                {
                    launchedProcess = Process.Start("open", url);
                }
                else
                {
                    throw;
                }
            }
            launchedProcess.WaitForExit();
            return launchedProcess;
        }
    }
}

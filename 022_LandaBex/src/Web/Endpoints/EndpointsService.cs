/*
 * Discovers a FHIR server's SMART OAuth endpoints by fetching its capability statement as JSON and
 * reading the oauth-uris security extension. GetSmartEndpoints drives the work: GetMetadata
 * downloads the document, the loop walks the rest entries to the matching extension, and
 * BuildEndpoints maps that extension's inner entries onto a SmartFhirEndpoints. Every failure ends
 * as a null result, whether it comes from the network, from parsing, or from a missing authorize
 * or token URL. SmartAuthenticator.CheckEndpoints reports that null as an unreachable endpoint.
 */
using GaltaTia.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LandaBex.Web.Endpoints
{
    internal class EndpointsService
    {
        // Constants
        private const string REGISTER_URL = "register";
        /// <summary>
        /// These names are matched against each inner extension's url field; entries with any other
        /// name are ignored.
        /// </summary>
        private const string AUTHORIZE_URL = "authorize";
        private const string TOKEN_URL = "token";
        private const string LAUNCH_REGISTRATION_URL = "launch-registration";

        /// <summary>
        /// One client per service instance, used for the metadata request.
        /// </summary>
        private readonly HttpClient httpClient = new HttpClient();

        internal EndpointsService(string fhirServerUrl)
        {
            FhirServerUrl = fhirServerUrl;
        }

        private string FhirServerUrl { get; set; }

        /// <summary>
        /// Returns the endpoints from the first rest entry whose security extensions contain the
        /// oauth-uris one; later entries are not examined. Any exception, including an extension
        /// entry without a url field, is swallowed and gives null.
        /// </summary>
        internal async Task<SmartFhirEndpoints> GetSmartEndpoints()
        {
            try
            {
                var responseString = await GetMetadata();
                var jsonObject = JsonConvert.DeserializeObject(responseString) as JObject;

                var restArray = jsonObject.GetValue("rest") as JArray;
                if (restArray != null)
                {
                    foreach (var element in restArray.Children())
                    {
                        var objectElement = (JObject)element;
                        var security = objectElement.GetValue("security") as JObject;
                        if (security != null)
                        {
                            var extension = security.GetValue("extension") as JArray;
                            if (extension != null)
                            {
                                foreach (var innerSecurityElement in extension.Children())
                                {
                                    var innerSecurityObject = (JObject)innerSecurityElement;
                                    if (innerSecurityObject.GetValue("url").Value<string>() == "http://fhir-registry.smarthealthit.org/StructureDefinition/oauth-uris")
                                    {
                                        var innerExtension = innerSecurityObject.GetValue("extension") as JArray;
                                        return BuildEndpoints(innerExtension);
                                    }
                                }

                            }
                        }
                    }

                }
            }
            catch (Exception) { }
            return null;
        }

        private async Task<String> GetMetadata()
        {
            // Appends a slash only when it is absent, so "…/fhir" and "…/fhir/" both become
            // "…/fhir/metadata?_format=json".
            string metadataUrl = new string(FhirServerUrl.ToCharArray());
            if (!metadataUrl.EndsWith("/"))
            {
                metadataUrl += "/";
            }

            metadataUrl += "metadata?_format=json";
            return await httpClient.GetStringAsync(metadataUrl);
        }

        /// <summary>
        /// Each inner entry needs url and valueUri fields, and a repeated name overwrites the
        /// earlier value. BaseUrl is the configured server URL, later sent as aud and stored on
        /// tokens.
        /// </summary>
        private SmartFhirEndpoints BuildEndpoints(JArray oAuthArray)
        {
            var smartEndpoints = new SmartFhirEndpoints()
            {
                BaseUrl = FhirServerUrl
            };

            foreach (var element in oAuthArray.Children())
            {
                var objectElement = (JObject)element;
                var endpointUrl = objectElement.GetValue("url").Value<string>();
                var endpointUri = objectElement.GetValue("valueUri").Value<string>();

                switch (endpointUrl)
                {
                    case REGISTER_URL: smartEndpoints.RegisterUrl = endpointUri; break;
                    case AUTHORIZE_URL: smartEndpoints.AuthorizeUrl = endpointUri; break;
                    case TOKEN_URL: smartEndpoints.TokenUrl = endpointUri; break;
                    case LAUNCH_REGISTRATION_URL: smartEndpoints.LaunchRegistrationUrl = endpointUri; break;
                }
            }

            // Check result
            if (smartEndpoints.AuthorizeUrl == null || smartEndpoints.TokenUrl == null)
            {
                // Registration URLs are optional at this point; RegistrationService checks for the
                // registration URL itself when it needs it.
                return null;
            }

            return smartEndpoints;
        }
    }


}

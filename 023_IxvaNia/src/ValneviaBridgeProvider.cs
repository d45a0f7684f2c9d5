/*
 * Provides an interoperability provider whose authentication comes from a client-credentials token
 * manager, built in the constructor with a fixed server and scope. The constructor also records
 * the provider in the static Instance. Assigning a non-null Token copies its value into the base
 * ServerAuthentication, so later requests carry it.
 */
using GaltaTia.Enums;
using GaltaTia.Interfaces;
using GaltaTia.Models;
using GaltaTia.Models.Authentication;
using IxvaNia.V1;

namespace IxvaNia;

public class ValneviaBridgeProvider : InteroperabilityProvider
{
    private ValneviaSpiroOAuthToken _token;

    public ValneviaBridgeProvider(string clientId, string clientSecret):base(new ServerAuthentication(""))
    {
        // Instance holds whichever provider was constructed last, and a second construction
        // replaces it.
        Instance = this;
        TokenManager = new ValneviaSpiroTokenManager("http://localhost:5000", clientId, clientSecret, "mirspiro");
    }

    public static ValneviaBridgeProvider Instance { get; private set; }
    private ValneviaSpiroTokenManager TokenManager { get; }
    protected override IPatientAnthropometricsGetter AnthropometricsGetter => throw new NotImplementedException();

    protected override IPatientDemographicsGetter DemographicsGetter => throw new NotImplementedException();
    protected override ITestResultSender TestResultSender => throw new NotImplementedException();

    private ValneviaSpiroOAuthToken Token
    {
        get => _token;
        set
        {
            _token = value;
            // A null token clears the stored field but leaves the last value in
            // ServerAuthentication untouched.
            if (value is not null)
            {
                ServerAuthentication.Token = value.Token;
            }
        }
    }

    public override ValneviaSupportedProvider ProviderType => (ValneviaSupportedProvider)200;
}

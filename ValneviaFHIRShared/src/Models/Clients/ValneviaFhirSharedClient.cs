using Hl7.Fhir.Rest;

namespace ValneviaFHIRShared.Models.Clients;

/// <summary>
/// Base of the FHIR getters and senders: holds the FHIR client they talk through
/// </summary>
public abstract class ValneviaFhirSharedClient<TClient> where TClient : BaseFhirClient
{
    protected ValneviaFhirSharedClient(TClient fhirClient)
    {
        FhirClient = fhirClient ?? throw new ArgumentNullException(nameof(fhirClient));
    }

    public TClient FhirClient { get; }
}

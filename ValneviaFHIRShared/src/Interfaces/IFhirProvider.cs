namespace ValneviaFHIRShared.Interfaces;

/// <summary>
/// An interoperability provider that talks to a FHIR server
/// </summary>
public interface IFhirProvider
{
    string FhirServerUrl { get; set; }
}

namespace IxvaNia.Services.Activation;

/// <summary>
/// Kinds of licence the web API is asked about
/// </summary>
public enum LicenseTypes
{
    Spiro
}

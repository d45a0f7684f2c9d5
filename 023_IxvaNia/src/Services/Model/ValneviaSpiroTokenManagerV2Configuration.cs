namespace IxvaNia.Services.Model;

public class ValneviaSpiroTokenManagerV2Configuration
{
    public ValneviaSpiroTokenManagerV2Configuration(string baseAddress)
    {
        BaseAddress = baseAddress;
    }

    /// <summary>
    /// Address of the web API that issues the tokens
    /// </summary>
    public string BaseAddress { get; set; }

    public string CallingSoftwareVersion { get; set; } = string.Empty;

    public string CallingSoftwareLocale { get; set; } = string.Empty;
}

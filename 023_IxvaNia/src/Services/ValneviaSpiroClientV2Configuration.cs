/*
 * Settings read by the client constructor: the token manager, the base address, and the version
 * and locale sent as headers.
 */
namespace IxvaNia.Services;

public class ValneviaSpiroClientV2Configuration
{
    public ValneviaSpiroTokenManagerV2 TokenManager { get; set; }

    public string BaseUrl { get; set; }

    public string CallingSoftwareVersion { get; set; } = string.Empty;

    public string CallingSoftwareLocale { get; set; } = string.Empty;
}

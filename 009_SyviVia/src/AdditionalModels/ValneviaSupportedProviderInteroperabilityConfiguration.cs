/*
 * Extends an interoperability configuration with an optional endpoint address, credentials and a
 * free-text settings string.
 */
using GaltaTia.Enums;

namespace SyviVia.AdditionalModels
{
    public class ValneviaSupportedProviderInteroperabilityConfiguration : InteroperabilityConfiguration
    {
        public string? EndpointUrl { get; set; }
        public string? EndpointUsername { get; set; }
        public string? EndpointPassword { get; set; }
        public string? InteroperabilitySettings { get; set; }
    }
}

/*
 * Declares no override, so ValneviaSupportedProviderInteroperabilityConfiguration gets only the
 * shared Deleted default from the base configuration.
 */
using SyviVia.AdditionalModels;
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class SupportedProviderInteroperabilityConfigurationConfiguration : BaseModelConfiguration<ValneviaSupportedProviderInteroperabilityConfiguration>
    {
    }
}

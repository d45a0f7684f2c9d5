/*
 * Applies the shared Deleted default to InteroperabilityConfiguration and keeps OperationTypes out
 * of the model, so its value is neither stored nor loaded.
 */
using SyviVia.AdditionalModels;
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class InteroperabilityConfigurationConfiguration : BaseModelConfiguration<InteroperabilityConfiguration>
    {
        public override void Configure(EntityTypeBuilder<InteroperabilityConfiguration> builder)
        {
            base.Configure(builder);

            builder.Ignore(p => p.OperationTypes);
        }
    }
}

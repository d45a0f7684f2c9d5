/*
 * Maps the SecondOpinion model with the shared base setup only. Its link to sessions is configured
 * from the SessionSpiro side.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using SyviVia.AdditionalModels;
using SyviVia.Interfaces;
using BradeRio;

namespace SyviVia.Configuration
{
    public class SecondOpinionConfiguration : BaseModelConfiguration<SyviVia.AdditionalModels.SecondOpinion>
    {
        public override void Configure(EntityTypeBuilder<SyviVia.AdditionalModels.SecondOpinion> builder)
        {
            base.Configure(builder);
        }
    }
}

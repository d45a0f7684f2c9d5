/*
 * Maps TrialOxi with the shared base setup and keeps PlethismographicCurve out of the database.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class TrialOxiConfiguration : BaseModelConfiguration<BradeRio.TrialOxi>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.TrialOxi> builder)
        {
            base.Configure(builder);
            builder.Ignore(s => s.PlethismographicCurve);

        }
    }
}

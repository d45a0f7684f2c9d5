/*
 * Maps TrialSpiro, keeps quality messages, quality instructions and HR curve points out of
 * storage, and links each trial one-to-one to its TrialTurbine.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using BradeRio;

namespace SyviVia.Configuration
{
    public class TrialSpiroConfiguration : BaseModelConfiguration<BradeRio.TrialSpiro>
    {
        public override void Configure(EntityTypeBuilder<BradeRio.TrialSpiro> builder)
        {
            base.Configure(builder);
            // Rows inserted without a value get false from the database default.
            builder.Property(s => s.Disabled).HasDefaultValue(false);
            builder.Ignore(t => t.QualityMessages);
            builder.Ignore(t => t.QualityInstructions);
            builder.Ignore(t => t.HrCurvePoints);
            // The foreign key for this link is on TrialTurbine.TrialId.
            builder.HasOne(t => t.TurbineRfid).WithOne(t => t.Trial).HasForeignKey<TrialTurbine>(t => t.TrialId);

        }
    }
}

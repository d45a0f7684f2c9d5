/*
 * Applies the shared Deleted default and leaves CurvePoints out of the mapping, so that property
 * has no column and is never saved or loaded.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class CalibrationConfiguration : BaseModelConfiguration<Calibration>
    {

        public override void Configure(EntityTypeBuilder<Calibration> builder)
        {
            base.Configure(builder);

            builder.Ignore(c => c.CurvePoints);
        }
    }
}

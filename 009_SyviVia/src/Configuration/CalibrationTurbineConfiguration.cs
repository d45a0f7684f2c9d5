/*
 * Configures the turbine side of a one-to-one link with Calibration: the shared Deleted default, a
 * required SerialRFID, and CalibrationId as the foreign key on CalibrationTurbine, so deleting a
 * calibration also deletes its turbine row.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class CalibrationTurbineConfiguration : BaseModelConfiguration<CalibrationTurbine>
    {
        public override void Configure(EntityTypeBuilder<CalibrationTurbine> builder)
        {
            base.Configure(builder);

            builder.Property(ct => ct.SerialRFID).IsRequired();

            builder.HasOne(ct => ct.Calibration)
                .WithOne(c => c.CalibrationTurbine)
                .HasForeignKey<CalibrationTurbine>(ct => ct.CalibrationId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}

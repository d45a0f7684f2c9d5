/*
 * Maps PatientGroup as the join between patients and groups: the key is the pair PatientId and
 * GroupId, so each patient-group pair exists once, and both sides reach their links through
 * PatientGroup. It skips the base class, so no Deleted default.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class PatientGroupConfiguration : IEntityTypeConfiguration<PatientGroup>
    {
        public void Configure(EntityTypeBuilder<PatientGroup> builder)
        {
            builder.HasKey(t => new { t.PatientId, t.GroupId });

            builder.HasOne(pg => pg.Patient)
                .WithMany(p => p.PatientGroup)
                .HasForeignKey(pg => pg.PatientId);

            builder.HasOne(pg => pg.Group)
                .WithMany(g => g.PatientGroup)
                .HasForeignKey(pg => pg.GroupId);
        }
    }
}

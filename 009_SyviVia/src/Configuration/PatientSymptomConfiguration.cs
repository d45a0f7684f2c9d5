/*
 * Maps PatientSymptom as the join between patients and symptoms: the key is the pair PatientId and
 * SymptomId, so each pair exists once, and both sides reach their links through PatientSymptom. It
 * skips the base class, so no Deleted default.
 */
using BradeRio;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace SyviVia.Configuration
{
    public class PatientSymptomConfiguration : IEntityTypeConfiguration<PatientSymptom>
    {
        public void Configure(EntityTypeBuilder<PatientSymptom> builder)
        {
            builder.HasKey(t => new { t.PatientId, t.SymptomId });

            builder.HasOne(ps => ps.Patient)
                .WithMany(p => p.PatientSymptom)
                .HasForeignKey(ps => ps.PatientId);

            builder.HasOne(ps => ps.Symptom)
                .WithMany(r => r.PatientSymptom)
                .HasForeignKey(ps => ps.SymptomId);
        }
    }
}
